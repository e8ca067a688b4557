// Stand-in for the analytics service (GameAnalyticsSDK): events are kept in memory (GameAnalytics.events)
// and printed; nothing is sent. GAProgressionStatus and GAResourceFlowType are the game's own
// (src/GameAnalyticsSDK/GA_Constants.cs), so they are taken here as System.Enum.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static readonly List<string> events = new List<string>();

		static void Record(string e)
		{
			lock (events) events.Add(e);
			Console.WriteLine("[GameAnalytics] " + e);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Record("Business:" + currency + ":" + amount + ":" + itemType + ":" + itemId + ":" + cartType);
		}

		public static void NewDesignEvent(string eventName)
		{
			Record("Design:" + eventName);
		}

		public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			Record("Progression:" + progressionStatus + ":" + progression01 + ":" + progression02 + ":" + progression03 + ":" + score);
		}

		public static void NewResourceEvent(Enum flowType, string currency, float amount, string itemType, string itemId)
		{
			Record("Resource:" + flowType + ":" + currency + ":" + amount + ":" + itemType + ":" + itemId);
		}
	}
}
