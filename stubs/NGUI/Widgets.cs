// Replaces the NGUI toolkit's scripts (no drawing): the widgets (UIRect, UIWidget, UISprite,
// UILabel, UITexture), atlases, panels, draw-call list and UIRoot. They keep their state (text,
// sprite, colour, alpha, depth, size, clipping); nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: cached object and transform, alpha, anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
	GameObject mGo;
	Transform mTrans;

	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	public abstract float alpha { get; set; }

	/// <summary>Anchors are laid out by the engine's scene data, which is not loaded: nothing moves.</summary>
	public virtual void UpdateAnchors() { }

	public virtual void ParentHasChanged() { }
}

/// <summary>A rectangle of the UI with colour, depth, size and pivot.</summary>
public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	protected int mDepth = 0;
	UIPanel mPanel;

	public bool autoResizeBoxCollider = false;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetSize(value, keepAspectRatio == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(value / aspectRatio) : mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetSize(keepAspectRatio == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(value * aspectRatio) : mWidth, value); }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>The pivot as a fraction of the size: (0,1) is top-left, (0.5,0.5) the centre.</summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	/// <summary>The panel the widget belongs to: the nearest one up the tree.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(cachedGameObject);
			return mPanel;
		}
		set { mPanel = value; }
	}

	public virtual Texture mainTexture { get { return null; } set { } }

	public virtual Material material { get; set; }

	public void SetDimensions(int w, int h) { SetSize(w, h); }

	protected void SetSize(int w, int h)
	{
		mWidth = Mathf.Max(w, 2);
		mHeight = Mathf.Max(h, 2);
		if (keepAspectRatio != AspectRatioSource.Free && mHeight != 0) aspectRatio = (float)mWidth / mHeight;
		if (autoResizeBoxCollider) ResizeCollider();
	}

	/// <summary>Fits the object's box collider to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector2 po = pivotOffset;
		box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		cachedTransform.localPosition = pos;
	}

	public override void ParentHasChanged() { mPanel = null; }

	public virtual void MarkAsChanged() { }

	/// <summary>The widget's four corners in local space, from bottom-left clockwise.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>Mid-points of the left, top, right and bottom edges, in relativeTo's space (world when null).</summary>
	public Vector3[] GetSides(Transform relativeTo)
	{
		Vector3[] c = worldCorners;
		Vector3[] sides = new Vector3[4];
		for (int i = 0; i < 4; ++i)
		{
			sides[i] = Vector3.Lerp(c[i], c[(i + 1) % 4], 0.5f);
			if (relativeTo != null) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		}
		return sides;
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = cachedTransform.TransformPoint(c[i]);
			return c;
		}
	}
}

/// <summary>Shared state of sprites and textures: fill type and amount.</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	protected Type mType = Type.Simple;
	protected float mFillAmount = 1f;

	public FillDirection fillDirection = FillDirection.Radial360;
	public bool invert = false;

	public virtual Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

/// <summary>One sprite of an atlas: its name and rectangle.</summary>
[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;
	public int paddingLeft = 0;
	public int paddingRight = 0;
	public int paddingTop = 0;
	public int paddingBottom = 0;
}

/// <summary>A sprite sheet: the list of its sprites; a replacement atlas stands in for it when set.</summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] UIAtlas mReplacement;
	public Material spriteMaterial;

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set
		{
			// An atlas cannot stand in for itself.
			mReplacement = value == this ? null : value;
		}
	}

	public List<UISpriteData> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
		set
		{
			if (mReplacement != null) mReplacement.spriteList = value;
			else mSprites = value;
		}
	}

	public Texture texture
	{
		get
		{
			if (mReplacement != null) return mReplacement.texture;
			return spriteMaterial != null ? spriteMaterial.mainTexture : null;
		}
	}

	public UISpriteData GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sd in mSprites)
			if (sd != null && sd.name == name) return sd;
		return null;
	}

	public BetterList<string> GetListOfSprites()
	{
		BetterList<string> list = new BetterList<string>();
		foreach (UISpriteData sd in spriteList)
			if (sd != null && !string.IsNullOrEmpty(sd.name)) list.Add(sd.name);
		return list;
	}
}

/// <summary>A widget showing one sprite of an atlas.</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>True when the atlas holds the named sprite.</summary>
	public bool isValid { get { return GetAtlasSprite() != null; } }

	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	public override Texture mainTexture
	{
		get { return mAtlas != null ? mAtlas.texture : null; }
		set { }
	}

	/// <summary>Sizes a simple or filled sprite to its sprite's rectangle with padding.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp == null || (type != Type.Simple && type != Type.Filled)) return;
		int w = sp.width + sp.paddingLeft + sp.paddingRight;
		int h = sp.height + sp.paddingTop + sp.paddingBottom;
		if (w > 0 && h > 0) SetSize(w, h);
	}
}

/// <summary>A widget showing a texture.</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;
	Material mMat;

	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	public Vector4 border = Vector4.zero;

	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set { mTexture = value; }
	}

	public override Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public Shader shader
	{
		get { return mShader != null ? mShader : (mMat != null ? mMat.shader : null); }
		set { mShader = value; }
	}

	/// <summary>Sizes a simple texture to the texture's pixels.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null || (type != Type.Simple && type != Type.Filled)) return;
		if (tex.width > 0 && tex.height > 0) SetSize(tex.width, tex.height);
	}
}

/// <summary>A widget showing text. The printed size is worked out from the font size.</summary>
public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public int maxLineCount = 0;
	public int spacingX = 0;
	public int spacingY = 0;
	public bool supportEncoding = true;

	string mProcessedText;
	Vector2 mPrintedSize;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			mProcessedText = null;
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			mFontSize = Mathf.Max(value, 0);
			mProcessedText = null;
		}
	}

	public bool multiLine
	{
		get { return maxLineCount != 1; }
		set { maxLineCount = value ? 0 : 1; }
	}

	/// <summary>The text as wrapped into the label's rectangle.</summary>
	public string processedText
	{
		get
		{
			if (mProcessedText == null) ProcessText();
			return mProcessedText;
		}
	}

	public Vector2 printedSize
	{
		get
		{
			if (mProcessedText == null) ProcessText();
			return mPrintedSize;
		}
	}

	/// <summary>Copies the label's settings into NGUIText for its wrapping helpers.</summary>
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.spacingX = spacingX;
		NGUIText.spacingY = spacingY;
		NGUIText.maxLines = maxLineCount;
		NGUIText.encoding = supportEncoding;
		bool free = overflowMethod == Overflow.ResizeFreely;
		NGUIText.rectWidth = free ? 1000000 : mWidth;
		NGUIText.rectHeight = free || overflowMethod == Overflow.ResizeHeight ? 1000000 : mHeight;
	}

	/// <summary>Wraps the text and works out its printed size; resizing labels take that size.</summary>
	public void ProcessText()
	{
		UpdateNGUIText();
		string wrapped;
		NGUIText.WrapText(mText, out wrapped);
		mProcessedText = wrapped;
		mPrintedSize = NGUIText.CalculatePrintedSize(wrapped);
		if (overflowMethod == Overflow.ResizeFreely)
			SetSize(Mathf.RoundToInt(mPrintedSize.x), Mathf.Max(Mathf.RoundToInt(mPrintedSize.y), mFontSize));
		else if (overflowMethod == Overflow.ResizeHeight)
			SetSize(mWidth, Mathf.Max(Mathf.RoundToInt(mPrintedSize.y), mFontSize));
	}

	/// <summary>
	/// The first [url=...] link of the text when the world point falls inside the label's
	/// rectangle (glyph positions are not known), else null.
	/// </summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Vector3 local = cachedTransform.InverseTransformPoint(worldPos);
		Vector3[] c = localCorners;
		if (local.x < c[0].x || local.x > c[2].x || local.y < c[0].y || local.y > c[2].y) return null;
		int start = mText.IndexOf("[url=", StringComparison.Ordinal);
		if (start < 0) return null;
		start += 5;
		int end = mText.IndexOf(']', start);
		return end > start ? mText.Substring(start, end - start) : null;
	}
}

/// <summary>
/// A group of widgets with its own alpha, depth and clipping rectangle. Panels are listed
/// statically as NGUI does.
/// </summary>
public class UIPanel : UIRect
{
	public enum RenderQueue
	{
		Automatic,
		StartAt,
		Explicit,
	}

	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public Vector2 clipSoftness = new Vector2(4f, 4f);
	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	public bool widgetsAreStatic = false;
	public int sortingOrder = 0;

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable() { list.Remove(this); }

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip; } }

	/// <summary>Clip rectangle before the offset: centre x, centre y, width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>The clip rectangle with the offset applied; without clipping, the screen.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Vector2 size = GetViewSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	/// <summary>The clip size, or the screen in UI units when not clipping.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		float adj = UIRoot.GetPixelSizeAdjustment(cachedGameObject);
		return new Vector2(Screen.width * adj, Screen.height * adj);
	}

	public void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x, y, width, height);
	}

	/// <summary>Asks for the widgets to be redrawn; nothing is drawn here.</summary>
	public void Invalidate(bool includeChildren) { }

	/// <summary>Marks the panel for a rebuild; nothing is drawn here.</summary>
	public void SetDirty() { }

	/// <summary>The nearest panel up the tree; one is added to the root when asked and none is found.</summary>
	public static UIPanel Find(Transform trans, bool createIfMissing)
	{
		Transform origin = trans;
		UIPanel panel = null;
		while (panel == null && trans != null)
		{
			panel = trans.GetComponent<UIPanel>();
			if (panel != null) return panel;
			if (trans.parent == null) break;
			trans = trans.parent;
		}
		if (createIfMissing && trans != null)
		{
			panel = trans.gameObject.AddComponent<UIPanel>();
			NGUITools.SetLayer(panel.gameObject, origin.gameObject.layer);
		}
		return panel;
	}

	public static UIPanel Find(Transform trans) { return Find(trans, false); }
}

/// <summary>NGUI's draw call. Nothing is drawn, so the list of active draw calls stays empty.</summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	static BetterList<UIDrawCall> mActiveList = new BetterList<UIDrawCall>();

	public static BetterList<UIDrawCall> activeList { get { return mActiveList; } }
}

/// <summary>The root of a UI: its height in UI units sets the pixel size.</summary>
public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
		ConstrainedOnMobiles,
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable() { list.Remove(this); }

	/// <summary>The UI's height in UI units.</summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle != Scaling.Flexible) return manualHeight;
			int h = Mathf.Max(2, Screen.height);
			if (h < minimumHeight) return minimumHeight;
			if (h > maximumHeight) return maximumHeight;
			return h;
		}
	}

	/// <summary>UI units per screen pixel.</summary>
	public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(Screen.height); } }

	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		return (float)activeHeight / height;
	}

	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.pixelSizeAdjustment : 1f;
	}
}

/// <summary>NGUI's growable list with a public buffer and size.</summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer = new T[0];
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int i = Array.IndexOf(buffer, item, 0, size);
		if (i < 0) return false;
		--size;
		Array.Copy(buffer, i + 1, buffer, i, size - i);
		buffer[size] = default(T);
		return true;
	}

	public void Clear()
	{
		Array.Clear(buffer, 0, buffer.Length);
		size = 0;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
