// Stand-in for the Unity engine (UnityEngine): legacy Animation, its states and clips, Animator (state only).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>A placeholder clip: a name, a length and a wrap mode, no curves.</summary>
	public class AnimationClip : Object
	{
		float lengthValue;
		public WrapMode wrapMode;

		/// <summary>Length in seconds (settable, for placeholders).</summary>
		public float length
		{
			get { return lengthValue; }
			set { lengthValue = value; }
		}
	}

	/// <summary>The playback state of one clip on a legacy Animation.</summary>
	public class AnimationState
	{
		AnimationClip clipValue;
		public string name;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;
		internal float fadeTarget;
		internal float fadeRate;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
		{
			clipValue = clip;
			this.name = name;
			this.wrapMode = wrapMode;
		}

		public float length { get { return clipValue == null ? 0f : clipValue.length; } }

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { float l = length; return l > 0f ? speed / l : 0f; }
			set { speed = value * length; }
		}

		internal void Start()
		{
			enabled = true;
			weight = 1f;
			fadeRate = 0f;
		}

		/// <summary>Stopping disables the state and rewinds it.</summary>
		internal void Halt()
		{
			enabled = false;
			time = 0f;
			weight = 0f;
			fadeRate = 0f;
		}
	}

	/// <summary>
	/// Legacy animation: named clips whose states advance with game time. A Once/Clamp/Default state
	/// stops (and rewinds) at its end, ClampForever holds at its end still playing; Loop and PingPong
	/// play until stopped (their time keeps counting up, as Unity's does: the pose wraps or bounces).
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		// The serialized part (copied by Instantiate); the states are built from it per instance.
		List<AnimationClip> clips = new List<AnimationClip>();
		List<string> clipNames = new List<string>();
		AnimationClip defaultClip;
		WrapMode wrapModeValue;
		public bool playAutomatically = true;

		[NonSerialized] List<AnimationState> stateList;
		[NonSerialized] List<AnimationState> queue = new List<AnimationState>();
		// awakePending: enabled since the last update; touched: played or stopped since the last update.
		[NonSerialized] bool awakePending;
		[NonSerialized] bool touched;

		List<AnimationState> States
		{
			get
			{
				if (stateList == null)
				{
					stateList = new List<AnimationState>();
					for (int i = 0; i < clips.Count; i++) stateList.Add(NewState(clips[i], clipNames[i]));
				}
				return stateList;
			}
		}

		AnimationState NewState(AnimationClip clip, string name)
		{
			WrapMode mode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapModeValue;
			return new AnimationState(clip, name, mode);
		}

		/// <summary>The state of the clip with this name, or null.</summary>
		public AnimationState this[string name]
		{
			get
			{
				List<AnimationState> states = States;
				for (int i = 0; i < states.Count; i++) if (states[i].name == name) return states[i];
				return null;
			}
		}

		/// <summary>The default clip (played by Play() and playAutomatically); setting it adds it as a state.</summary>
		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		/// <summary>Setting it sets the wrap mode of every state.</summary>
		public WrapMode wrapMode
		{
			get { return wrapModeValue; }
			set
			{
				wrapModeValue = value;
				List<AnimationState> states = States;
				for (int i = 0; i < states.Count; i++) states[i].wrapMode = value;
			}
		}

		public bool isPlaying
		{
			get
			{
				List<AnimationState> states = States;
				for (int i = 0; i < states.Count; i++) if (states[i].enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		/// <summary>Adds (or replaces) the clip under this name.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			int index = clipNames.IndexOf(newName);
			if (index >= 0)
			{
				clips[index] = clip;
				if (stateList != null) stateList[index] = NewState(clip, newName);
				return;
			}
			clips.Add(clip);
			clipNames.Add(newName);
			if (stateList != null) stateList.Add(NewState(clip, newName));
		}

		public bool Play()
		{
			if (defaultClip == null) return false;
			return Play(defaultClip.name);
		}

		/// <summary>Plays the state and stops the others (all states share one layer). A playing state is not rewound.</summary>
		public bool Play(string animation)
		{
			AnimationState state = Find(animation);
			if (state == null) return false;
			touched = true;
			queue.Clear();
			StopOthers(state);
			state.Start();
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

		/// <summary>Fades the state in and the others out over fadeLength seconds; the others stop when faded out.</summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null) return;
			touched = true;
			queue.Clear();
			if (fadeLength <= 0f)
			{
				StopOthers(state);
				state.Start();
				return;
			}
			List<AnimationState> states = States;
			for (int i = 0; i < states.Count; i++)
			{
				AnimationState other = states[i];
				if (other == state || !other.enabled) continue;
				other.fadeTarget = 0f;
				other.fadeRate = 1f / fadeLength;
			}
			if (!state.enabled) state.weight = 0f;
			state.enabled = true;
			state.fadeTarget = 1f;
			state.fadeRate = 1f / fadeLength;
		}

		/// <summary>Plays from the start once nothing else plays.</summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = Find(animation);
			if (state == null) return null;
			touched = true;
			if (!isPlaying)
			{
				state.time = 0f;
				state.Start();
			}
			else queue.Add(state);
			return state;
		}

		public void Stop()
		{
			touched = true;
			queue.Clear();
			List<AnimationState> states = States;
			for (int i = 0; i < states.Count; i++) states[i].Halt();
		}

		/// <summary>Applies the current states to the object; there is no pose to apply here.</summary>
		public void Sample() { }

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}

		AnimationState Find(string name)
		{
			AnimationState state = this[name];
			if (state == null)
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + name + "' or call this function only for existing animations.");
			return state;
		}

		void StopOthers(AnimationState keep)
		{
			List<AnimationState> states = States;
			for (int i = 0; i < states.Count; i++) if (states[i] != keep && states[i].enabled) states[i].Halt();
		}

		internal override void EngineEnabledChanged(bool enabled) { awakePending = enabled; }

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
				if (playAutomatically && !touched && defaultClip != null) Play();
			}
			touched = false;

			float dt = Time.deltaTime;
			AnimationState[] states = States.ToArray();
			for (int i = 0; i < states.Length; i++)
			{
				AnimationState s = states[i];
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.fadeRate > 0f)
				{
					s.weight = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeRate * dt);
					if (s.weight == s.fadeTarget)
					{
						s.fadeRate = 0f;
						if (s.fadeTarget <= 0f)
						{
							s.Halt();
							continue;
						}
					}
				}
				WrapMode mode = s.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong) continue;
				float length = s.length;
				if (mode == WrapMode.ClampForever)
				{
					s.time = Mathf.Clamp(s.time, 0f, length);
					continue;
				}
				if ((s.speed >= 0f && s.time >= length) || (s.speed < 0f && s.time <= 0f)) s.Halt();
			}
			if (queue.Count > 0 && !isPlaying)
			{
				AnimationState next = queue[0];
				queue.RemoveAt(0);
				next.time = 0f;
				next.Start();
			}
		}
	}

	/// <summary>Mecanim animator: a store of the parameters the scripts set.</summary>
	public class Animator : Behaviour
	{
		[NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetFloat(string name, float value) { floats[name] = value; }
	}
}
