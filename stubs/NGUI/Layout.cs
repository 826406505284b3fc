// Replaces the NGUI toolkit's scripts (no drawing): grid and table layout (setting the children's
// local positions), anchor, stretch, text list and sprite animation.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells of a fixed size, maxPerLine to a line.</summary>
public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	protected bool mReposition = false;

	/// <summary>Setting it lays the children out on the next Update.</summary>
	public bool repositionNow
	{
		set
		{
			if (!value) return;
			mReposition = true;
			enabled = true;
		}
	}

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		Reposition();
		enabled = false;
	}

	/// <summary>The children to lay out (the active ones when hideInactive), sorted.</summary>
	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
		{
			// Names are compared by ordinal character codes in this stub, whereas NGUI's
			// alphabetic sort uses the culture-aware string.Compare, so mixed case or punctuation
			// can put children in a different order.
			if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
			else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
			else if (onCustomSort != null) list.Sort(onCustomSort);
		}
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform) return false;
		t.parent = null;
		Reposition();
		return true;
	}

	/// <summary>Sets each child's local position by its cell, then runs onReposition.</summary>
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;

		foreach (Transform t in list)
		{
			Vector3 pos = t.localPosition;
			float depth = pos.z;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
				if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
			}
			else pos = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			t.localPosition = pos;

			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (pivot != UIWidget.Pivot.TopLeft && arrangement != Arrangement.CellSnap)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx, fy;
			if (arrangement == Arrangement.Horizontal)
			{
				fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
				fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			}
			else
			{
				fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
				fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			}
			foreach (Transform t in list)
			{
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}

		if (onReposition != null) onReposition();
	}
}

/// <summary>Lays its children out in columns, each child taking the size of its widgets.</summary>
public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;

	protected bool mReposition = false;

	public bool repositionNow
	{
		set
		{
			if (!value) return;
			mReposition = true;
			enabled = true;
		}
	}

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void LateUpdate()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return list;
	}

	/// <summary>Sets each child's local position from the widget bounds of the cells before it.</summary>
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> children = GetChildList();
		if (children.Count == 0)
		{
			if (onReposition != null) onReposition();
			return;
		}

		float xOffset = 0f, yOffset = 0f;
		int cols = columns > 0 ? children.Count / columns + 1 : 1;
		int rows = columns > 0 ? columns : children.Count;
		Bounds[,] bounds = new Bounds[cols, rows];
		Bounds[] boundsRows = new Bounds[rows];
		Bounds[] boundsCols = new Bounds[cols];
		int x = 0, y = 0;

		foreach (Transform t in children)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t, !hideInactive);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[y, x] = b;
			boundsRows[x].Encapsulate(b);
			boundsCols[y].Encapsulate(b);
			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
			}
		}

		x = 0;
		y = 0;
		foreach (Transform t in children)
		{
			Bounds b = bounds[y, x];
			Bounds br = boundsRows[x];
			Bounds bc = boundsCols[y];
			Vector3 pos = t.localPosition;
			pos.x = xOffset + b.extents.x - b.center.x;
			pos.x += b.min.x - br.min.x + padding.x;
			if (direction == Direction.Down)
			{
				pos.y = -yOffset - b.extents.y - b.center.y;
				pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}
			else
			{
				pos.y = yOffset + b.extents.y - b.center.y;
				pos.y -= (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}
			xOffset += br.size.x + padding.x * 2f;
			t.localPosition = pos;
			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
				xOffset = 0f;
				yOffset += bc.size.y + padding.y * 2f;
			}
		}

		if (onReposition != null) onReposition();
	}
}

/// <summary>Keeps an object at a side of the screen. The screen's layout is not kept, so it only holds its settings.</summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera;
	public GameObject container;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;
}

/// <summary>Stretches the object's widget to the screen (in UI units) times relativeSize.</summary>
public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
		FillKeepingRatio,
		FitInternalKeepingRatio,
	}

	public Style style = Style.None;
	public bool runOnlyOnce = true;
	public Vector2 relativeSize = Vector2.one;
	public Vector2 borderPadding = Vector2.zero;

	protected virtual void Update()
	{
		if (style == Style.None) return;
		UIWidget widget = GetComponent<UIWidget>();
		float adj = UIRoot.GetPixelSizeAdjustment(gameObject);
		float w = Screen.width * adj * relativeSize.x - borderPadding.x * 2f;
		float h = Screen.height * adj * relativeSize.y - borderPadding.y * 2f;
		if (widget != null)
		{
			if (style == Style.Both || style == Style.Horizontal) widget.width = Mathf.RoundToInt(w);
			if (style == Style.Both || style == Style.Vertical) widget.height = Mathf.RoundToInt(h);
			// FillKeepingRatio and FitInternalKeepingRatio leave the widget's size unchanged in
			// this stub, while NGUI scales the widget to fill or fit the screen at its starting
			// aspect ratio.
			if (style == Style.BasedOnHeight)
			{
				widget.height = Mathf.RoundToInt(h);
				widget.width = Mathf.RoundToInt(h * relativeSize.x / Mathf.Max(relativeSize.y, 0.0001f));
			}
		}
		if (runOnlyOnce) enabled = false;
	}
}

/// <summary>Keeps paragraphs of text and shows them on its label, newest last.</summary>
public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public UIProgressBar scrollBar;
	public int paragraphHistory = 100;

	readonly List<string> mParagraphs = new List<string>();

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateVisibleText();
	}

	public void Add(string text)
	{
		mParagraphs.Add(text);
		while (mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		UpdateVisibleText();
	}

	void UpdateVisibleText()
	{
		// Every kept paragraph is joined onto the label and scrollBar is never read in this stub.
		// NGUI shows only the lines that fit the label, starting from the scroll bar's position.
		if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
	}
}

/// <summary>
/// Plays the atlas sprites whose names start with namePrefix, in name order, at framesPerSecond.
/// A non-looping animation stops after its last frame and calls onFinished.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	public delegate void OnFinished(GameObject go);

	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected bool mSnap = true;

	public bool ignoreTimeScale = false;
	public OnFinished onFinished;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public int frames { get { return mSpriteNames.Count; } }

	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix == value) return;
			mPrefix = value;
			RebuildSpriteList();
		}
	}

	public bool loop
	{
		get { return mLoop; }
		set { mLoop = value; }
	}

	public bool isPlaying { get { return mActive; } }

	public UISprite sprite
	{
		get
		{
			if (mSprite == null) mSprite = GetComponent<UISprite>();
			return mSprite;
		}
	}

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		// NGUI only advances an animation that has more than one frame. This stub also steps an
		// animation of one or no frames, so a non-looping one still ends and calls onFinished.
		if (!mActive || mFPS <= 0) return;
		mDelta += ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float rate = 1f / mFPS;
		while (mActive && rate <= mDelta)
		{
			mDelta -= rate;
			// With no frames (no atlas data) the animation still takes one frame's time.
			if (++mIndex >= Mathf.Max(1, mSpriteNames.Count))
			{
				mIndex = 0;
				mActive = mLoop;
				if (!mActive)
				{
					if (onFinished != null) onFinished(gameObject);
					break;
				}
			}
			if (mSpriteNames.Count > 0 && sprite != null)
			{
				sprite.spriteName = mSpriteNames[mIndex];
				if (mSnap) sprite.MakePixelPerfect();
			}
		}
	}

	/// <summary>Collects the atlas sprites that start with the prefix, sorted by name.</summary>
	public void RebuildSpriteList()
	{
		mSpriteNames.Clear();
		if (sprite == null || sprite.atlas == null) return;
		foreach (UISpriteData sd in sprite.atlas.spriteList)
			if (sd != null && (string.IsNullOrEmpty(mPrefix) || sd.name.StartsWith(mPrefix))) mSpriteNames.Add(sd.name);
		// Names are sorted by ordinal character codes here, whereas NGUI sorts them in the default
		// culture-aware string order, so frames with mixed case or punctuation can play in a
		// different order.
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	public void Play() { mActive = true; }
	public void Pause() { mActive = false; }

	/// <summary>Back to the first frame, playing.</summary>
	public void Reset()
	{
		RebuildSpriteList();
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (sprite != null && mSpriteNames.Count > 0)
		{
			sprite.spriteName = mSpriteNames[mIndex];
			if (mSnap) sprite.MakePixelPerfect();
		}
	}
}
