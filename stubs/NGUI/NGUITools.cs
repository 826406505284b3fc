// Replaces the NGUI toolkit's scripts (no drawing): NGUITools (object-tree helpers), NGUIMath
// (bounds and spring math from widget sizes and positions), NGUIText (wrapping with sizes
// estimated from the font size) and RealTime.
using System.Text;
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

	/// <summary>
	/// Activates or deactivates the object. In compatibility mode, activating an object whose
	/// children are all inactive activates them all as well, as NGUI does.
	/// </summary>
	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null) return;
		if (state) Activate(go.transform, compatibilityMode);
		else SetActiveSelf(go, false);
	}

	static void Activate(Transform t, bool compatibilityMode)
	{
		SetActiveSelf(t.gameObject, true);
		if (!compatibilityMode) return;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			Activate(t.GetChild(i), true);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go.activeSelf != state) go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			if (state) Activate(t.GetChild(i), false);
			else SetActiveSelf(t.GetChild(i).gameObject, false);
		}
	}

	/// <summary>A new empty object under the parent, with the parent's layer and an identity local transform.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) Attach(go, parent);
		return go;
	}

	/// <summary>A copy of the prefab under the parent, with the parent's layer and an identity local transform.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null) Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = GetTypeName<T>();
		return go.AddComponent<T>();
	}

	public static string GetTypeName<T>()
	{
		string s = typeof(T).ToString();
		if (s.StartsWith("UI")) s = s.Substring(2);
		else if (s.StartsWith("UnityEngine.")) s = s.Substring(12);
		return s;
	}

	/// <summary>One more than the highest widget depth under the object.</summary>
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
			depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISpriteData sp = atlas != null ? atlas.GetSprite(spriteName) : null;
		UISprite sprite = AddWidget<UISprite>(go);
		bool border = sp != null && (sp.borderLeft | sp.borderRight | sp.borderTop | sp.borderBottom) != 0;
		sprite.type = border ? UIBasicSprite.Type.Sliced : UIBasicSprite.Type.Simple;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>Destroys the object; a game object is first taken out of its parent.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		if (obj is GameObject) ((GameObject)obj).transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>Outside the editor NGUI destroys at the end of the frame, as Destroy does.</summary>
	public static void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.Destroy(obj);
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>The component on the object or the nearest parent that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		while (trans != null)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null) return comp;
			trans = trans.parent;
		}
		return null;
	}

	/// <summary>The camera that draws the layer: a UI camera first, then the main camera, then any.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (UICamera uc in UICamera.list)
		{
			Camera c = uc.cachedCamera;
			if (c != null && (c.cullingMask & layerMask) != 0) return c;
		}
		Camera cam = Camera.main;
		if (cam != null && (cam.cullingMask & layerMask) != 0) return cam;
		foreach (Camera c in Camera.allCameras)
			if (c != null && c.enabled && (c.cullingMask & layerMask) != 0) return c;
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>The pivot as a fraction of the size: (0,1) is top-left, (0.5,0.5) the centre.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

	/// <summary>The bounds of the widgets under content, in relativeTo's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool found = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 v = relativeTo.InverseTransformPoint(corner);
				if (!found)
				{
					found = true;
					min = max = v;
				}
				else
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
			}
		}
		if (!found) return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	/// <summary>The fraction of the way a spring of this strength moves in the time given.</summary>
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		return cumulative;
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	/// <summary>The offset that brings the rectangle inside the area (or the area inside a larger rectangle).</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;

		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}
}

/// <summary>
/// Text layout settings and wrapping. Glyphs are not measured: a full-width character is as wide
/// as the font size, any other half of it.
/// </summary>
public static class NGUIText
{
	public static int fontSize = 16;
	public static int spacingX = 0;
	public static int spacingY = 0;
	public static int maxLines = 0;
	public static int rectWidth = 1000000;
	public static int rectHeight = 1000000;
	public static bool encoding = true;

	/// <summary>Rebuilds the font's glyph cache; there is none here.</summary>
	public static void Update(bool request) { }

	static float GlyphWidth(char c)
	{
		if (c == '\n') return 0f;
		return (c >= 0x2E80 ? fontSize : fontSize * 0.5f) + spacingX;
	}

	/// <summary>Length of the [..] symbol at index i, or 0 when there is none.</summary>
	static int SymbolLength(string text, int i)
	{
		if (!encoding || text[i] != '[') return 0;
		int end = text.IndexOf(']', i + 1);
		if (end < 0) return 0;
		string s = text.Substring(i + 1, end - i - 1);
		switch (s)
		{
			case "-": case "b": case "i": case "u": case "s": case "c": case "sub": case "sup":
			case "/b": case "/i": case "/u": case "/s": case "/c": case "/sub": case "/sup": case "/url":
				return s.Length + 2;
		}
		if (s.StartsWith("url=")) return s.Length + 2;
		if (s.Length == 6 || s.Length == 8 || s.Length == 2)
		{
			foreach (char c in s)
				if (!System.Uri.IsHexDigit(c)) return 0;
			return s.Length + 2;
		}
		return 0;
	}

	/// <summary>
	/// Breaks the text into lines no wider than rectWidth (at a space when there is one) and keeps
	/// the lines that fit in rectHeight and maxLines. False when some text did not fit.
	/// </summary>
	public static bool WrapText(string text, out string finalText)
	{
		if (string.IsNullOrEmpty(text))
		{
			finalText = "";
			return true;
		}
		float lineHeight = fontSize + spacingY;
		int lineLimit = lineHeight > 0f ? Mathf.Max(1, Mathf.FloorToInt((rectHeight + spacingY) / lineHeight)) : int.MaxValue;
		if (maxLines > 0) lineLimit = Mathf.Min(lineLimit, maxLines);

		StringBuilder sb = new StringBuilder();
		StringBuilder line = new StringBuilder();
		int lines = 1;
		float width = 0f;
		int lastSpace = -1;
		bool fits = true;

		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			int sym = SymbolLength(text, i);
			if (sym > 0)
			{
				line.Append(text, i, sym);
				i += sym - 1;
				continue;
			}
			if (ch == '\n')
			{
				if (lines >= lineLimit) { fits = false; break; }
				sb.Append(line).Append('\n');
				line.Length = 0;
				++lines;
				width = 0f;
				lastSpace = -1;
				continue;
			}
			float w = GlyphWidth(ch);
			if (width + w > rectWidth && line.Length > 0)
			{
				if (lines >= lineLimit) { fits = false; break; }
				string carry = "";
				if (ch != ' ' && lastSpace > 0)
				{
					carry = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
					line.Length = lastSpace;
				}
				sb.Append(line.ToString().TrimEnd(' ')).Append('\n');
				line.Length = 0;
				line.Append(carry);
				++lines;
				width = 0f;
				foreach (char c in carry) width += GlyphWidth(c);
				lastSpace = -1;
				if (ch == ' ') continue;
			}
			if (ch == ' ') lastSpace = line.Length;
			line.Append(ch);
			width += w;
		}
		sb.Append(line);
		finalText = sb.ToString();
		return fits;
	}

	/// <summary>Width of the widest line and height of all lines, symbols not counted.</summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float maxW = 0f, w = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			int sym = SymbolLength(text, i);
			if (sym > 0)
			{
				i += sym - 1;
				continue;
			}
			if (text[i] == '\n')
			{
				++lines;
				w = 0f;
				continue;
			}
			w += GlyphWidth(text[i]);
			maxW = Mathf.Max(maxW, w);
		}
		return new Vector2(Mathf.Max(0f, maxW - spacingX), lines * fontSize + (lines - 1) * spacingY);
	}
}

/// <summary>Time not scaled by Time.timeScale, from the engine's unscaled time.</summary>
public static class RealTime
{
	public static float time { get { return Time.unscaledTime; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
