/*
 * Provides disposable helpers for timing using-blocks. Benchmark.Block returns a shared instance
 * whose Dispose does nothing. Bench.Begin restarts one static stopwatch, and disposing the shared
 * Bench stores the elapsed time and a result string in static fields, so overlapping timings
 * overwrite each other.
 */
using System;
using System.Diagnostics;

namespace CALNEVEL
{
	public class Benchmark : IDisposable
	{

		public Benchmark () {
		}

		public static Benchmark Instance = new Benchmark ();


		public static IDisposable Block(string SampleName) {
			return Instance;
		}


		public void Dispose(){}
	}




	public class Bench : IDisposable
	{

		public static Bench bench = new Bench ();
		public static Stopwatch stopwatch = new Stopwatch ();
		public static string name;
		public static string results;
		public static TimeSpan lastTimeSpan;
		public static bool debugLog;


		public static Bench Begin(string _name, bool showLog = true)
		{
			name = _name;
			Bench.stopwatch.Reset ();
			Bench.stopwatch.Start ();
			debugLog = showLog;
			return Bench.bench;
		}


		#region IDisposable
		public void Dispose()
		{
			Bench.stopwatch.Stop ();
			lastTimeSpan = Bench.stopwatch.Elapsed;

			// Minutes and Seconds are components of the span, while Ms is the total elapsed
			// milliseconds.
			string str = "Min: "+ lastTimeSpan.Minutes + " Sec: "+ lastTimeSpan.Seconds + " Ms: "+ lastTimeSpan.TotalMilliseconds;

			results = "[BENCH (" + name + ")] ==> " + str;
		}
		#endregion

	}
}
