// Stand-in for UnityEngine.Social on Google Play Games: signs in at once as a local player; records what is reported.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		/// Test setting: sign-in fails.
		public static bool failSignIn;
		public static int authenticateCount, leaderboardUICount;
		public static readonly List<(string board, long score)> reportedScores = new List<(string, long)>();
		public static readonly List<string> reportedAchievements = new List<string>();
		public static LocalUser localUser = new LocalUser();

		// A reset world is a new app: signed out, nothing recorded.
		static Social()
		{
			Host.Resetting += () =>
			{
				localUser = new LocalUser();
				failSignIn = false;
				authenticateCount = leaderboardUICount = 0;
				reportedScores.Clear();
				reportedAchievements.Clear();
			};
		}

		public class LocalUser
		{
			public bool authenticated;
			public string userName;

			public void Authenticate(Action<bool> callback)
			{
				authenticateCount++;
				authenticated = !failSignIn;
				userName = authenticated ? "LocalPlayer" : null;
				callback?.Invoke(authenticated);
			}
		}

		public static void ShowLeaderboardUI() => leaderboardUICount++;

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			reportedScores.Add((board, score));
			callback?.Invoke(localUser.authenticated);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			reportedAchievements.Add(achievementID);
			callback?.Invoke(localUser.authenticated);
		}
	}
}
