// Stand-in for UnityEngine.Timeline (Timeline package): TimelineAsset, TrackAsset, TimelineClip and the track attributes; tracks and clips are made with CreateTrack/CreateClip.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TrackColorAttribute : Attribute
	{
		public TrackColorAttribute(float r, float g, float b)
		{
			color = new Color(r, g, b);
		}

		public Color color { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class TrackClipTypeAttribute : Attribute
	{
		public readonly Type inspectedType;

		public TrackClipTypeAttribute(Type clipClass)
		{
			inspectedType = clipClass;
		}
	}

	public class TimelineClip
	{
		public double start { get; set; }
		public double duration { get; set; }
		public Object asset { get; set; }
		public string displayName { get; set; }

		public double end
		{
			get { return start + duration; }
		}
	}

	public abstract class TrackAsset : PlayableAsset
	{
		readonly List<TimelineClip> clips = new List<TimelineClip>();

		internal List<TimelineClip> ClipList
		{
			get { return clips; }
		}

		// A new clip of the given asset type, placed after the track's last clip.
		public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset
		{
			var asset = ScriptableObject.CreateInstance<T>();
			double start = 0.0;
			foreach (var c in clips) start = Math.Max(start, c.end);
			double d = asset.duration;
			var clip = new TimelineClip
			{
				start = start,
				duration = double.IsInfinity(d) || d <= 0.0 ? 5.0 : d,
				asset = asset,
				displayName = typeof(T).Name
			};
			clips.Add(clip);
			return clip;
		}

		public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			return Playable.Create(graph, inputCount);
		}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			return Playable.Null;
		}

		public override double duration
		{
			get
			{
				double end = 0.0;
				foreach (var c in clips) end = Math.Max(end, c.end);
				return end;
			}
		}
	}

	public class TimelineAsset : PlayableAsset
	{
		readonly List<TrackAsset> tracks = new List<TrackAsset>();
		readonly List<KeyValuePair<double, Action>> signals = new List<KeyValuePair<double, Action>>();

		public T CreateTrack<T>(string name) where T : TrackAsset, new()
		{
			var track = ScriptableObject.CreateInstance<T>();
			if (name != null) track.name = name;
			tracks.Add(track);
			return track;
		}

		public T CreateTrack<T>() where T : TrackAsset, new()
		{
			return CreateTrack<T>(null);
		}

		public IEnumerable<TrackAsset> GetOutputTracks()
		{
			return tracks.ToArray();
		}

		// Stand-in only: a signal, sent when the director's time reaches `time` (stands in for a
		// signal emitter and the SignalReceiver reaction set in the editor).
		public void AddSignal(double time, Action reaction)
		{
			signals.Add(new KeyValuePair<double, Action>(time, reaction));
		}

		internal List<KeyValuePair<double, Action>> Signals
		{
			get { return signals; }
		}

		public override double duration
		{
			get
			{
				double end = 0.0;
				foreach (var t in tracks) end = Math.Max(end, t.duration);
				foreach (var s in signals) end = Math.Max(end, s.Key);
				return end;
			}
		}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			// Only a plain playable with one unconnected input per track; Unity's TimelineAsset
			// builds its timeline playable here, with each track's mixer and clips connected into
			// the graph.
			return Playable.Create(graph, tracks.Count);
		}
	}
}
