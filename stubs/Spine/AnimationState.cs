// Stand-in for the Spine runtime (namespace Spine): AnimationState and TrackEntry keep tracks, queued entries, track time, completion and events.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		internal TrackEntry next;
		internal bool completeFired;
		internal float animationLast = -1f;

		public Animation Animation { get; internal set; }
		public int TrackIndex { get; internal set; }
		public bool Loop { get; set; }
		public float Delay { get; set; }
		public float TrackTime { get; set; }
		public float TrackEnd { get; set; } = float.MaxValue;
		public float TimeScale { get; set; } = 1f;
		public float MixDuration { get; set; }

		public float AnimationStart
		{
			get { return 0f; }
		}

		public float AnimationEnd
		{
			get { return Animation != null ? Animation.Duration : 0f; }
		}

		// True once the track time has reached the end of the animation (a looping one: its first loop).
		public bool IsComplete
		{
			get { return TrackTime >= AnimationEnd - AnimationStart; }
		}

		/// <summary>
		/// Spine's TrackEntry and AnimationState also have Interrupt and Dispose events; this stub
		/// has neither.
		/// </summary>
		public event AnimationState.TrackEntryDelegate Start;
		public event AnimationState.TrackEntryDelegate End;
		public event AnimationState.TrackEntryDelegate Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		internal void OnStart() { Start?.Invoke(this); }
		internal void OnEnd() { End?.Invoke(this); }
		internal void OnComplete() { Complete?.Invoke(this); }
		internal void OnEvent(Event e) { Event?.Invoke(this, e); }

		public override string ToString()
		{
			return Animation == null ? "<none>" : Animation.Name;
		}
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		static readonly Animation EmptyAnimation = new Animation("<empty>", 0f);

		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		readonly SkeletonData skeletonData;

		public event TrackEntryDelegate Start;
		public event TrackEntryDelegate End;
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;

		/// <summary>
		/// Spine's AnimationState is built from AnimationStateData, which supplies mix durations;
		/// here it takes SkeletonData, and every entry's MixDuration starts at 0.
		/// </summary>
		public AnimationState(SkeletonData skeletonData)
		{
			this.skeletonData = skeletonData ?? new SkeletonData();
		}

		public float TimeScale { get; set; } = 1f;

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, FindAnimation(animationName), loop);
		}

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null) throw new ArgumentNullException(nameof(animation));
			var current = GetCurrent(trackIndex);
			if (current != null)
			{
				ClearNext(current);
				SetTrack(trackIndex, null);
				// Spine usually keeps the replaced entry mixing out and ends it later; this stub
				// ends it at once, with no Interrupt.
				FireEnd(current);
			}
			var entry = NewEntry(trackIndex, animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			return AddAnimation(trackIndex, FindAnimation(animationName), loop, delay);
		}

		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (animation == null) throw new ArgumentNullException(nameof(animation));
			var last = GetCurrent(trackIndex);
			var entry = NewEntry(trackIndex, animation, loop);
			if (last == null)
			{
				entry.Delay = Math.Max(delay, 0f);
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			// A delay of 0 or less counts from the end of the previous entry's animation.
			if (delay <= 0f) delay = Math.Max(delay + last.AnimationEnd - entry.MixDuration, 0f);
			entry.Delay = delay;
			return entry;
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
		{
			var entry = SetAnimation(trackIndex, EmptyAnimation, false);
			entry.MixDuration = mixDuration;
			entry.TrackEnd = mixDuration;
			return entry;
		}

		public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
		{
			var entry = AddAnimation(trackIndex, EmptyAnimation, false, delay <= 0f ? delay - mixDuration : delay);
			entry.MixDuration = mixDuration;
			entry.TrackEnd = mixDuration;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			var current = GetCurrent(trackIndex);
			if (current == null) return;
			ClearNext(current);
			SetTrack(trackIndex, null);
			FireEnd(current);
		}

		// No skeleton is posed.
		public bool Apply(Skeleton skeleton)
		{
			if (skeleton == null) throw new ArgumentNullException(nameof(skeleton));
			// Spine returns false when no track has an entry ready to apply; this stub always
			// returns true.
			return true;
		}

		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				var current = tracks[i];
				if (current == null) continue;

				float currentDelta = delta * current.TimeScale;
				if (current.Delay > 0f)
				{
					current.Delay -= currentDelta;
					if (current.Delay > 0f) continue;
					currentDelta = -current.Delay;
					current.Delay = 0f;
				}

				float before = current.TrackTime;
				current.TrackTime += currentDelta;
				// In Spine, timed events and Complete are queued and fired during Apply; this stub
				// fires them here, during Update.
				FireTimeline(current, before, current.TrackTime);
				if (tracks.Count <= i || tracks[i] != current) continue;

				var next = current.next;
				if (next != null)
				{
					float nextTime = current.TrackTime - next.Delay;
					if (nextTime >= 0f)
					{
						current.next = null;
						next.Delay = 0f;
						next.TrackTime = current.TimeScale == 0f ? 0f : nextTime / current.TimeScale * next.TimeScale;
						SetTrack(i, null);
						FireEnd(current);
						SetCurrent(i, next);
						continue;
					}
				}
				else if (current.TrackTime >= current.TrackEnd)
				{
					// An empty animation clears its track once its mix is over.
					SetTrack(i, null);
					FireEnd(current);
				}
			}
		}

		// Timed events and Complete, for the stretch of track time just played.
		void FireTimeline(TrackEntry entry, float from, float to)
		{
			float duration = entry.AnimationEnd;
			if (entry.Animation != null && entry.Animation.timedEvents.Count > 0 && to > from)
			{
				bool first = entry.animationLast < 0f;
				long firstCycle = 0, lastCycle = 0;
				if (entry.Loop && duration > 0f)
				{
					firstCycle = (long)Math.Floor(from / duration);
					lastCycle = Math.Min((long)Math.Floor(to / duration), firstCycle + 100);
				}
				for (long k = firstCycle; k <= lastCycle; k++)
				{
					foreach (var e in entry.Animation.timedEvents)
					{
						if (!entry.Loop && e.Time > duration) continue;
						float at = (float)(k * (double)duration) + e.Time;
						if ((at > from && at <= to) || (first && at == from)) FireEvent(entry, e);
					}
				}
			}
			entry.animationLast = to;

			if (entry.Loop)
			{
				if (duration <= 0f || Math.Floor(to / duration) > Math.Floor(from / duration)) FireComplete(entry);
			}
			else if (!entry.completeFired && to >= duration)
			{
				entry.completeFired = true;
				FireComplete(entry);
			}
		}

		void FireEvent(TrackEntry entry, Event e)
		{
			entry.OnEvent(e);
			Event?.Invoke(entry, e);
		}

		void FireComplete(TrackEntry entry)
		{
			entry.OnComplete();
			Complete?.Invoke(entry);
		}

		void FireEnd(TrackEntry entry)
		{
			entry.OnEnd();
			End?.Invoke(entry);
		}

		Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException(nameof(animationName));
			return skeletonData.FindAnimation(animationName);
		}

		TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
		{
			return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			SetTrack(trackIndex, entry);
			entry.OnStart();
			Start?.Invoke(entry);
		}

		void SetTrack(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			tracks[trackIndex] = entry;
		}

		void ClearNext(TrackEntry entry)
		{
			var n = entry.next;
			entry.next = null;
			while (n != null)
			{
				var following = n.next;
				n.next = null;
				n = following;
			}
		}
	}
}
