using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void M1_SplashWaitsItsMinimumThenLoadsTheMainMenu()
	{
		TestGame.Start();
		Host.RunSeconds(0.9f);
		Assert.Equal(0, Application.loadedLevel);
		Host.RunSeconds(0.3f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Empty(Host.Exceptions);
	}
}
