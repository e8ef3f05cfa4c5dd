using UnityEngine;
using Xunit;
using static TestScene;

// The title scene the start builds, driven through the game's own MainMenu as the start drives it.
public class StartTests
{
	public StartTests()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
		DeleteSave();
		TitleScene.Register();
		Engine.LoadScene(TitleScene.Name);
		Engine.RunSeconds(0.5f);
	}

	static TextMesh Entry(string name)
	{
		return GameObject.Find("MainMenu/tk2dCamera/Anchor (MiddleCenter)/" + name).GetComponent<TextMesh>();
	}

	[Fact]
	public void ExitGameThenYesQuits()
	{
		TextMesh newGame = Entry("New Game"), exit = Entry("Exit Game");
		Color red = GameStats.stats.APixelStoryRed;
		Assert.Equal(red, newGame.color);

		// Up from New Game skips the greyed Continue and wraps to Exit Game.
		Press(KeyCode.UpArrow);
		Assert.Equal(Color.white, newGame.color);
		Assert.Equal(red, exit.color);

		Press(KeyCode.Return);
		Assert.False(exit.gameObject.activeInHierarchy);
		Assert.Equal(red, Entry("No").color);
		Press(KeyCode.LeftArrow);
		Assert.Equal(red, Entry("Yes").color);
		Assert.False(Engine.quitRequested);
		Press(KeyCode.Return);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void NewGameFadesOutAndLoadsTheIntroThroughTheLoadScene()
	{
		Press(KeyCode.Return);
		Assert.Equal("IntroCinematic", GameStats.stats.nextScene);
		Assert.Equal(TitleScene.Name, Application.loadedLevelName);
		Engine.RunSeconds(2.2f);
		Assert.Equal(1f, FadeboxScript.fadebox.Alpha);
		Assert.Equal(TitleScene.Name, Application.loadedLevelName);
		Engine.RunSeconds(0.5f);
		Assert.Equal("LoadScene", Application.loadedLevelName);
		Assert.True(GameStats.stats);
	}
}
