using System;
using System.Reflection;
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

	/// <summary>Boots, then clicks the mode's play button on the main menu and waits for the board.</summary>
	protected void Play(GameMode mode)
	{
		Boot();
		Assert.True(Commands.Click("OnClickPlay" + mode));
		Host.Run(3);
	}

	/// <summary>Recolours the full board (rows from 9 down to 0, a colour 1-5 a cell) and regroups it as a new board is grouped.</summary>
	protected void Arrange(params string[] rows)
	{
		for (int row = 0; row < 10; row++)
			for (int col = 0; col < 10; col++)
				Commands.BlockAt(col, row).Build(rows[9 - row][col] - '1');
		typeof(GameManager).GetMethod("SortBlocksAsColorGroup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GameManager.Instance, null);
	}

	public void Dispose()
	{
		Assert.Empty(Host.Exceptions);
		Host.Reset();
		server.Dispose();
	}
}
