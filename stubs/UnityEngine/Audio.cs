// Stand-in for the Unity engine (UnityEngine): audio sources, clips, the listener and the audio filters (state only, no sound).
using System;

namespace UnityEngine
{
	/// <summary>A placeholder sound: a name and a length in samples, no sample data.</summary>
	public class AudioClip : Object
	{
		int sampleCount;
		int sampleRate = 44100;

		AudioClip() { }

		/// <summary>Length in seconds.</summary>
		public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
		public int samples { get { return sampleCount; } }
		public int frequency { get { return sampleRate; } }

		/// <summary>Makes a blank clip of lengthSamples samples at frequency Hz.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.sampleCount = Math.Max(0, lengthSamples);
			clip.sampleRate = frequency;
			return clip;
		}
	}

	/// <summary>
	/// Plays a clip in time only: isPlaying stays true until the clip's length has passed (at its pitch; a
	/// looping source plays until stopped). Like Unity's audio, playback runs on unscaled time, so
	/// Time.timeScale does not slow it; AudioListener.pause holds every source that does not ignore it.
	/// </summary>
	public class AudioSource : Behaviour
	{
		AudioClip clipValue;
		float volumeValue = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerPause;

		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float position;
		// awakePending: enabled since the last update; touched: Play/Pause/Stop called since the last update.
		[NonSerialized] bool awakePending;
		[NonSerialized] bool touched;

		/// <summary>Changing the clip stops the source and rewinds it.</summary>
		public AudioClip clip
		{
			get { return clipValue; }
			set
			{
				if ((object)clipValue == (object)value) return;
				clipValue = value;
				Halt();
			}
		}

		public float volume
		{
			get { return volumeValue; }
			set { volumeValue = Mathf.Clamp01(value); }
		}

		public bool isPlaying { get { return playing && !paused; } }

		/// <summary>Playback position in seconds.</summary>
		public float time
		{
			get { return position; }
			set { position = clipValue == null ? 0f : Mathf.Clamp(value, 0f, clipValue.length); }
		}

		/// <summary>Playback position in samples (time * clip.frequency).</summary>
		public int timeSamples
		{
			get { return clipValue == null ? 0 : (int)(position * clipValue.frequency); }
			set { time = clipValue == null || clipValue.frequency <= 0 ? 0f : (float)value / clipValue.frequency; }
		}

		/// <summary>Starts the clip; restarts it when playing, resumes it when paused. A null clip does not play.</summary>
		public void Play()
		{
			touched = true;
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (clipValue == null) return;
			if (paused)
			{
				paused = false;
				return;
			}
			if (playing) position = 0f;
			playing = true;
		}

		public void Pause()
		{
			touched = true;
			if (playing) paused = true;
		}

		public void Stop()
		{
			touched = true;
			Halt();
		}

		void Halt()
		{
			playing = false;
			paused = false;
			position = 0f;
		}

		// A source that is disabled, or whose object goes inactive, stops; enabled again, it plays on awake.
		internal override void EngineEnabledChanged(bool enabled)
		{
			awakePending = enabled;
			if (!enabled) Halt();
		}

		internal override void EngineUpdate()
		{
			if (!enabledValue)
			{
				touched = false;
				return;
			}
			if (awakePending)
			{
				awakePending = false;
				if (playOnAwake && !touched && clipValue != null) Play();
			}
			touched = false;

			if (!playing || paused || (AudioListener.pause && !ignoreListenerPause)) return;
			if (clipValue == null)
			{
				Halt();
				return;
			}
			position += Time.unscaledDeltaTime * Mathf.Abs(pitch);
			float length = clipValue.length;
			if (position >= length)
			{
				if (loop && length > 0f) position = position % length;
				else Halt();
			}
		}
	}

	public class AudioListener : Behaviour
	{
		static float volumeValue = 1f;

		/// <summary>Master volume, 0 to 1.</summary>
		public static float volume
		{
			get { return volumeValue; }
			set { volumeValue = Mathf.Clamp01(value); }
		}

		/// <summary>Holds every AudioSource that does not set ignoreListenerPause.</summary>
		public static bool pause;

		/// <summary>Restores the listener's static state (for tests).</summary>
		public static void Reset()
		{
			volumeValue = 1f;
			pause = false;
		}
	}

	public class AudioDistortionFilter : Behaviour
	{
		public float distortionLevel = 0.5f;
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	public class AudioReverbFilter : Behaviour
	{
		public float roomHF;
	}
}
