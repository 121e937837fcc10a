using System;
using Xunit;
using Xunit.Abstractions;
using CALNEVEL;

namespace Tests
{
	public class ScratchBoot
	{
		ITestOutputHelper _out;
		public ScratchBoot(ITestOutputHelper o) { _out = o; }

		[Fact]
		public void Boot()
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			GameRun.Launch("scratch");
			bool ok = GameRun.Until(() => Game.loadComplete, 60f);
			_out.WriteLine("loadComplete " + ok + " " + clock.Elapsed + " notfound=" + Game.playerDataNotFound + " player=" + (Game.player != null));
			_out.WriteLine("screen " + (UI.activeScreen != null ? UI.activeScreen.subType.ToString() : "none"));
		}
	}
}
