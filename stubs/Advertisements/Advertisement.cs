// Stand-in for Unity Ads (UnityEngine.Advertisements): it initializes, no placement is ever ready, and showing
// one answers Failed.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public enum PlacementState
	{
		NotAvailable,
		NoFill
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool _initialized;

		public static void Initialize(string gameId)
		{
			_initialized = !string.IsNullOrEmpty(gameId);
		}

		public static PlacementState GetPlacementState(string placementId)
		{
			return _initialized ? PlacementState.NoFill : PlacementState.NotAvailable;
		}

		public static bool IsReady(string placementId)
		{
			return false;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(ShowResult.Failed);
			}
		}
	}
}
