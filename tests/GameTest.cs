using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a new world: the player's scene builders, a server stand-in on 127.0.0.1, no prefs.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly AnalyticsServer server = new AnalyticsServer();

	protected GameTest()
	{
		Host.Reset();
		Define.ServerUrl = server.Start();
		Scenes.Register();
		UnityEngine.Random.InitState(1);
	}

	/// <summary>Loads Splash as the player does and runs the frames up to the main menu.</summary>
	protected void Boot(float seconds = 3)
	{
		Host.LoadScene(Define.SCENE_SPLASH);
		Host.Run(seconds);
	}

	public void Dispose()
	{
		Assert.Empty(Host.Exceptions);
		Host.Reset();
		server.Dispose();
	}
}
