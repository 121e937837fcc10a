using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Tests
{
	// Another player, on a device of their own: what their game would send, posted straight to the game-server stand-in.
	public class OtherPlayer
	{
		static readonly HttpClient _http = new HttpClient();

		public int id;
		public JObject data;
		string _token;

		public static OtherPlayer SignUp()
		{
			GameRun.StartServer();
			OtherPlayer player = new OtherPlayer();
			JObject answer = Post(new JObject { ["function"] = "EditorPlatformService.CreatePlayer", ["guid"] = Guid.NewGuid().ToString(), ["gender"] = "female" });
			player._token = (string)answer["newAuthToken"];
			player.data = (JObject)answer["playerData"];
			player.id = (int)player.data["playerId"];
			return player;
		}

		// The player as the server keeps it (for what their game would have reported).
		public JObject Stored
		{
			get { return GameServer.Server.store.FindPlayer("playerId", id.ToString()); }
		}

		public JObject Call(string function, JObject fields)
		{
			fields["function"] = function;
			fields["playerId"] = id;
			fields["authToken"] = _token;
			return Post(fields);
		}

		// Accepts (or declines) the guild invite their mailbox holds.
		public JObject AnswerInvite(bool accept = true)
		{
			JObject invite = data["mailData"].Children<JObject>().Last(m => (int)m["mailType"] == (int)CALNEVEL.MailType.GuildInvite);
			return Call("GuildService.RSVPToInvite", new JObject { ["mailId"] = invite["id"], ["accept"] = accept });
		}

		static JObject Post(JObject request)
		{
			request["version"] = "1.5.4";
			StringContent body = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
			string url = Environment.GetEnvironmentVariable("CALNEVEL_SERVER_URL") + "/v1.5.4/gateway.php";
			return JObject.Parse(_http.PostAsync(url, body).Result.Content.ReadAsStringAsync().Result);
		}
	}
}
