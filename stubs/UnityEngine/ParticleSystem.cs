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

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		[Serializable]
		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode { get; set; }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }

			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				colorMin = Color.black;
				colorMax = color;
			}

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		// A view on the system's settings: setting a member writes to the system, as in the engine.
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public float simulationSpeed { get { return system.m_SimulationSpeed; } set { system.SetSimulationSpeed(value); } }
			public MinMaxCurve startLifetime { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return system.m_StartSpeed; } set { system.m_StartSpeed = value; } }
			public MinMaxCurve startRotation { get { return system.m_StartRotation; } set { system.m_StartRotation = value; } }
			public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
		}

		float m_Duration = 5f;
		bool m_Loop = true;
		float m_SimulationSpeed = 1f;
		MinMaxCurve m_StartLifetime = 5f;
		MinMaxCurve m_StartSpeed = 5f;
		MinMaxCurve m_StartRotation = 0f;
		MinMaxGradient m_StartColor = Color.white;

		bool playing;
		bool paused;
		float elapsed;
		double lastTime;

		public MainModule main { get { return new MainModule(this); } }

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
				// Only constantMax of the start lifetime counts, whatever its mode, not the ages
				// of live particles: with duration 5 and lifetime 5, a non-looping system at speed
				// 1 stops once 10 seconds of Time.timeAsDouble have passed.
				if (!m_Loop && elapsed > m_Duration + m_StartLifetime.constantMax)
				{
					playing = false;
					elapsed = 0f;
				}
			}
			lastTime = now;
		}

		public bool isPlaying { get { Advance(); return playing && !paused; } }
		public bool isStopped { get { Advance(); return !playing; } }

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
		/// <summary>
		/// stopBehavior is ignored, so play time resets and isStopped turns true at once, whereas
		/// the engine with StopEmitting lets live particles finish first.
		/// </summary>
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
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class AnimationClip : Object
	{
		internal AnimationClip() { }
	}

	// Plays nothing; isPlaying stays true for the clip's length (or until Stop) unless the clip loops.
	public class Animation : Behaviour
	{
		bool playing;
		double startTime;
		AnimationClip playingClip;

		public AnimationClip clip { get; set; }

		public bool Play()
		{
			if (clip == null) return false;
			playingClip = clip;
			playing = true;
			startTime = Time.timeAsDouble;
			return true;
		}
	}
}
