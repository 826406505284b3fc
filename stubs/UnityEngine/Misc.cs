// Stands in for the engine's (UnityEngine) assets and helpers: textures, materials, shaders,
// fonts, text assets, animation curves (evaluated for real), immediate-mode GUI and gizmos (draw
// nothing), the Android bridge (does nothing off Android) and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	#region attributes

	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
		public string componentMenu { get; private set; }
		public int componentOrder { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { menuItem = itemName; }
		public string menuItem { get; private set; }
	}

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : PropertyAttribute
	{
		public MultilineAttribute() { }
		/// <summary>
		/// The line count is ignored here, whereas the engine's attribute keeps it in a public
		/// lines field.
		/// </summary>
		public MultilineAttribute(int lines) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TextAreaAttribute : PropertyAttribute
	{
		public TextAreaAttribute() { }
		/// <summary>
		/// Both line counts are ignored here, whereas the engine's attribute keeps them in its
		/// minLines and maxLines fields.
		/// </summary>
		public TextAreaAttribute(int minLines, int maxLines) { }
	}

	#endregion

	#region textures, materials, shaders, fonts, text

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34
	}
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
	}

	/// <summary>A texture that keeps its pixels (no drawing). LoadImage reads the size of PNG and JPEG data.</summary>
	public sealed class Texture2D : Texture
	{
		private Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
			// The engine counts the whole mip chain, and reports 1 when there are no mipmaps; this
			// stub gives 1 or 0.
			mipmapCount = mipmap ? 1 : 0;
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.white)); return t; } }
		public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.black)); return t; } }

		private static Color[] Fill(int n, Color c) { Color[] a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

		private Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[Math.Max(0, m_Width * m_Height)];
				return m_Pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			// An out-of-range write is silently dropped.
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color;
		}
		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			// Coordinates are always clamped here; the engine clamps or repeats them according to
			// wrapMode.
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels[y * m_Width + x];
		}
		/// <summary>
		/// This takes the nearest pixel by truncation and does no filtering, unlike the engine,
		/// which blends the four neighbours bilinearly; for example u = 0.6 on a width of 4 reads
		/// column 2.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_Width), (int)(v * m_Height)); }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public Color32[] GetPixels32()
		{
			Color[] p = Pixels;
			Color32[] r = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++) r[i] = p[i];
			return r;
		}
		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
		public void SetPixels32(Color32[] colors) { Color[] p = Pixels; for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i]; }
		/// <summary>
		/// Nothing is uploaded, because this stub has no GPU copy; GetPixel reads the kept array at
		/// once.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = null; return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
		/// <summary>
		/// No compression happens, and format stays as it was.
		/// </summary>
		public void Compress(bool highQuality) { }
		/// <summary>
		/// This always gives an empty array, while the engine returns encoded PNG bytes.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }

		/// <summary>Takes the size of PNG or JPEG data; other data gives the engine's 8x8 "missing" texture and false.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only the size is taken from the image, unlike the engine, which decodes the pixels.
			// After Resize the pixel array is rebuilt empty, so every pixel reads as Color.clear.
			int w, h;
			if (!ReadImageSize(data, out w, out h)) { Resize(8, 8); return false; }
			Resize(w, h);
			return true;
		}

		private static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.depth = depth; this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public static RenderTexture active { get; set; }
		/// <summary>
		/// This allocates nothing and always reports success; the engine's Create can fail.
		/// </summary>
		public bool Create() { return true; }
		public void Release() { }
		public bool IsCreated() { return true; }
		/// <summary>
		/// A new texture comes back on every call, unlike the engine, which reuses textures from a
		/// pool; ReleaseTemporary does nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly List<string> s_PropertyNames = new List<string>();

		public static int globalMaximumLOD { get; set; }
		public int maximumLOD { get; set; }
		/// <summary>
		/// This is always true, whatever the shader.
		/// </summary>
		public bool isSupported { get { return true; } }
		public int renderQueue { get; set; } = 2000;

		/// <summary>Any shader name is found (the stand-in's shaders are names only).</summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}

		public static int PropertyToID(string name)
		{
			// IDs here are positions in a growing list, found by a linear search. IDToProperty
			// maps them back so that the int overloads of Material share the string-keyed store.
			int i = s_PropertyNames.IndexOf(name);
			if (i < 0) { s_PropertyNames.Add(name); i = s_PropertyNames.Count - 1; }
			return i;
		}

		internal static string IDToProperty(int id) { return id >= 0 && id < s_PropertyNames.Count ? s_PropertyNames[id] : "#" + id; }

		/// <summary>
		/// The value is dropped, whereas the engine keeps global shader values for later use.
		/// </summary>
		public static void SetGlobalColor(string name, Color color) { }
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalTexture(string name, Texture tex) { }
		public static void SetGlobalVector(string name, Vector4 vec) { }
	}

	/// <summary>A material keeps its shader and the properties set on it.</summary>
	public class Material : Object
	{
		private Dictionary<string, object> m_Props = new Dictionary<string, object>();
		private HashSet<string> m_Keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public int passCount { get { return 1; } }
		public string[] shaderKeywords { get { return new List<string>(m_Keywords).ToArray(); } set { m_Keywords = new HashSet<string>(value ?? new string[0]); } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		private T Get<T>(string name, T fallback) { object v; return m_Props.TryGetValue(name, out v) && v is T ? (T)v : fallback; }

		/// <summary>
		/// This is true only for names set on this material, unlike the engine, which answers from
		/// the shader's declared properties.
		/// </summary>
		public bool HasProperty(string name) { return m_Props.ContainsKey(name); }
		public bool HasProperty(int nameID) { return HasProperty(Shader.IDToProperty(nameID)); }
		public void SetColor(string name, Color color) { m_Props[name] = color; }
		public void SetColor(int nameID, Color color) { SetColor(Shader.IDToProperty(nameID), color); }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public Color GetColor(int nameID) { return GetColor(Shader.IDToProperty(nameID)); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToProperty(nameID), value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.IDToProperty(nameID)); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetVector(string name, Vector4 vector) { m_Props[name] = vector; }
		public void SetVector(int nameID, Vector4 vector) { SetVector(Shader.IDToProperty(nameID), vector); }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public Vector4 GetVector(int nameID) { return GetVector(Shader.IDToProperty(nameID)); }
		public void SetMatrix(string name, Matrix4x4 matrix) { m_Props[name] = matrix; }
		public Matrix4x4 GetMatrix(string name) { return Get(name, Matrix4x4.identity); }
		public void SetTexture(string name, Texture texture) { m_Props[name] = texture; }
		public void SetTexture(int nameID, Texture texture) { SetTexture(Shader.IDToProperty(nameID), texture); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToProperty(nameID)); }
		public void SetTextureOffset(string name, Vector2 offset) { m_Props[name + "_ST_Offset"] = offset; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_Offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 scale) { m_Props[name + "_ST_Scale"] = scale; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_Scale", Vector2.one); }
		public void CopyPropertiesFromMaterial(Material mat) { m_Props = new Dictionary<string, object>(mat.m_Props); m_Keywords = new HashSet<string>(mat.m_Keywords); }
		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
		/// <summary>
		/// Nothing is bound, and the call always reports success.
		/// </summary>
		public bool SetPass(int pass) { return true; }

		internal override void ResetAsNewObject()
		{
			base.ResetAsNewObject();
			m_Props = new Dictionary<string, object>(m_Props);
			m_Keywords = new HashSet<string>(m_Keywords);
		}
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public int size;
		public FontStyle style;
		public bool flipped;
	}

	/// <summary>A font: holds its names and settings; it has no glyphs.</summary>
	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; dynamic = true; fontNames = new[] { System.IO.Path.GetFileNameWithoutExtension(name) }; }

		public static event Action<Font> textureRebuilt;

		public bool dynamic { get; private set; }
		public string[] fontNames { get; set; } = new string[0];
		public Material material { get; set; }
		public int fontSize { get; set; } = 16;
		/// <summary>
		/// Both metrics simply echo fontSize, while the engine derives them from the font's own
		/// metrics.
		/// </summary>
		public int ascent { get { return fontSize; } }
		public int lineHeight { get { return fontSize; } }
		public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

		/// <summary>
		/// Any character counts as present for a dynamic font, and none for one built with no name.
		/// </summary>
		public bool HasCharacter(char c) { return dynamic; }
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		/// <summary>
		/// Every overload fails and gives an empty info, even after RequestCharactersInTexture,
		/// unlike the engine, which returns glyph data for characters already requested.
		/// </summary>
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { info = new CharacterInfo(); return false; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { info = new CharacterInfo(); return false; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) { info = new CharacterInfo(); return false; }
		/// <summary>
		/// This always gives an empty list, where the engine lists the fonts installed on the
		/// system.
		/// </summary>
		public static string[] GetOSInstalledFontNames() { return new string[0]; }

		internal static void RaiseTextureRebuilt(Font f) { Action<Font> h = textureRebuilt; if (h != null) h(f); }
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	#endregion

	#region animation curves

	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0;
		}
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public int tangentMode { get; set; }
	}

	/// <summary>A curve through keys, evaluated with Hermite interpolation (the keys' tangents), as the engine does.</summary>
	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public Keyframe this[int index] { get { return m_Keys[index]; } }
		public int length { get { return m_Keys.Count; } }
		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			if (m_Keys.Exists(k => k.time == key.time)) return -1;
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			m_Keys.Insert(i, key);
			return i;
		}
		public int MoveKey(int index, Keyframe key) { m_Keys.RemoveAt(index); return AddKey(key); }
		public void RemoveKey(int index) { m_Keys.RemoveAt(index); }
		/// <summary>
		/// Tangents are left unchanged here, whereas the engine smooths them.
		/// </summary>
		public void SmoothTangents(int index, float weight) { }

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_Keys[0].value;
			float start = m_Keys[0].time, end = m_Keys[n - 1].time, span = end - start;
			if (span > 0f && (time < start || time > end))
			{
				WrapMode mode = time < start ? preWrapMode : postWrapMode;
				if (mode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, span);
				else if (mode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, span);
			}
			if (time <= start) return m_Keys[0].value;
			if (time >= end) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
		}
	}

	#endregion

	#region immediate-mode GUI and gizmos (draw nothing)

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { if (other != null) { fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText; font = other.font; normal.textColor = other.normal.textColor; } }
		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public Font font { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public static GUIStyle none { get { return new GUIStyle(); } }
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public sealed class GUISkin : Object
	{
		public Font font { get; set; }
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle textArea { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle toggle { get; set; } = new GUIStyle();
		public GUIStyle window { get; set; } = new GUIStyle();
	}

	public sealed class GUIContent
	{
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public string text { get; set; }
		public Texture image { get; set; }
		public string tooltip { get; set; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	/// <summary>Immediate-mode GUI: draws nothing; buttons are never pressed, fields keep their text.</summary>
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { return text; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void FocusControl(string name) { }
		public static void SetNextControlName(string name) { }
	}

	public static class GUILayout
	{
		private static readonly GUILayoutOption s_Option = new GUILayoutOption();
		/// <summary>
		/// Every option helper ignores its argument and returns one shared instance that carries no
		/// size, unlike the engine's helpers, which build options holding their values.
		/// </summary>
		public static GUILayoutOption Width(float width) { return s_Option; }
		public static GUILayoutOption Height(float height) { return s_Option; }
		public static GUILayoutOption MinWidth(float minWidth) { return s_Option; }
		public static GUILayoutOption MaxWidth(float maxWidth) { return s_Option; }
		public static GUILayoutOption MinHeight(float minHeight) { return s_Option; }
		public static GUILayoutOption MaxHeight(float maxHeight) { return s_Option; }
		public static GUILayoutOption ExpandWidth(bool expand) { return s_Option; }
		public static GUILayoutOption ExpandHeight(bool expand) { return s_Option; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
	}

	public static class GUIUtility
	{
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
		/// <summary>The clipboard, kept in memory (non-public, as in the engine; callers reach it by reflection).</summary>
		internal static string systemCopyBuffer { get; set; } = "";
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	#endregion

	#region Android bridge

	/// <summary>The bridge to Java objects on Android: off Android every call does nothing and gives the default value.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
		internal string ClassName { get; private set; }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	#endregion
}

namespace UnityEngine.Serialization
{
	/// <summary>Names a field's former serialized name (used by the engine's loader only).</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
		public string oldName { get; private set; }
	}
}
