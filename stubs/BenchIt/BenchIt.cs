// Stand-in for the BenchIt profiling asset: the logging settings the game sets.
public static class BenchIt
{
	public static bool IsManualLog;
	public static string TagPrefix = string.Empty;
}
