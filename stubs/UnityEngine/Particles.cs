// Stand-in for the Unity engine (UnityEngine): ParticleSystem with a real particle list that ages and moves (no drawing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Particles live in world space: emitted at the system's position with a random direction times
	/// startSpeed, they move by their velocity and die when their lifetime runs out. While playing with
	/// enableEmission the system emits emissionRate particles a second; a non-looping system stops
	/// emitting after duration seconds.
	/// </summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			/// <summary>Seconds left to live.</summary>
			public float lifetime;
		}

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public Color startColor = Color.white;
		public float startLifetime = 5f;
		public float startRotation;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public int maxParticles = 1000;

		[NonSerialized] List<Particle> particles = new List<Particle>();
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float playTime;
		[NonSerialized] float emitCarry;
		// awakePending: active since the last update; touched: played, paused or stopped since the last update.
		[NonSerialized] bool awakePending;
		[NonSerialized] bool touched;

		public bool isPlaying { get { return playing && !paused; } }
		public int particleCount { get { return particles.Count; } }

		public void Play() { Play(true); }
		/// <summary>Starts (or resumes) emitting; withChildren also plays the systems below it.</summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.touched = true;
				if (ps.paused) ps.paused = false;
				else if (!ps.playing)
				{
					ps.playing = true;
					ps.playTime = 0f;
					ps.emitCarry = 0f;
				}
			}
		}

		/// <summary>Stops emitting, here and in the systems below it; the living particles age out.</summary>
		public void Stop()
		{
			foreach (ParticleSystem ps in Systems(true))
			{
				ps.touched = true;
				ps.playing = false;
				ps.paused = false;
			}
		}

		public void Clear()
		{
			foreach (ParticleSystem ps in Systems(true)) ps.particles.Clear();
		}

		/// <summary>Emits count particles now, playing or not.</summary>
		public void Emit(int count)
		{
			Vector3 origin = transform.position;
			for (int i = 0; i < count && particles.Count < maxParticles; i++)
				Add(origin, Random.onUnitSphere * startSpeed, startLifetime);
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			if (particles.Count < maxParticles) Add(position, velocity, lifetime);
		}

		void Add(Vector3 position, Vector3 velocity, float lifetime)
		{
			Particle p = new Particle();
			p.position = position;
			p.velocity = velocity;
			p.lifetime = lifetime;
			particles.Add(p);
		}

		/// <summary>Copies the living particles into the array; returns how many were copied.</summary>
		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, this.particles.Count);
			for (int i = 0; i < count; i++) particles[i] = this.particles[i];
			return count;
		}

		/// <summary>Replaces the living particles with the first size entries of the array.</summary>
		public void SetParticles(Particle[] particles, int size)
		{
			this.particles.Clear();
			int count = Math.Min(Math.Min(size, particles.Length), maxParticles);
			for (int i = 0; i < count; i++) this.particles.Add(particles[i]);
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			if (withChildren && (object)gameObject != null) return GetComponentsInChildren<ParticleSystem>();
			return new ParticleSystem[] { this };
		}

		internal override void EngineEnabledChanged(bool enabled) { awakePending = enabled; }

		internal override void EngineUpdate()
		{
			if (awakePending)
			{
				awakePending = false;
				if (playOnAwake && !touched && !playing) Play(false);
			}
			touched = false;
			if (paused) return;

			float dt = Time.deltaTime;
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f)
				{
					particles.RemoveAt(i);
					continue;
				}
				p.position += p.velocity * dt;
				particles[i] = p;
			}

			if (!playing) return;
			playTime += dt;
			if (!loop && playTime >= duration)
			{
				// Emission is over; the system counts as playing until its last particle dies.
				if (particles.Count == 0) playing = false;
				return;
			}
			if (enableEmission && emissionRate > 0f)
			{
				emitCarry += emissionRate * dt;
				int count = (int)emitCarry;
				emitCarry -= count;
				Emit(count);
			}
		}
	}
}
