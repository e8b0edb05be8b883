// Stand-in for the video ad service: no ad network and no ad content; a shown video is printed and finishes at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static string game_id;
		// A test may mark the video not ready.
		public static bool video_ready = true;
		public static bool isSupported { get { return true; } }
		public static bool allowPrecache;

		public static void Initialize(string gameId, bool testMode) { game_id = gameId; }
		public static bool isReady() { return game_id != null && video_ready; }
		public static void Show(string zoneId, ShowOptions options)
		{
			Host.Record("video ad played");
			options.resultCallback(ShowResult.Finished);
		}
	}
}
