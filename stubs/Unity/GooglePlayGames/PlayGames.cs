// Stand-in for Google Play Games (GooglePlayGames): activation is recorded; UnityEngine.Social does the sign-in.
namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;
	using UnityEngine;

	public class PlayGamesPlatform
	{
		public static PlayGamesClientConfiguration config;
		public static bool activated;

		static PlayGamesPlatform() { Host.Resetting += () => { config = null; activated = false; }; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) => config = configuration;
		/// <summary>
		/// Only sets a flag; the real Activate makes the platform Social.Active.
		/// </summary>
		public static void Activate() => activated = true;
	}
}
