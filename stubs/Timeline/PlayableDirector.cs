// Stand-in for UnityEngine.Playables.PlayableDirector (director module): plays a TimelineAsset, calling its clips' behaviours as the director's time passes.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
	public enum DirectorUpdateMode
	{
		DSPClock,
		GameTime,
		UnscaledGameTime,
		Manual
	}

	public class PlayableDirector : MonoBehaviour
	{
		public PlayableAsset playableAsset;
		public bool playOnAwake = true;
		public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;

		public event Action<PlayableDirector> played;
		public event Action<PlayableDirector> stopped;

		readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
		Run run;

		public PlayState state { get; private set; } = PlayState.Paused;
		public double time { get; set; }

		public double duration
		{
			get { return playableAsset == null ? 0.0 : playableAsset.duration; }
		}

		/// <summary>
		/// Nothing in this stub fills bindings, so this always returns null; Unity returns the
		/// object bound to the track.
		/// </summary>
		public Object GetGenericBinding(Object key)
		{
			return key != null && bindings.TryGetValue(key, out var v) ? v : null;
		}

		void Awake()
		{
			if (playOnAwake && playableAsset != null) Play();
		}

		public void Play(PlayableAsset asset)
		{
			if (run != null) Stop();
			playableAsset = asset;
			Play();
		}

		public void Play()
		{
			if (run != null)
			{
				if (state != PlayState.Playing)
				{
					state = PlayState.Playing;
					run.Resume();
					played?.Invoke(this);
				}
				return;
			}
			if (playableAsset == null) return;
			time = 0.0;
			run = new Run(this);
			state = PlayState.Playing;
			run.Start();
			played?.Invoke(this);
		}

		public void Stop()
		{
			if (run == null) return;
			var r = run;
			run = null;
			state = PlayState.Paused;
			r.End();
			time = 0.0;
			stopped?.Invoke(this);
		}

		void Update()
		{
			if (run == null || state != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual) return;
			// DSPClock advances by Time.deltaTime here, the same as GameTime, whereas Unity drives
			// that mode from the audio clock.
			float dt = timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
			var r = run;
			if (r.started)
			{
				double previous = time;
				time += dt;
				r.Evaluate(previous, time, dt);
			}
			else
			{
				r.started = true;
				r.Evaluate(-1.0, time, dt);
			}
			if (run == r && time >= duration) Stop();
		}

		void OnDisable()
		{
			Stop();
		}

		// One play of the timeline: a mixer per track, a playable per clip.
		sealed class Run
		{
			readonly PlayableDirector director;
			readonly PlayableGraph graph;
			readonly List<TrackRun> tracks = new List<TrackRun>();
			readonly List<KeyValuePair<double, Action>> signals = new List<KeyValuePair<double, Action>>();
			public bool started;

			public Run(PlayableDirector director)
			{
				this.director = director;
				graph = PlayableGraph.Create();
				if (director.playableAsset is TimelineAsset timeline)
				{
					foreach (var track in timeline.GetOutputTracks())
					{
						var clips = track.ClipList.ToArray();
						var tr = new TrackRun { track = track, clips = clips, active = new bool[clips.Length], playables = new Playable[clips.Length] };
						tr.mixer = track.CreateTrackMixer(graph, director.gameObject, clips.Length);
						for (int i = 0; i < clips.Length; i++)
						{
							Playable p = clips[i].asset is IPlayableAsset pa ? pa.CreatePlayable(graph, director.gameObject) : Playable.Create(graph);
							p.SetDuration(clips[i].duration);
							tr.playables[i] = p;
							tr.mixer.ConnectInput(i, p, 0f);
						}
						tracks.Add(tr);
					}
					signals.AddRange(timeline.Signals);
				}
				else if (director.playableAsset != null)
				{
					// A single playable asset: one clip over its whole duration.
					Playable p = director.playableAsset.CreatePlayable(graph, director.gameObject);
					double d = director.playableAsset.duration;
					p.SetDuration(d);
					var clip = new TimelineClip { start = 0.0, duration = d, asset = director.playableAsset };
					var tr = new TrackRun { clips = new[] { clip }, active = new bool[1], playables = new[] { p }, mixer = Playable.Null };
					tracks.Add(tr);
				}
			}

			static FrameData Frame(float dt, float weight)
			{
				return new FrameData { deltaTime = dt, weight = weight, effectivePlayState = PlayState.Playing };
			}

			static IPlayableBehaviour Behaviour(Playable p)
			{
				return p.node == null ? null : p.node.behaviour;
			}

			IEnumerable<Playable> All()
			{
				foreach (var tr in tracks)
				{
					if (tr.mixer.node != null) yield return tr.mixer;
					foreach (var p in tr.playables) yield return p;
				}
			}

			public void Start()
			{
				foreach (var p in All()) Behaviour(p)?.OnGraphStart(p);
			}

			public void Evaluate(double previous, double now, float dt)
			{
				foreach (var s in signals)
				{
					if (s.Key > previous && s.Key <= now) s.Value?.Invoke();
					if (director.run != this) return;
				}
				foreach (var tr in tracks)
				{
					object playerData = tr.track != null ? director.GetGenericBinding(tr.track) : null;
					for (int i = 0; i < tr.clips.Length; i++)
					{
						var clip = tr.clips[i];
						var p = tr.playables[i];
						bool inside = now >= clip.start && now < clip.end;
						if (inside)
						{
							p.SetTime(now - clip.start);
							// Input weight is only 1 inside a clip and 0 outside in this stub;
							// Unity's timeline also gives fractional weights over ease and blend
							// regions.
							if (tr.mixer.node != null) tr.mixer.SetInputWeight(i, 1f);
							if (!tr.active[i])
							{
								tr.active[i] = true;
								Behaviour(p)?.OnBehaviourPlay(p, Frame(dt, 1f));
							}
							Behaviour(p)?.PrepareFrame(p, Frame(dt, 1f));
							Behaviour(p)?.ProcessFrame(p, Frame(dt, 1f), playerData);
						}
						else
						{
							if (tr.mixer.node != null) tr.mixer.SetInputWeight(i, 0f);
							if (tr.active[i])
							{
								tr.active[i] = false;
								p.SetTime(clip.duration);
								Behaviour(p)?.OnBehaviourPause(p, Frame(dt, 0f));
							}
						}
						if (director.run != this) return;
					}
					if (tr.mixer.node != null)
					{
						tr.mixer.SetTime(now);
						Behaviour(tr.mixer)?.PrepareFrame(tr.mixer, Frame(dt, 1f));
						Behaviour(tr.mixer)?.ProcessFrame(tr.mixer, Frame(dt, 1f), playerData);
						if (director.run != this) return;
					}
				}
			}

			public void Resume()
			{
				foreach (var tr in tracks)
				{
					for (int i = 0; i < tr.clips.Length; i++)
					{
						if (tr.active[i]) Behaviour(tr.playables[i])?.OnBehaviourPlay(tr.playables[i], Frame(0f, 1f));
					}
				}
			}

			public void End()
			{
				foreach (var tr in tracks)
				{
					for (int i = 0; i < tr.clips.Length; i++)
					{
						if (!tr.active[i]) continue;
						tr.active[i] = false;
						Behaviour(tr.playables[i])?.OnBehaviourPause(tr.playables[i], Frame(0f, 0f));
					}
				}
				foreach (var p in All()) Behaviour(p)?.OnGraphStop(p);
				graph.Destroy();
			}
		}

		sealed class TrackRun
		{
			public TrackAsset track;
			public TimelineClip[] clips;
			public bool[] active;
			public Playable[] playables;
			public Playable mixer;
		}
	}
}
