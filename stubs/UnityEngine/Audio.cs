// Stand-in for UnityEngine (audio): AudioSource, AudioClip. Nothing is heard; playback position follows unscaled time.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal AudioClip() { }

		public float length { get; private set; }

		// Stand-in only: a silent clip of the given length in seconds.
		public static AudioClip Create(string name, float length)
		{
			return new AudioClip { name = name, length = length };
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		bool paused;
		float position;
		double lastTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying
		{
			get
			{
				Advance();
				return playing && !paused;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return position;
			}
			set
			{
				Advance();
				position = Math.Max(0f, value);
			}
		}

		// Moves the playback position on by the unscaled time since the last look; a non-looping clip ends after its length.
		void Advance()
		{
			double now = Time.unscaledTimeAsDouble;
			if (playing && !paused)
			{
				position += (float)Math.Max(0.0, now - lastTime) * Math.Abs(pitch);
				float length = clip != null ? clip.length : 0f;
				if (position > length)
				{
					if (loop) position = length > 0f ? position % length : 0f;
					else
					{
						playing = false;
						position = 0f;
					}
				}
			}
			lastTime = now;
		}

		public void Play()
		{
			if (clip == null) return;
			Advance();
			if (playing && !paused) position = 0f;
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			position = 0f;
		}

		public void Pause()
		{
			Advance();
			if (playing) paused = true;
		}

		public void UnPause()
		{
			Advance();
			paused = false;
		}

		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
