/*
 * Runs FadeboxScript and GameSplash on frames advanced by Engine.RunSeconds, with Time.timeScale
 * and Input key presses as the only outside controls, then reads Alpha, AudioListener.volume, the
 * splash's text and Application.loadedLevelName. The Fadebox helper builds a GameStats object and
 * a TestScene fadebox in one build.
 */
using UnityEngine;
using Xunit;

// Game scripts on the engine stand-in with no special handling: messages, time, coroutines, scenes.
public class EngineTests
{
	public EngineTests()
	{
		Engine.Reset();
		SteamManager.StopStandIn();
	}

	/// <summary>
	/// The state and delay are set inside the same build that creates the fadebox, before any frame
	/// runs; fadeTime is fixed at 0.5 s for every test.
	/// </summary>
	static FadeboxScript Fadebox(FadeboxScript.FadeboxState state, float initialDelay)
	{
		FadeboxScript fadebox = null;
		Engine.Build(() =>
		{
			new GameObject("GameStats").AddComponent<GameStats>();
			fadebox = TestScene.Fadebox();
			fadebox.fadeboxState = state;
			fadebox.initialDelay = initialDelay;
			fadebox.fadeTime = 0.5f;
		});
		return fadebox;
	}

	[Fact]
	public void FadeboxFadesItsAlphaOverTheFramesOfItsFadeTime()
	{
		FadeboxScript fadebox = Fadebox(FadeboxScript.FadeboxState.idle, 0f);
		Assert.Equal(1f, fadebox.Alpha);

		// After 0.5 s alpha is expected near 0.5 and by 1.05 s exactly 0 with the state back to
		// idle, so this fade runs about a second; the listener volume is expected to mirror it as
		// 1 - alpha.
		fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameIn, 1f);
		Engine.RunSeconds(0.5f);
		Assert.InRange(fadebox.Alpha, 0.45f, 0.55f);
		Assert.Equal(1f - fadebox.Alpha, AudioListener.volume, 3);
		Engine.RunSeconds(0.55f);
		Assert.Equal(0f, fadebox.Alpha);
		Assert.Equal(FadeboxScript.FadeboxState.idle, fadebox.fadeboxState);

		// The delayed form waits its delay in game time, then fades out.
		fadebox.SetFadebox(FadeboxScript.FadeboxState.fadingGameOut, 0.5f, 1f);
		// Alpha is still 0 at 0.9 s and reaches 1 by 1.6 s, so the wait and the fade together end
		// between those two times.
		Engine.RunSeconds(0.9f);
		Assert.Equal(0f, fadebox.Alpha);
		Engine.RunSeconds(0.7f);
		Assert.Equal(1f, fadebox.Alpha);
	}

	[Fact]
	public void FadeboxHoldsWhilePausedAndWaitsItsInitialDelay()
	{
		// Initial delay 1 s: at 0.9 s nothing has faded, 0.1 s of delay is left.
		FadeboxScript fadebox = Fadebox(FadeboxScript.FadeboxState.fadingGameIn, 1f);
		Engine.RunSeconds(0.9f);
		Assert.Equal(1f, fadebox.Alpha);
		Time.timeScale = 0f;
		// With timeScale 0, two seconds of frames leave alpha at 1, so the delay does not advance
		// in unscaled time; back at 1, 0.7 s covers the 0.1 s left and the 0.5 s fade.
		Engine.RunSeconds(2f);
		Assert.Equal(1f, fadebox.Alpha);
		Time.timeScale = 1f;
		Engine.RunSeconds(0.7f);
		Assert.Equal(0f, fadebox.Alpha);
	}

	[Fact]
	public void GameSplashShowsItsLinesThenLoadsTheNextScene()
	{
		bool built = false;
		// The builder registered for Next sets built, which shows that the splash's nextScene was
		// really loaded.
		Engine.RegisterScene("Next", () => built = true);
		TextMesh text = null;
		Fadebox(FadeboxScript.FadeboxState.idle, 0f);
		Engine.Build(() =>
		{
			new GameObject("Input").AddComponent<GameInputManager>();
			GameObject splash = new GameObject("Splash");
			text = new GameObject("Disclaimer Text").AddComponent<TextMesh>();
			text.transform.parent = splash.transform;
			GameSplash gameSplash = splash.AddComponent<GameSplash>();
			gameSplash.searchTalking = true;
			gameSplash.skippable = true;
			gameSplash.lines.Add("First line");
			gameSplash.lines.Add("Second line");
			gameSplash.nextScene = "Next";
			gameSplash.fadeInTime = 0.5f;
			gameSplash.onScreenTime = 30f;
			gameSplash.fadeOutTime = 0.5f;
		});
		// After 1 s the first line has faded in to full white; with onScreenTime at 30 s only the
		// Return presses move the splash on.
		Engine.RunSeconds(1f);
		Assert.Equal("First line", text.text);
		Assert.Equal(Color.white, text.color);

		Input.Press(KeyCode.Return);
		Engine.RunSeconds(1f);
		Assert.Equal("Second line", text.text);

		// The last Return starts the 0.5 s fade out: at 0.4 s no scene is loaded yet, by 0.7 s
		// Next is, and the old text has been destroyed, which Unity's bool conversion reports as
		// false.
		Input.Press(KeyCode.Return);
		Engine.RunSeconds(0.4f);
		Assert.Equal("", Application.loadedLevelName);
		Engine.RunSeconds(0.3f);
		Assert.Equal("Next", Application.loadedLevelName);
		Assert.True(built);
		Assert.False(text);
	}
}
