using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
	[Fact]
	public void SplashMovesToMainAfterTwoSeconds()
	{
		Host.LoadScene(Define.SCENE_SPLASH);
		Host.Run(1.9f);
		Assert.Equal("Splash", Host.ActiveScene);
		Host.Run(0.2f);
		Assert.Equal("Main", Host.ActiveScene);
		Assert.Equal(1, PlayerPrefs.GetInt(Define.KEY_LAUNCH_COUNT));
		Assert.True(PlayerPrefs.GetInt(Define.KEY_USER_ID) > 0);
	}
}
