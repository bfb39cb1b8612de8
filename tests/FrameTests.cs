using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FrameTests
{
	[Fact]
	public void StartBuildsTheSplashSceneFromWhatIsInTheBuild()
	{
		var host = new GameHost();
		Assert.StartsWith("[Splash]", host.Screen());
		Assert.NotNull(SoundController.Instance);
		Assert.False(host.Quit);
	}
}
