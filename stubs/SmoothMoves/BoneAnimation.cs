// Stand-in for SmoothMoves (bone animation): BoneAnimation with named clip states, user triggers, bones as child transforms.
// Clips carry no poses here: a state is its clock (time, speed, weight, wrap mode) and its user triggers.
// The host or a test gives a BoneAnimation its clips with AddClip and its triggers with AddUserTrigger.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public delegate void UserTriggerDelegate(UserTriggerEvent userTriggerEvent);

	/// <summary>A user trigger set on a clip's frame; passed to the registered delegates when the clip reaches it.</summary>
	[System.Serializable]
	public class UserTriggerEvent
	{
		public int frame;
		public string tag = "";
	}

	/// <summary>The playing state of one clip of a BoneAnimation.</summary>
	[System.Serializable]
	public class AnimationStateSM
	{
		public string name = "";
		public float length;
		public float fps = 30f;
		public int totalFrames;
		public WrapMode wrapMode = WrapMode.Loop;

		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;

		[SerializeField] internal List<UserTriggerEvent> triggers = new List<UserTriggerEvent>();

		// Cross-fade in progress: weight moves to fadeTarget at fadeRate per second (runtime only).
		[System.NonSerialized] internal bool fading;
		[System.NonSerialized] internal float fadeTarget;
		[System.NonSerialized] internal float fadeRate;

		/// <summary>The frame the clock is on (time * fps), within the clip.</summary>
		public int frameInt
		{
			get
			{
				int frame = Mathf.FloorToInt(time * fps + 0.0001f);
				return Mathf.Clamp(frame, 0, Mathf.Max(0, totalFrames - 1));
			}
			set { time = fps > 0f ? value / fps : 0f; }
		}

		/// <summary>Speed in clip lengths per second.</summary>
		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}

		internal void Rewind()
		{
			enabled = false;
			time = 0f;
			fading = false;
		}
	}

	/// <summary>The SmoothMoves animation component: a set of named clip states played by name.</summary>
	public class BoneAnimation : MonoBehaviour, IEnumerable
	{
		[SerializeField] List<AnimationStateSM> states = new List<AnimationStateSM>();
		// Name of the clip last started with Play or CrossFade (cleared by Stop).
		[SerializeField] string currentName;

		/// <summary>When true the mesh colour is pushed to the mesh every frame.</summary>
		public bool updateColors;

		Color meshColorValue = Color.white;
		readonly HashSet<string> hiddenBones = new HashSet<string>();
		[System.NonSerialized] UserTriggerDelegate userTriggers;

		// ---- host / test set-up ----

		/// <summary>Adds a blank clip of totalFrames frames at fps (length = totalFrames / fps).</summary>
		public AnimationStateSM AddClip(string name, int totalFrames, float fps, WrapMode wrapMode)
		{
			AnimationStateSM state = new AnimationStateSM();
			state.name = name;
			state.totalFrames = totalFrames;
			state.fps = fps;
			state.length = fps > 0f ? totalFrames / fps : 0f;
			state.wrapMode = wrapMode;
			states.Add(state);
			return state;
		}

		/// <summary>Sets a user trigger with the given tag on a frame of a clip.</summary>
		public void AddUserTrigger(string clipName, int frame, string tag)
		{
			UserTriggerEvent trigger = new UserTriggerEvent();
			trigger.frame = frame;
			trigger.tag = tag;
			this[clipName].triggers.Add(trigger);
		}

		// ---- the library's API ----

		public AnimationStateSM this[string name]
		{
			get
			{
				for (int i = 0; i < states.Count; i++)
					if (states[i].name == name) return states[i];
				return null;
			}
		}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public int GetAnimationClipIndex(string name)
		{
			for (int i = 0; i < states.Count; i++)
				if (states[i].name == name) return i;
			return -1;
		}

		/// <summary>Plays the first clip.</summary>
		public bool Play()
		{
			return states.Count > 0 && Play(states[0].name, PlayMode.StopSameLayer);
		}

		public bool Play(int clipIndex)
		{
			return clipIndex >= 0 && clipIndex < states.Count && Play(states[clipIndex].name, PlayMode.StopSameLayer);
		}

		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		/// <summary>Plays a clip from its current time, stopping the others (all clips share one layer here).</summary>
		public bool Play(string name, PlayMode mode)
		{
			AnimationStateSM target = this[name];
			if (target == null) return false;
			for (int i = 0; i < states.Count; i++)
				if (states[i] != target) states[i].Rewind();
			target.enabled = true;
			target.weight = 1f;
			target.fading = false;
			currentName = name;
			return true;
		}

		/// <summary>Fades the clip in over fadeLength seconds while the others fade out and stop.</summary>
		public void CrossFade(string name, float fadeLength, PlayMode mode)
		{
			AnimationStateSM target = this[name];
			if (target == null) return;
			if (fadeLength <= 0f)
			{
				Play(name, mode);
				return;
			}
			for (int i = 0; i < states.Count; i++)
			{
				AnimationStateSM s = states[i];
				if (s == target || !s.enabled) continue;
				s.fading = true;
				s.fadeTarget = 0f;
				s.fadeRate = Mathf.Max(s.weight, 0.0001f) / fadeLength;
			}
			if (!target.enabled)
			{
				target.enabled = true;
				target.weight = 0f;
			}
			target.fading = true;
			target.fadeTarget = 1f;
			target.fadeRate = 1f / fadeLength;
			currentName = name;
		}

		public void Stop()
		{
			for (int i = 0; i < states.Count; i++) states[i].Rewind();
			currentName = null;
		}

		public void Stop(string name)
		{
			AnimationStateSM state = this[name];
			if (state == null) return;
			state.Rewind();
			if (currentName == name) currentName = null;
		}

		/// <summary>Applies the enabled states' pose now (there are no poses in the stand-in).</summary>
		public void Sample()
		{
		}

		/// <summary>The clip last started with Play or CrossFade (also once a one-shot clip has ended), or null.</summary>
		public AnimationStateSM CurrentClip()
		{
			return currentName == null ? null : this[currentName];
		}

		public AnimationStateSM CurrentClip(out float time)
		{
			AnimationStateSM state = CurrentClip();
			time = state != null ? state.time : 0f;
			return state;
		}

		/// <summary>The bone's transform: the child with that name anywhere under this object.</summary>
		public Transform GetBoneTransform(string boneName)
		{
			return FindBone(transform, boneName);
		}

		static Transform FindBone(Transform parent, string boneName)
		{
			foreach (Transform child in parent)
			{
				if (child.name == boneName) return child;
				Transform found = FindBone(child, boneName);
				if ((object)found != null) return found;
			}
			return null;
		}

		public void HideBone(string boneName, bool hide)
		{
			if (hide) hiddenBones.Add(boneName);
			else hiddenBones.Remove(boneName);
		}

		public void SetMeshColor(Color color)
		{
			meshColorValue = color;
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate userTriggerDelegate)
		{
			userTriggers += userTriggerDelegate;
		}

		public void UnregisterUserTriggerDelegate(UserTriggerDelegate userTriggerDelegate)
		{
			userTriggers -= userTriggerDelegate;
		}

		// ---- the clock ----

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			float dt = Time.deltaTime;
			List<UserTriggerEvent> reached = new List<UserTriggerEvent>();
			AnimationStateSM[] snapshot = states.ToArray();
			for (int i = 0; i < snapshot.Length; i++)
			{
				AnimationStateSM s = snapshot[i];
				if (!s.enabled) continue;
				bool fadingOut = s.fading && s.fadeTarget <= 0f;
				Advance(s, dt, fadingOut ? null : reached);
				if (s.fading && s.enabled)
				{
					s.weight = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeRate * dt);
					if (s.weight == s.fadeTarget)
					{
						s.fading = false;
						if (s.fadeTarget <= 0f) s.Rewind();
					}
				}
			}
			// Delegates run after the clocks moved, so a trigger that plays another clip is not undone.
			for (int i = 0; i < reached.Count; i++)
			{
				if (userTriggers == null) break;
				try { userTriggers(reached[i]); }
				catch (System.Exception e) { Engine.Report(e); }
			}
		}

		static void Advance(AnimationStateSM s, float dt, List<UserTriggerEvent> reached)
		{
			float len = s.length;
			float prev = s.time;
			float next = prev + dt * s.speed;
			if (len <= 0f)
			{
				s.time = 0f;
				if (s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.ClampForever) s.enabled = false;
				return;
			}
			if (next >= prev)
			{
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong)
				{
					while (next >= len)
					{
						Collect(s, prev, len, false, reached);
						prev = 0f;
						next -= len;
					}
					Collect(s, prev, next, false, reached);
					s.time = next;
				}
				else if (next >= len)
				{
					Collect(s, prev, len, true, reached);
					if (s.wrapMode == WrapMode.ClampForever) s.time = len;
					else s.Rewind();
				}
				else
				{
					Collect(s, prev, next, false, reached);
					s.time = next;
				}
			}
			else
			{
				// Playing backwards (negative speed): triggers in (next, prev].
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong)
				{
					while (next < 0f)
					{
						CollectBack(s, 0f, prev, true, reached);
						prev = len;
						next += len;
					}
					CollectBack(s, next, prev, false, reached);
					s.time = next;
				}
				else if (next <= 0f)
				{
					CollectBack(s, 0f, prev, true, reached);
					if (s.wrapMode == WrapMode.ClampForever) s.time = 0f;
					else s.Rewind();
				}
				else
				{
					CollectBack(s, next, prev, false, reached);
					s.time = next;
				}
			}
		}

		// Triggers whose time is in [from, to), or [from, to] when the clip ends there.
		static void Collect(AnimationStateSM s, float from, float to, bool includeEnd, List<UserTriggerEvent> reached)
		{
			if (reached == null) return;
			for (int i = 0; i < s.triggers.Count; i++)
			{
				float t = TriggerTime(s, s.triggers[i]);
				if (t >= from && (t < to || (includeEnd && t <= to))) reached.Add(s.triggers[i]);
			}
		}

		// Triggers whose time is in (from, to], or [from, to] when the clip ends at from.
		static void CollectBack(AnimationStateSM s, float from, float to, bool includeStart, List<UserTriggerEvent> reached)
		{
			if (reached == null) return;
			for (int i = 0; i < s.triggers.Count; i++)
			{
				float t = TriggerTime(s, s.triggers[i]);
				if (t <= to && (t > from || (includeStart && t >= from))) reached.Add(s.triggers[i]);
			}
		}

		static float TriggerTime(AnimationStateSM s, UserTriggerEvent trigger)
		{
			return s.fps > 0f ? trigger.frame / s.fps : 0f;
		}
	}
}
