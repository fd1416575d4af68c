// Stand-in for UnityEngine (particles, lights, legacy animation): ParticleSystem with its main module, ParticleSystemRenderer, Light, Animation, AnimationClip. Nothing is simulated or drawn; play state and settings are kept.
using System;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
	public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

	public class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode { get; set; }
			public float constant { get { return constantMax; } set { constantMax = value; } }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float curveMultiplier { get; set; }

			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				constantMin = 0f;
				constantMax = constant;
				curveMultiplier = 0f;
			}

			public MinMaxCurve(float min, float max)
			{
				mode = ParticleSystemCurveMode.TwoConstants;
				constantMin = min;
				constantMax = max;
				curveMultiplier = 0f;
			}

			public float Evaluate(float time) { return mode == ParticleSystemCurveMode.TwoConstants ? constantMin + (constantMax - constantMin) * 0.5f : constantMax; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		[Serializable]
		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode { get; set; }
			public Color color { get { return colorMax; } set { colorMax = value; } }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }

			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				colorMin = Color.black;
				colorMax = color;
			}

			public MinMaxGradient(Color min, Color max)
			{
				mode = ParticleSystemGradientMode.TwoColors;
				colorMin = min;
				colorMax = max;
			}

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		// A view on the system's settings: setting a member writes to the system, as in the engine.
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration { get { return system.m_Duration; } set { system.m_Duration = value; } }
			public bool loop { get { return system.m_Loop; } set { system.m_Loop = value; } }
			public bool playOnAwake { get { return system.m_PlayOnAwake; } set { system.m_PlayOnAwake = value; } }
			public float simulationSpeed { get { return system.m_SimulationSpeed; } set { system.SetSimulationSpeed(value); } }
			public MinMaxCurve startDelay { get { return system.m_StartDelay; } set { system.m_StartDelay = value; } }
			public MinMaxCurve startLifetime { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return system.m_StartSpeed; } set { system.m_StartSpeed = value; } }
			public MinMaxCurve startSize { get { return system.m_StartSize; } set { system.m_StartSize = value; } }
			public MinMaxCurve startRotation { get { return system.m_StartRotation; } set { system.m_StartRotation = value; } }
			public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
			public MinMaxCurve gravityModifier { get { return system.m_GravityModifier; } set { system.m_GravityModifier = value; } }
			public int maxParticles { get { return system.m_MaxParticles; } set { system.m_MaxParticles = value; } }
		}

		float m_Duration = 5f;
		bool m_Loop = true;
		bool m_PlayOnAwake = true;
		float m_SimulationSpeed = 1f;
		MinMaxCurve m_StartDelay = 0f;
		MinMaxCurve m_StartLifetime = 5f;
		MinMaxCurve m_StartSpeed = 5f;
		MinMaxCurve m_StartSize = 1f;
		MinMaxCurve m_StartRotation = 0f;
		MinMaxGradient m_StartColor = Color.white;
		MinMaxCurve m_GravityModifier = 0f;
		int m_MaxParticles = 1000;

		bool playing;
		bool paused;
		float elapsed;
		double lastTime;

		public MainModule main { get { return new MainModule(this); } }

		public int particleCount { get { return 0; } }

		void SetSimulationSpeed(float value)
		{
			Advance();
			m_SimulationSpeed = value;
		}

		// Play time follows scaled time; a non-looping system ends once its duration and particle lifetime have passed.
		void Advance()
		{
			double now = Time.timeAsDouble;
			if (playing && !paused)
			{
				elapsed += (float)Math.Max(0.0, now - lastTime) * m_SimulationSpeed;
				if (!m_Loop && elapsed > m_Duration + m_StartLifetime.constantMax)
				{
					playing = false;
					elapsed = 0f;
				}
			}
			lastTime = now;
		}

		public bool isPlaying { get { Advance(); return playing && !paused; } }
		public bool isPaused { get { Advance(); return playing && paused; } }
		public bool isStopped { get { Advance(); return !playing; } }
		public bool isEmitting { get { Advance(); return playing && !paused && (m_Loop || elapsed <= m_Duration); } }

		public float time
		{
			get
			{
				Advance();
				if (!playing) return 0f;
				return m_Loop && m_Duration > 0f ? elapsed % m_Duration : Math.Min(elapsed, m_Duration);
			}
			set
			{
				Advance();
				elapsed = value;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.PlaySelf();
		}

		void PlaySelf()
		{
			Advance();
			if (playing && !paused) return;
			if (!playing) elapsed = 0f;
			playing = true;
			paused = false;
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				ps.playing = false;
				ps.paused = false;
				ps.elapsed = 0f;
			}
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				if (ps.playing) ps.paused = true;
			}
		}

		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
	}

	public class AnimationClip : Object
	{
		internal AnimationClip() { }

		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	// Plays nothing; isPlaying stays true for the clip's length (or until Stop) unless the clip loops.
	public class Animation : Behaviour
	{
		bool playing;
		double startTime;
		AnimationClip playingClip;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!playing) return false;
				if (playingClip == null) return false;
				WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : playingClip.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
				if (Time.timeAsDouble - startTime > playingClip.length) playing = false;
				return playing;
			}
		}

		public bool Play()
		{
			if (clip == null) return false;
			playingClip = clip;
			playing = true;
			startTime = Time.timeAsDouble;
			return true;
		}

		public bool Play(string animation)
		{
			if (clip == null || clip.name != animation) return false;
			return Play();
		}

		public void Stop() { playing = false; }
		public void Stop(string name) { playing = false; }
		public bool IsPlaying(string name) { return isPlaying && playingClip != null && playingClip.name == name; }
	}
}
