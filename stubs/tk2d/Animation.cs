// Stand-in for 2D Toolkit (tk2d): sprite animation libraries, clips, frames and the sprite animator.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
	/// <summary>
	/// The event payload here is only this string, while tk2d frames also carry eventInt and
	/// eventFloat values.
	/// </summary>
	public string eventInfo = "";
}

[System.Serializable]
public class tk2dSpriteAnimationClip
{
	/// <summary>
	/// Only three wrap modes exist here, while tk2d's enum also has LoopSection, PingPong,
	/// RandomFrame and RandomLoop.
	/// </summary>
	public enum WrapMode
	{
		Loop,
		Once,
		Single
	}

	public string name = "Default";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;

	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }

	public bool Empty { get { return name.Length == 0 || frames == null || frames.Length == 0; } }

	/// <summary>Host/test helper: a clip of blank frames (frame i shows sprite id i of whatever collection the
	/// sprite has). Set triggerEvent/eventInfo on frames to give it events.</summary>
	public static tk2dSpriteAnimationClip Blank(string name, int frameCount, float fps, WrapMode wrapMode)
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
		clip.name = name;
		clip.fps = fps;
		clip.wrapMode = wrapMode;
		clip.frames = new tk2dSpriteAnimationFrame[frameCount];
		for (int i = 0; i < frameCount; i++)
		{
			clip.frames[i] = new tk2dSpriteAnimationFrame();
			clip.frames[i].spriteId = i;
		}
		return clip;
	}
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		for (int i = 0; i < clips.Length; i++)
			if (clips[i] != null && clips[i].name == name) return clips[i];
		return null;
	}

	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; i++)
			if (clips[i] != null && clips[i].name == name) return i;
		return -1;
	}

	/// <summary>Host/test helper: adds a library holding these clips to an object.</summary>
	public static tk2dSpriteAnimation CreateBlank(GameObject host, params tk2dSpriteAnimationClip[] clips)
	{
		tk2dSpriteAnimation library = host.AddComponent<tk2dSpriteAnimation>();
		library.clips = clips;
		return library;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[System.Flags]
	enum State
	{
		Init = 0,
		Playing = 1,
		Paused = 2
	}

	[SerializeField] tk2dSpriteAnimation library;
	[SerializeField] int defaultClipId;
	public bool playAutomatically;

	// Runtime state: not copied by Instantiate, as Unity does not serialize it.
	[System.NonSerialized] public System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	[System.NonSerialized] public System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
	[System.NonSerialized] tk2dSpriteAnimationClip currentClip;
	[System.NonSerialized] State state = State.Init;
	[System.NonSerialized] float clipTime;   // in frames
	[System.NonSerialized] float clipFps = -1f;
	[System.NonSerialized] int previousFrame = -1;
	[System.NonSerialized] tk2dBaseSprite sprite;

	void Start()
	{
		if (playAutomatically) Play(DefaultClip);
	}

	void LateUpdate()
	{
		UpdateAnimation(Time.deltaTime);
	}

	public tk2dSpriteAnimation Library { get { return library; } set { library = value; } }
	public int DefaultClipId { get { return defaultClipId; } set { defaultClipId = value; } }
	public tk2dSpriteAnimationClip DefaultClip
	{
		get { return (library != null && defaultClipId >= 0 && defaultClipId < library.clips.Length) ? library.clips[defaultClipId] : null; }
	}

	public tk2dBaseSprite Sprite
	{
		get
		{
			if (sprite == null) sprite = GetComponent<tk2dBaseSprite>();
			return sprite;
		}
	}

	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
	public bool Playing { get { return (state & State.Playing) != 0; } }

	public float ClipFps
	{
		get { return clipFps; }
		set { if (currentClip != null) clipFps = value > 0f ? value : currentClip.fps; }
	}

	public float ClipTimeSeconds
	{
		get
		{
			if (clipFps > 0f) return clipTime / clipFps;
			return currentClip != null && currentClip.fps > 0f ? clipTime / currentClip.fps : 0f;
		}
	}

	public int CurrentFrame
	{
		get
		{
			if (currentClip == null || currentClip.frames.Length == 0) return 0;
			int n = currentClip.frames.Length;
			int t = (int)clipTime;
			switch (currentClip.wrapMode)
			{
				case tk2dSpriteAnimationClip.WrapMode.Once:
					return Mathf.Min(t, n - 1);
				case tk2dSpriteAnimationClip.WrapMode.Single:
					return previousFrame < 0 ? 0 : previousFrame;
				default:
					return t % n;
			}
		}
	}

	public tk2dSpriteAnimationClip GetClipByName(string name) { return library == null ? null : library.GetClipByName(name); }

	public bool IsPlaying(string name) { return Playing && currentClip != null && currentClip.name == name; }

	/// <summary>Plays the current clip (not restarting it if it plays), or the default one.</summary>
	public void Play()
	{
		if (currentClip == null) Play(DefaultClip);
		else Play(currentClip);
	}

	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null)
		{
			Debug.LogError("Unable to find clip named '" + name + "' in library");
			state = State.Init;
			return;
		}
		Play(clip);
	}

	public void Play(tk2dSpriteAnimationClip clip) { Play(clip, 0f, 0f); }

	/// <summary>Plays a clip from a time in seconds; overrideFps &gt; 0 replaces the clip's fps. Playing the
	/// clip that is already playing from time 0 does not restart it.</summary>
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if (clip == null || clip.Empty)
		{
			// Nothing to show: the animator stops.
			Debug.LogError(clip == null ? "Calling clip.Play() with a null clip" : "Clip '" + clip.name + "' has no frames");
			state = State.Init;
			return;
		}
		float fps = overrideFps > 0f ? overrideFps : clip.fps;
		if (clipStartTime == 0f && Playing && currentClip != null && currentClip == clip)
		{
			clipFps = fps;
			return;
		}
		state = State.Playing;
		currentClip = clip;
		clipFps = fps;
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single)
		{
			WarpClipToLocalTime(clip, 0f);
			state = State.Init;
			return;
		}
		float time = clipStartTime * clipFps;
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && time >= clip.frames.Length)
		{
			WarpClipToLocalTime(clip, clip.frames.Length - 1);
			state = State.Init;
			return;
		}
		WarpClipToLocalTime(clip, time);
	}

	public void PlayFromFrame(string name, int frame)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null)
		{
			Debug.LogError("Unable to find clip named '" + name + "' in library");
			state = State.Init;
			return;
		}
		if (clip.fps <= 0f) return;
		Play(clip, (frame + 0.001f) / clip.fps, 0f);
	}

	public void Stop() { state = State.Init; }
	public void Pause() { state |= State.Paused; }

	/// <summary>Shows a frame of the current (or default) clip and fires its event.</summary>
	public void SetFrame(int currFrame)
	{
		if (currentClip == null) currentClip = DefaultClip;
		if (currentClip == null || currentClip.frames.Length == 0) return;
		int frame = currFrame % currentClip.frames.Length;
		clipTime = frame;
		SetFrameInternal(frame);
		if (currFrame >= 0) ProcessEvents(frame - 1, frame, 1);
	}

	/// <summary>Advances the playing clip by deltaTime seconds at ClipFps (called every LateUpdate).</summary>
	public void UpdateAnimation(float deltaTime)
	{
		if (state != State.Playing || currentClip == null || currentClip.Empty) return;
		tk2dSpriteAnimationClip clip = currentClip;
		int n = clip.frames.Length;
		clipTime += deltaTime * clipFps;
		int last = previousFrame;
		int frame = (int)clipTime;
		// Only Loop and Once move the frame here, while tk2d also steps its ping-pong,
		// section-loop and random modes in this update.
		switch (clip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Loop:
				frame %= n;
				SetFrameInternal(frame);
				if (frame < last)
				{
					ProcessEvents(last, n - 1, 1);
					ProcessEvents(-1, frame, 1);
				}
				else ProcessEvents(last, frame, 1);
				break;

			case tk2dSpriteAnimationClip.WrapMode.Once:
				if (frame >= n)
				{
					SetFrameInternal(n - 1);
					// Stopped before the handlers run: they may start another clip.
					state &= ~State.Playing;
					ProcessEvents(last, n - 1, 1);
					previousFrame = -1;
					if (AnimationCompleted != null) AnimationCompleted(this, clip);
				}
				else
				{
					SetFrameInternal(frame);
					ProcessEvents(last, frame, 1);
				}
				break;
		}
	}

	void WarpClipToLocalTime(tk2dSpriteAnimationClip clip, float time)
	{
		clipTime = time;
		int frame = (int)clipTime % clip.frames.Length;
		ShowFrame(clip.frames[frame]);
		previousFrame = frame;
		if (clip.frames[frame].triggerEvent && AnimationEventTriggered != null) AnimationEventTriggered(this, clip, frame);
	}

	void SetFrameInternal(int frame)
	{
		if (previousFrame == frame) return;
		ShowFrame(currentClip.frames[frame]);
		previousFrame = frame;
	}

	void ShowFrame(tk2dSpriteAnimationFrame frame)
	{
		if (Sprite != null && frame != null) Sprite.SetSprite(frame.spriteCollection, frame.spriteId);
	}

	// Fires the events of the frames after start up to and including last.
	void ProcessEvents(int start, int last, int direction)
	{
		if (AnimationEventTriggered == null || start == last || System.Math.Sign(last - start) != direction) return;
		tk2dSpriteAnimationClip clip = currentClip;
		for (int frame = start + direction; frame != last + direction; frame += direction)
		{
			if (frame < 0 || frame >= clip.frames.Length) continue;
			if (clip.frames[frame].triggerEvent && AnimationEventTriggered != null) AnimationEventTriggered(this, clip, frame);
		}
	}
}
