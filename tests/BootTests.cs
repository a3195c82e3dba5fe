using UnityEngine.SceneManagement;
using Xunit;

[Collection("Game")]
public class StartBootTests
{
	public StartBootTests(GameFixture inFixture) { }

	// the boot scene's ScreenLoadingClass starts the chain; the pond starts with the new player's koi and the loading scene is cleared.
	[Fact]
	public void BootReachesThePondWithTheNewPlayersKoi()
	{
		Assert.False(SceneManager.GetSceneByName("loadingScreen").isLoaded);
		Assert.Equal(1, GameFixture.StartFid);
		Assert.NotNull(GameFixture.Server.GetPlayer(GameFixture.DeviceId));
		Assert.True(GameFixture.StartScreen is ScreenPondClass);
	}
}
