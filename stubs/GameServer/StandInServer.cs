// Stand-in for the maker's three servers (login server, game server, patch/CDN file host): one
// HttpListener on 127.0.0.1 that speaks the client's own wire format (DefaultSerializer<ICommand>
// over POST to ServerUrl + request class name) and serves the patch files it ships. It is not a
// rebuild of the game's rules; answers come from a small in-memory state (see GameState).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DivinaMProtocol;
using Galnevia.Common;

namespace GameServerStandIn
{
	public sealed class StandInServer : IDisposable
	{
		public const string LoginPath = "DNMLoginServer/";
		public const string GamePath = "DNMGameServer/";
		public const string PatchPath = "Patch/";

		private readonly string root;
		private HttpListener listener;
		private Thread thread;
		private GameState state;

		/// <param name="root">Folder holding Data/ and Patch/; by default the StandIn folder copied
		/// beside the running assembly.</param>
		public StandInServer(string root = null)
		{
			this.root = root ?? Path.Combine(AppContext.BaseDirectory, "StandIn");
		}

		public int Port { get; private set; }

		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <summary>The value the client keeps in PlayerPrefs "IP": its login URL is http://{IP}/DNMLoginServer/.</summary>
		public string Host { get { return "127.0.0.1:" + Port; } }

		/// <summary>The value for Config.PATCH_IP: the patch root is http://{PATCH_IP}/.</summary>
		public string PatchHost { get { return Host + "/Patch"; } }

		public string LoginServerUrl { get { return BaseUrl + LoginPath; } }
		public string GameServerUrl { get { return BaseUrl + GamePath; } }
		public string PatchUrl { get { return BaseUrl + PatchPath; } }

		public GameState State { get { return state; } }

		/// <summary>
		/// Starts listening on 127.0.0.1; port 0 picks a free port.
		/// </summary>
		public void Start(int port = 0)
		{
			if (listener != null)
				throw new InvalidOperationException("already started");
			for (int attempt = 0; ; attempt++)
			{
				Port = port != 0 ? port : FreePort();
				var l = new HttpListener();
				l.Prefixes.Add(BaseUrl);
				try
				{
					l.Start();
					listener = l;
					break;
				}
				catch (HttpListenerException)
				{
					l.Close();
					if (port != 0 || attempt >= 4)
						throw;
				}
			}
			state = new GameState(File.ReadAllText(Path.Combine(root, "Data", "seed.json")), GameServerUrl, PatchUrl, PatchVersion());
			thread = new Thread(Loop) { IsBackground = true, Name = "StandInServer" };
			thread.Start();
		}

		public void Stop()
		{
			var l = listener;
			listener = null;
			if (l != null)
				l.Close();
			if (thread != null && thread != Thread.CurrentThread)
				thread.Join(2000);
			thread = null;
		}

		public void Dispose()
		{
			Stop();
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Loop()
		{
			while (true)
			{
				var l = listener;
				if (l == null)
					return;
				HttpListenerContext ctx;
				try
				{
					ctx = l.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			try
			{
				string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.TrimStart('/'));
				if (ctx.Request.HttpMethod == "POST" && path.StartsWith(LoginPath, StringComparison.Ordinal))
					Reply(ctx, Command(ctx, path.Substring(LoginPath.Length), false));
				else if (ctx.Request.HttpMethod == "POST" && path.StartsWith(GamePath, StringComparison.Ordinal))
					Reply(ctx, Command(ctx, path.Substring(GamePath.Length), true));
				else if (ctx.Request.HttpMethod == "GET" && path.StartsWith(PatchPath, StringComparison.Ordinal))
					Reply(ctx, PatchFile(path.Substring(PatchPath.Length)));
				else
					Reply(ctx, null);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("StandInServer: " + e);
				try
				{
					ctx.Response.StatusCode = 500;
					ctx.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private static void Reply(HttpListenerContext ctx, byte[] body)
		{
			if (body == null)
			{
				ctx.Response.StatusCode = 404;
				ctx.Response.Close();
				return;
			}
			ctx.Response.ContentType = "application/octet-stream";
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}

		/// <summary>
		/// Reads the request with the client's own serializer and cryptor setting, and answers with
		/// the same; a body naming another request than the URL, or none, is not found.
		/// </summary>
		private byte[] Command(HttpListenerContext ctx, string reqName, bool game)
		{
			byte[] body;
			using (var ms = new MemoryStream())
			{
				ctx.Request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			var serializer = NewSerializer(game);
			var req = serializer.DeSerialize(body) as Request;
			if (req == null || req.GetType().Name != reqName)
				return null;
			Response res = game ? state.GameCommand(req) : state.LoginCommand(req);
			return serializer.Serialize(res).ToByteArray();
		}

		/// <summary>
		/// A serializer set as LoginServerService / GameServerService set theirs.
		/// </summary>
		public static DefaultSerializer<ICommand> NewSerializer(bool game)
		{
			var serializer = new DefaultSerializer<ICommand>();
			byte type = game ? (byte)CRYPTOR_TYPE.ENUM_GAME : (byte)CRYPTOR_TYPE.ENUM_LOGIN;
			serializer.SetCrytorType((DefaultSerializer<ICommand>.CryptorType)type, false);
			return serializer;
		}

		/// <summary>
		/// Files under Patch/. The region list is kept as plain XML (with {HOST}, {APP_VERSION},
		/// {CLIENT_BUILD} and {REGION} filled in) and gzip'd on the way out, as the client expects.
		/// </summary>
		private byte[] PatchFile(string relative)
		{
			string folder = Path.GetFullPath(Path.Combine(root, "Patch"));
			string file = Path.GetFullPath(Path.Combine(folder, relative));
			if (!file.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				return null;
			if (relative == "Region/DistributionSetting.bin")
			{
				string xml = File.ReadAllText(Path.ChangeExtension(file, ".xml"))
					.Replace("{HOST}", Host)
					.Replace("{APP_VERSION}", DivinaMProtocol.Common.CommonData.AppVersion)
					.Replace("{CLIENT_BUILD}", DivinaMProtocol.Common.CommonData.ClientBuild.ToString())
					.Replace("{REGION}", DivinaMProtocol.Common.CommonData.Region_Name);
				return StringCompressor.GZipCompress(Encoding.UTF8.GetBytes(xml));
			}
			if (relative == "UpdateFileList.txt" && File.Exists(file))
				return Encoding.UTF8.GetBytes(FileList(folder, File.ReadAllLines(file)));
			if (File.Exists(file))
				return File.ReadAllBytes(file);
			string list = Path.Combine(folder, "UpdateFileList.txt");
			foreach (string line in File.Exists(list) ? File.ReadAllLines(list) : new string[0])
			{
				string[] cells = line.Split(',');
				if (!line.StartsWith("#") && cells.Length > 4 && cells[0].Trim() == relative)
					return Encoding.ASCII.GetBytes(cells[4].Trim());
			}
			return null;
		}

		/// <summary>
		/// The version line (the first that is not a comment) of Patch/UpdateFileList.txt.
		/// </summary>
		private int PatchVersion()
		{
			string file = Path.Combine(root, "Patch", "UpdateFileList.txt");
			int version = 0;
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					if (line.Trim().Length > 0 && !line.StartsWith("#"))
					{
						int.TryParse(line.Trim(), out version);
						break;
					}
				}
			}
			return version;
		}

		/// <summary>
		/// The file list (path,version,size,isPatchFile lines) with each shipped file's real size,
		/// so the client's size check holds however the files are edited. Art and sound are not
		/// shipped: a line's fifth cell names the engine type of the blank placeholder served for
		/// it (see the engine stand-in's AssetBundle); the client gets the line without that cell.
		/// </summary>
		private static string FileList(string folder, string[] lines)
		{
			var sb = new StringBuilder();
			foreach (string line in lines)
			{
				string[] cells = line.Split(',');
				string file = cells.Length >= 3 ? Path.Combine(folder, cells[0].Trim()) : null;
				if (file != null && !line.StartsWith("#") && File.Exists(file))
					cells[2] = new FileInfo(file).Length.ToString();
				else if (cells.Length > 4 && !line.StartsWith("#"))
				{
					cells[2] = cells[4].Trim().Length.ToString();
					Array.Resize(ref cells, 4);
				}
				sb.Append(string.Join(",", cells)).Append('\n');
			}
			return sb.ToString();
		}
	}
}
