using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CALNEVEL;
using Xunit;

namespace Tests
{
	// ServerManager: how each kind of answer reaches the callbacks Game gives it (Rules records them), against the
	// game-server stand-in, or a server answering the special cases the stand-in never produces.
	[Collection("Game")]
	public class ServerManagerTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		// Answers every request with the same JSON.
		sealed class CannedServer : IDisposable
		{
			readonly HttpListener _listener = new HttpListener();
			public readonly string url;

			public CannedServer(string answer)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				_listener.Prefixes.Add(url + "/");
				_listener.Start();
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				Thread thread = new Thread(() =>
				{
					while (_listener.IsListening)
					{
						try
						{
							HttpListenerContext context = _listener.GetContext();
							context.Response.OutputStream.Write(bytes, 0, bytes.Length);
							context.Response.Close();
						}
						catch (Exception)
						{
							return;
						}
					}
				});
				thread.IsBackground = true;
				thread.Start();
			}

			public void Dispose()
			{
				_listener.Close();
			}
		}

		// ServerManager set up by a new game as if its server were at url.
		static void NewGameWithServerAt(string url)
		{
			GameRun.StartServer();
			string real = Environment.GetEnvironmentVariable("CALNEVEL_SERVER_URL");
			Environment.SetEnvironmentVariable("CALNEVEL_SERVER_URL", url);
			try
			{
				Rules.NewGame();
			}
			finally
			{
				Environment.SetEnvironmentVariable("CALNEVEL_SERVER_URL", real);
			}
		}

		// Sends the request; what its own callback got, once it or one of ServerManager's callbacks ran.
		static string Send(BaseServerRequest request)
		{
			string answer = null;
			ServerManager.SendRequest(request, json => answer = json);
			Rules.Wait(() => answer != null || Rules.calls.Count > 0);
			return answer;
		}

		static string Canned(string answer, string function = "PlayerService.TimeSync")
		{
			using (CannedServer server = new CannedServer(answer))
			{
				NewGameWithServerAt(server.url);
				return Send(new AuthenticatedServerRequest { function = function });
			}
		}

		[Fact]
		public void SuccessfulAnswerGoesToTheRequestCallback()
		{
			Rules.NewGame();
			string answer = Send(new VersionCheckRequest());
			Assert.True(UnityEngine.JsonUtility.FromJson<VersionCheckResponse>(answer).success);
			Assert.Empty(Rules.calls);
		}

		[Fact]
		public void ErrorAnswerGoesToTheServerErrorCallbackOnly()
		{
			Rules.NewGame();
			Assert.Null(Send(new BaseServerRequest { function = "NoSuchService.Call" }));
			Assert.Equal("error The game server stand-in does not answer NoSuchService.Call yet.", Assert.Single(Rules.calls));
		}

		[Fact]
		public void RequestWithoutASessionCallsTheInvalidSessionCallback()
		{
			Rules.NewGame();
			Assert.Null(Send(new AuthenticatedServerRequest { function = "PlayerService.TimeSync" }));
			Assert.Equal("invalidSession", Assert.Single(Rules.calls));
		}

		[Fact]
		public void SessionTokenOfTheLoginAuthenticatesLaterRequests()
		{
			Rules.NewPlayer();
			Rules.calls.Clear();
			Assert.NotNull(Send(new AuthenticatedServerRequest { function = "PlayerService.TimeSync" }));
			Assert.Empty(Rules.calls);
		}

		[Fact]
		public void RequestsAreSentOneAtATimeInTheirOrder()
		{
			Rules.NewGame();
			List<int> answered = new List<int>();
			for (int i = 0; i < 3; i++)
			{
				int n = i;
				ServerManager.SendRequest(new VersionCheckRequest(), json => answered.Add(n));
			}
			Rules.Wait(() => answered.Count == 3);
			Assert.Equal(new int[] { 0, 1, 2 }, answered);
		}

		[Fact]
		public void UnreachableServerGoesToTheRequestErrorCallback()
		{
			NewGameWithServerAt("http://127.0.0.1:1");
			string error = null;
			bool completed = false;
			ServerManager.SendRequest(new VersionCheckRequest(), json => completed = true, e => error = e);
			Rules.Wait(() => error != null);
			Assert.False(completed);
			Assert.Empty(Rules.calls);
		}

		[Fact]
		public void VersionMismatchCallsItsCallbackWithTheServerVersion()
		{
			Assert.Null(Canned("{ \"versionMismatch\": true, \"currentServerVersion\": \"1.6.0\" }"));
			Assert.Equal("versionMismatch 1.6.0", Assert.Single(Rules.calls));
		}

		[Fact]
		public void MaintenanceGoesFirstOfTheSpecialCases()
		{
			Assert.Null(Canned("{ \"inMaintenance\": true, \"highLoad\": true, \"error\": true, \"banned\": true }"));
			Assert.Equal("inMaintenance", Assert.Single(Rules.calls));
		}

		[Fact]
		public void HighLoadCallsTheHighLoadCallback()
		{
			Assert.Null(Canned("{ \"highLoad\": true }"));
			Assert.Equal("highLoad", Assert.Single(Rules.calls));
		}

		[Fact]
		public void BannedPlayerCallsTheBannedCallbackWithTheirId()
		{
			Assert.Null(Canned("{ \"banned\": true, \"bannedPlayerId\": 42 }"));
			Assert.Equal("banned 42", Assert.Single(Rules.calls));
		}

		[Fact]
		public void AnnouncedMaintenanceAndVersionTimesReachTheirCallbacksAndTheRequest()
		{
			Assert.NotNull(Canned("{ \"success\": true, \"maintenanceStartUnixTime\": 1700, \"newVersionStartUnixTime\": 1800 }"));
			Assert.Equal(new string[] { "maintenanceTime 1700", "newVersionTime 1800" }, Rules.calls);
		}

		[Fact]
		public void AnswerSetsTheServerTime()
		{
			Assert.NotNull(Canned("{ \"serverTime\": 1500000000 }"));
			Assert.InRange(ServerManager.CurrentUnixTime, 1500000000, 1500000002);
		}

		[Fact]
		public void GuildCallOfAPlayerNoLongerInAGuildDropsTheGuildInsteadOfAnswering()
		{
			using (CannedServer server = new CannedServer("{ \"notInGuild\": true }"))
			{
				NewGameWithServerAt(server.url);
				PlayerManager.SetGuildData(new GuildData { id = 7 }, new GuildMemberData { playerId = 3 });
				bool answered = false;
				ServerManager.SendRequest(new AuthenticatedServerRequest { function = "GuildService.GetGuild" }, json => answered = true);
				Rules.Wait(() => !PlayerManager.IsInGuild());
				Assert.False(answered);
			}
		}
	}
}
