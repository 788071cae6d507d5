// Stand-in for Unity Ads (UnityEngine.Advertisements): always supported; initialized by a non-empty
// game id; a non-empty placement is ready once initialized, and Show reports its result at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId)
		{
			if (!string.IsNullOrEmpty(gameId)) isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && !string.IsNullOrEmpty(placementId);
		}

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}
}
