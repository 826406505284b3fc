// Stands in for the engine's (UnityEngine) web loader WWW, doing real HTTP (System.Net.Http) in
// the background, and reading file:// URLs from disk; also AssetBundle (the stand-in holds the
// bundle's bytes: its main asset is a TextAsset of them, or, for a blank placeholder of art or sound,
// a blank object of the type the file names, or for a component's name (or several, space-separated)
// a blank GameObject holding those components, as a prefab's root does; see AssetBundle).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum AudioType
	{
		UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24
	}

	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient();
		private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		private volatile bool m_Done;
		private byte[] m_Bytes;
		private string m_Error;
		private Dictionary<string, string> m_Headers;
		private AssetBundle m_AssetBundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try { m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
				catch (Exception e) { m_Error = "Couldn't open file " + url + ": " + e.Message; }
				m_Done = true;
				return;
			}
			Task.Run(() => Load(url, postData, headers));
		}

		private async Task Load(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using (HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
				{
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
							{
								req.Content.Headers.Remove(h.Key);
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					using (HttpResponseMessage res = await s_Client.SendAsync(req, m_Cancel.Token).ConfigureAwait(false))
					{
						Dictionary<string, string> hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						hs["STATUS"] = string.Format("HTTP/{0} {1} {2}", res.Version, (int)res.StatusCode, res.ReasonPhrase);
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						m_Headers = hs;
						m_Bytes = await res.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
						if (!res.IsSuccessStatusCode) m_Error = string.Format("{0} {1}", (int)res.StatusCode, res.ReasonPhrase);
					}
				}
			}
			catch (Exception e)
			{
				m_Error = m_Cancel.IsCancellationRequested ? "Aborted" : e.GetBaseException().Message;
			}
			m_Done = true;
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public ThreadPriority threadPriority { get; set; }
		/// <summary>Null while loading or when it went well; the message when it failed or the server answered other than 2xx.</summary>
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public Dictionary<string, string> responseHeaders { get { return m_Headers ?? new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && m_Done && m_Bytes != null)
				{
					m_AssetBundle = AssetBundle.CreateFromMemoryImmediate(m_Bytes);
					m_AssetBundle.name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
				}
				return m_AssetBundle;
			}
		}

		public AudioClip audioClip { get { return GetAudioClip(false, false, AudioType.UNKNOWN); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false, AudioType.UNKNOWN); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			string path = url;
			int q = path.IndexOf('?');
			if (q >= 0) path = path.Substring(0, q);
			return new AudioClip { name = Path.GetFileNameWithoutExtension(path) };
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }

		/// <summary>Stops a download still running.</summary>
		public void Dispose()
		{
			if (!m_Done) m_Cancel.Cancel();
		}
	}

	/// <summary>A bundle of assets. The stand-in's bundles are the plain files the project ships: the main asset is
	/// a TextAsset of the bytes, and every load by name gives null. Art and sound are not shipped: a blank
	/// placeholder for one is a file whose whole content is the name of an engine asset type ("GameObject",
	/// "Texture2D", "AudioClip", ...), or the space-separated components a prefab's root holds ("Animation
	/// CapsuleCollider": an actor model); its main asset is a blank object of that type (a GameObject in no scene,
	/// as a prefab is), and it holds a blank object of any asked type under any name.</summary>
	public sealed class AssetBundle : Object
	{
		private byte[] m_Data;
		private Type m_Blank;
		private Type[] m_Parts;	// the further components a placeholder prefab holds ("Animation CapsuleCollider")

		// A placeholder naming a component is a prefab: its main asset is the GameObject holding it.
		private Type Main { get { return typeof(Component).IsAssignableFrom(m_Blank) ? typeof(GameObject) : m_Blank; } }
		public Object mainAsset { get { return m_Data == null ? null : m_Blank != null ? Blank(Main, name) : new TextAsset(m_Data); } }
		public bool Contains(string name) { return m_Blank != null; }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type) { return m_Blank == null ? null : Blank(type == typeof(Object) ? Main : type.IsAssignableFrom(m_Blank) ? m_Blank : type, name); }
		public T Load<T>(string name) where T : Object { return (T)Load(name, typeof(T)); }
		public Object LoadAsset(string name) { return Load(name); }
		public Object LoadAsset(string name, Type type) { return Load(name, type); }
		public T LoadAsset<T>(string name) where T : Object { return Load<T>(name); }
		public Object[] LoadAll() { return LoadAll(typeof(Object)); }
		public Object[] LoadAll(Type type) { return m_Blank == null ? new Object[0] : new[] { Load(name, type) }; }
		public string[] GetAllAssetNames() { return m_Blank == null ? new string[0] : new[] { name }; }
		public void Unload(bool unloadAllLoadedObjects) { m_Data = null; Destroy(this); }

		private Object Blank(Type type, string name)
		{
			Object o;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name);
				EngineLoop.s_GameObjects.Remove(go);
				Component held = typeof(Component).IsAssignableFrom(m_Blank) ? go.AddComponent(m_Blank) : null;
				foreach (Type part in m_Parts) go.AddComponent(part);
				o = type == typeof(GameObject) ? go : held != null && type.IsAssignableFrom(m_Blank) ? held : go.AddComponent(type);
			}
			else o = type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			string[] names = (binary.Length < 64 ? Encoding.ASCII.GetString(binary).Trim() : "").Split(' ');
			Type[] types = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(names, text => text.Length > 0 && System.Linq.Enumerable.All(text, char.IsLetterOrDigit) ? typeof(Object).Assembly.GetType("UnityEngine." + text) : null));
			bool blank = System.Linq.Enumerable.All(types, t => t != null && (types.Length == 1 ? typeof(Object) : typeof(Component)).IsAssignableFrom(t));
			return new AssetBundle { m_Data = binary, m_Blank = blank ? types[0] : null, m_Parts = blank ? types[1..] : new Type[0], name = "" };
		}
		public static AssetBundle LoadFromMemory(byte[] binary) { return CreateFromMemoryImmediate(binary); }
		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			AssetBundle b = CreateFromMemoryImmediate(File.ReadAllBytes(path));
			b.name = Path.GetFileNameWithoutExtension(path);
			return b;
		}
		public static AssetBundle LoadFromFile(string path) { return CreateFromFile(path); }
	}
}
