// Stands in for the game's server. It answers, over HTTP on 127.0.0.1, the requests the game sends: ServerManager posts
// each request as JSON, the version check to <base>/version2.php and the rest to <base>/v<version>/gateway.php with the
// service call named in "function"; the defs come as <base>/v<version>/data.tar. Each player's state is kept between
// requests and runs in <state folder>/players.json.
//
//   GameServer [--port N] [--state DIR] [--data DIR] [--version V]
//
//   --port     0 (the default) takes a free port; the first line written is the server's address
//   --state    the folder of players.json (default: the folder of this program)
//   --data     the folder of the def files, one <Name>.json each, served in data.tar (default: src/DefFiles, the def files the game ships)
//   --version  the client version served (default: 1.5.4, the version ServerManager sends)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public delegate JObject Handler(JObject request, JObject player);

	public static class Server
	{
		static string _version = "1.5.4";

		// The service calls that need no signed-in player, and those that do (the game's AuthenticatedServerRequest).
		public static readonly Dictionary<string, Handler> open = new Dictionary<string, Handler>();
		public static readonly Dictionary<string, Handler> authenticated = new Dictionary<string, Handler>();

		public static Store store;
		public static Defs defs;

		public static int Now
		{
			get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		public static void Main(string[] args)
		{
			int port = 0;
			string state = AppContext.BaseDirectory;
			string data = null;
			for (int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if (value == null || !(args[i] == "--port" || args[i] == "--state" || args[i] == "--data" || args[i] == "--version"))
				{
					Console.Error.WriteLine("usage: GameServer [--port N] [--state DIR] [--data DIR] [--version V]");
					Environment.Exit(2);
				}
				if (args[i] == "--port")
				{
					port = int.Parse(value);
				}
				else if (args[i] == "--state")
				{
					state = value;
				}
				else if (args[i] == "--data")
				{
					data = value;
				}
				else
				{
					_version = value;
				}
			}
			store = new Store(state);
			defs = new Defs(data ?? DefaultDataFolder());
			Accounts.Register();
			Play.Register();
			PlayerCalls.Register();
			Battle.Register();
			Activities.Register();
			Social.Register();
			Shop.Register();
			DebugCalls.Register();

			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("http://127.0.0.1:" + port);
			Console.WriteLine("players: " + store.file + ", defs: " + defs.folder);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
					context.Response.Close();
				}
			}
		}

		static string DefaultDataFolder()
		{
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "GameServer.csproj")))
				{
					return Path.GetFullPath(Path.Combine(dir.FullName, "..", "..", "src", "DefFiles"));
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "data");
		}

		static void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			string versioned = "/v" + _version + "/";
			if (context.Request.HttpMethod == "GET" && path == versioned + "data.tar")
			{
				Send(context, 200, "application/x-tar", defs.Tar());
				return;
			}
			if (context.Request.HttpMethod != "POST" || !(path == "/version2.php" || path.EndsWith("/gateway.php")))
			{
				Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
				return;
			}
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			JObject request = JObject.Parse(body);
			JObject response;
			if ((string)request["version"] != _version || (path != "/version2.php" && path != versioned + "gateway.php"))
			{
				response = new JObject { ["versionMismatch"] = true, ["currentServerVersion"] = _version };
			}
			else if (path == "/version2.php")
			{
				response = new JObject { ["success"] = true };
			}
			else
			{
				response = Call(request);
			}
			response["serverTime"] = Now;
			string function = (string)request["function"];
			Console.WriteLine((string.IsNullOrEmpty(function) ? path : function) + " -> " + Summary(response));
			Send(context, 200, "application/json", Encoding.UTF8.GetBytes(response.ToString(Formatting.None)));
		}

		static JObject Call(JObject request)
		{
			string function = (string)request["function"] ?? string.Empty;
			Handler handler;
			JObject player = null;
			if (!open.TryGetValue(function, out handler))
			{
				if (!authenticated.TryGetValue(function, out handler))
				{
					return Error("The game server stand-in does not answer " + function + " yet.");
				}
				player = store.FindPlayer("authToken", (string)request["authToken"]);
				int playerId = (int?)request["playerId"] ?? 0;
				if (player == null || (playerId != 0 && playerId != (int)player["playerId"]))
				{
					return new JObject { ["invalidSession"] = true };
				}
			}
			JObject response = handler(request, player);
			store.Save();
			return response;
		}

		public static JObject Error(string message)
		{
			return new JObject { ["error"] = true, ["message"] = message, ["localizedMessage"] = false };
		}

		static string Summary(JObject response)
		{
			foreach (string key in new string[] { "error", "invalidSession", "versionMismatch", "notFound", "alreadyExists" })
			{
				if (response[key] != null && response[key].Type == JTokenType.Boolean && (bool)response[key])
				{
					return key + (key == "error" ? ": " + (string)response["message"] : string.Empty);
				}
			}
			JToken success = response["success"];
			return success == null ? "answered" : "success " + ((bool)success).ToString().ToLowerInvariant();
		}

		static void Send(HttpListenerContext context, int status, string contentType, byte[] bytes)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
