using UnityEngine;
using Xunit;

// Sounds the level audio manager plays on its pool of one-shot players, and the temple figure's legacy
// Animation: what the audio and animation stand-ins carry for the game's own scripts.
public class AudioAnimationTests
{
	public AudioAnimationTests()
	{
		Engine.Reset();
		AudioListener.Reset();
	}

	// The stats (inactive: only their volumes are read) and a level audio manager whose one-shot prefab
	// carries what its pool needs, holding these clips.
	static GameObject AudioManagerWith(params AudioClip[] clips)
	{
		GameObject stats = new GameObject("GameStats");
		stats.SetActive(false);
		GameStats.stats = stats.AddComponent<GameStats>();

		GameObject oneShot = Engine.NewPrefab("OneShot");
		oneShot.AddComponent<AudioSource>();
		oneShot.AddComponent<SphereCollider>();
		oneShot.AddComponent<AudioManager>().managedByLAM = true;
		oneShot.AddComponent<NPCTalkGenerator>().enabled = false;

		GameObject manager = null;
		Engine.Build(() =>
		{
			manager = new GameObject("LevelAudioManager");
			LevelAudioManager lam = manager.AddComponent<LevelAudioManager>();
			lam.OneShot = oneShot;
			lam.audioClips.AddRange(clips);
		});
		return manager;
	}

	static AudioSource Playing(GameObject manager)
	{
		foreach (AudioSource source in manager.GetComponentsInChildren<AudioSource>())
			if (source.isPlaying) return source;
		return null;
	}

	static Animation Temple(out CGullTemple temple)
	{
		Animation anim = null;
		CGullTemple t = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("CGull");
			anim = go.AddComponent<Animation>();
			for (int pose = 1; pose <= 2; pose++)
			{
				// 0.6 s as authored: 0.2 s at the triple speed Start gives every clip.
				anim.AddClip(new AnimationClip { name = "CGullPopIn" + pose, length = 0.6f }, "CGullPopIn" + pose);
				anim.AddClip(new AnimationClip { name = "CGullPopOut" + pose, length = 0.6f }, "CGullPopOut" + pose);
			}
			t = go.AddComponent<CGullTemple>();
		});
		Engine.Frame();
		temple = t;
		return anim;
	}

	[Fact]
	public void LevelAudioManagerPlaysANamedSoundThatStopsAfterItsLength()
	{
		GameObject manager = AudioManagerWith(AudioClip.Create("SFX_Jingle", 44100, 1, 44100, false), AudioClip.Create("SFX_DoorOpen", 22050, 1, 44100, false));
		Engine.Frame();

		Assert.True(LevelAudioManager.Play("DoorOpen"));
		AudioSource source = Playing(manager);
		Assert.NotNull(source);
		Assert.Equal("SFX_DoorOpen", source.clip.name);

		Engine.RunSeconds(0.4f);
		Assert.True(source.isPlaying);
		Engine.RunSeconds(0.2f);
		Assert.False(source.isPlaying);
		// Back in the pool: the player's manager released it and cleared the clip.
		Assert.False(source.GetComponent<AudioManager>().IsUsed);
		Assert.Null(source.clip);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void LevelAudioManagerPlaysNothingForAnUnknownName()
	{
		GameObject manager = AudioManagerWith(AudioClip.Create("SFX_Jingle", 44100, 1, 44100, false));
		Engine.Frame();

		Assert.False(LevelAudioManager.Play("Thunder"));
		Assert.Null(Playing(manager));
		Assert.Contains(Debug.lines, l => l.Contains("No clip found under name 'Thunder'"));
	}

	[Fact]
	public void ASoundOutOfRangeOfAParentThatIsThenDestroyedLeavesLaterSoundsPlaying()
	{
		new GameObject("Hero").tag = "Player";
		AudioClip jingle = AudioClip.Create("SFX_Jingle", 44100, 1, 44100, false);
		GameObject manager = AudioManagerWith(jingle, AudioClip.Create("SFX_DoorOpen", 22050, 1, 44100, false));
		Engine.Frame();

		// Too far from the hero to be heard: nothing plays, and the player taken for it stays in the pool.
		GameObject far = new GameObject("Far");
		far.transform.position = new Vector3(100f, 0f, 0f);
		Assert.False(LevelAudioManager.Play(jingle, Vector3.zero, far.transform));
		Object.Destroy(far);
		Engine.Frame();

		Assert.True(LevelAudioManager.Play("DoorOpen"));
		Assert.Equal("SFX_DoorOpen", Playing(manager).clip.name);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ASoundTakingTheOldestLoopsPlayerIsNotStoppedWhenThatLoopIsDeleted()
	{
		GameObject manager = AudioManagerWith(AudioClip.Create("SFX_Hum", 44100, 1, 44100, false), AudioClip.Create("SFX_DoorOpen", 88200, 1, 44100, false));
		Engine.Frame();

		// Every player of the pool is busy with a loop, so the door sound takes the first loop's player.
		for (int i = 0; i < 28; i++) Assert.Equal(i, LevelAudioManager.PlayLoop("Hum"));
		Assert.True(LevelAudioManager.Play("DoorOpen"));
		Engine.Frame();
		LevelAudioManager.Delete(0);
		Engine.RunSeconds(0.5f);

		Assert.Contains(manager.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == "SFX_DoorOpen");
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ChangeStatePlaysThePopOutThenTheNewPosesPopIn()
	{
		CGullTemple temple;
		Animation anim = Temple(out temple);
		Assert.True(anim.IsPlaying("CGullPopIn1"));
		Engine.RunSeconds(0.25f);
		Assert.False(anim.isPlaying);

		temple.ChangeState(2);
		Assert.True(anim.IsPlaying("CGullPopOut1"));
		Engine.RunSeconds(0.1f);
		Assert.True(anim.IsPlaying("CGullPopOut1"));
		Assert.False(anim.IsPlaying("CGullPopIn2"));

		Engine.RunSeconds(0.1f);
		Assert.Equal(2, temple.currentState);
		Assert.True(anim.IsPlaying("CGullPopIn2"));
		Assert.False(anim.IsPlaying("CGullPopOut1"));
		Engine.RunSeconds(0.25f);
		Assert.False(anim.isPlaying);
	}

	[Fact]
	public void ChangeStateToTheCurrentPoseReplaysNothing()
	{
		CGullTemple temple;
		Animation anim = Temple(out temple);
		Engine.RunSeconds(0.25f);

		temple.ChangeState(1);
		Engine.RunSeconds(0.2f);
		Assert.False(anim.isPlaying);
	}
}
