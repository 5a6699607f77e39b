using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The menus, as a player goes through them from the first scene.
/// </summary>
[Collection("Engine")]
public class MenuTests
{
	public MenuTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void AKeySkipsTheSplashAndTheMainButtonsShow()
	{
		Play.Start(Scenes.FirstScene);
		string screen = Play.Do("wait 5", "key down Escape", "wait 2", "key up Escape", "wait 30", "look");
		Assert.Contains("[scene] MainMenu", screen);
		Assert.Contains("[look] buttonSinglePlayer: Single Player", screen);
		Assert.Contains("[look] buttonOptions: Options", screen);
	}
}
