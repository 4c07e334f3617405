// A stand-in for the game's server, not the real one: it listens on 127.0.0.1 and answers each API path
// with the file data/<path>.json (or data/<path> itself, as bytes, for files such as asset bundles);
// where a file data/<path>.<name>=<value>.json exists and the request carries the form field or header <name> with that value,
// it answers with that file instead; an unknown path answers 404. No game rule lives here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GameServerStub
{
	public class GameServer : IDisposable
	{
		readonly string dataDir;
		readonly HttpListener listener = new HttpListener();
		readonly List<string> requests = new List<string>();
		readonly Dictionary<string, string> lastBody = new Dictionary<string, string>();

		public string Url { get; }

		/// <summary>The path of each request received, in order (a copy).</summary>
		public List<string> Requests { get { lock (requests) return new List<string>(requests); } }

		/// <summary>The last form body received for each path (a copy).</summary>
		public Dictionary<string, string> LastBody { get { lock (requests) return new Dictionary<string, string>(lastBody); } }

		public GameServer(string dataDir = null, int port = 0)
		{
			this.dataDir = Path.GetFullPath(dataDir ?? FindDataDir());
			if (port == 0) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
		}

		// The data folder beside the project source: walk up from the assembly to the folder holding stubs/Server/data.
		static string FindDataDir()
		{
			for (var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(GameServer).Assembly.Location)); dir != null; dir = dir.Parent) {
				string data = Path.Combine(dir.FullName, "stubs", "Server", "data");
				if (Directory.Exists(data)) return data;
			}
			throw new DirectoryNotFoundException("stubs/Server/data not found above " + typeof(GameServer).Assembly.Location);
		}

		public void Start()
		{
			listener.Start();
			Task.Run(Loop);
		}

		async Task Loop()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string body;
			using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
			lock (requests) {
				requests.Add(path);
				lastBody[path] = body;
			}

			var response = context.Response;
			string file = Path.GetFullPath(Path.Combine(dataDir, path));
			var form = System.Web.HttpUtility.ParseQueryString(body);
			string chosen = Directory.Exists(Path.GetDirectoryName(file)) ? Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*=*.json").FirstOrDefault(f => {
				var pair = Path.GetFileName(f).Substring(Path.GetFileName(file).Length + 1).Split('=', 2);
				return (form[pair[0]] ?? context.Request.Headers[pair[0]]) == pair[1].Substring(0, pair[1].Length - 5);
			}) : null;
			if (chosen != null) file = chosen.Substring(0, chosen.Length - 5);
			if (file.StartsWith(dataDir + Path.DirectorySeparatorChar) && File.Exists(file + ".json")) {
				response.ContentType = "application/json; charset=utf-8";
				Write(response, File.ReadAllBytes(file + ".json"));
			} else if (file.StartsWith(dataDir + Path.DirectorySeparatorChar) && File.Exists(file)) {
				response.ContentType = "application/octet-stream";
				Write(response, File.ReadAllBytes(file));
			} else {
				response.StatusCode = 404;
				Write(response, new byte[0]);
			}
		}

		static void Write(HttpListenerResponse response, byte[] bytes)
		{
			try {
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			} catch (Exception) {
				// the client went away
			}
		}

		public void Dispose()
		{
			if (listener.IsListening) listener.Stop();
			listener.Close();
		}
	}
}
