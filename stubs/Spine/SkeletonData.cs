// Stand-in for the Spine runtime (namespace Spine): SkeletonData, Skeleton, Animation, events, skins, slots and path constraints; no skeleton is posed or drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class ExposedList<T>
	{
		public T[] Items;
		public int Count;

		public ExposedList()
		{
			Items = new T[0];
		}

		public ExposedList(int capacity)
		{
			Items = new T[capacity];
		}

		public void Add(T item)
		{
			if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
			Items[Count++] = item;
		}

	}

	public class Animation
	{
		internal readonly List<Event> timedEvents = new List<Event>();

		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; }
		public float Duration { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	public class EventData
	{
		public EventData(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public override string ToString()
		{
			return Name;
		}
	}

	public class Event
	{
		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
		}

		public EventData Data { get; }
		public float Time { get; }
		public int Int { get; set; }

		public override string ToString()
		{
			return Data != null ? Data.Name : "<none>";
		}
	}

	public class Skin
	{
		readonly List<Skin> parts = new List<Skin>();

		public Skin(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public void AddSkin(Skin skin)
		{
			// Spine's AddSkin copies the other skin's bones, constraints and attachments; this
			// stub only keeps a reference to it.
			if (skin != null) parts.Add(skin);
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class SlotData
	{
		public SlotData(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class Slot
	{
		public Slot(SlotData data)
		{
			Data = data;
		}

		public SlotData Data { get; }

		public override string ToString()
		{
			return Data.Name;
		}
	}

	public class PathConstraint
	{
		public PathConstraint(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public float Position { get; set; }
	}

	// Without exported skeleton files every lookup by name succeeds: an unknown animation has
	// duration 0, an unknown skin is empty. The host or a test may add animations with a duration
	// and timed events (stand-in only: AddAnimation, AddEvent).
	public class SkeletonData
	{
		readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
		readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();
		readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();

		public string Name { get; set; }

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException(nameof(animationName));
			// Spine's FindAnimation returns null for an unknown name; here the animation is made
			// and cached, so later calls return the same object.
			if (!animations.TryGetValue(animationName, out var a))
			{
				a = new Animation(animationName, 0f);
				animations[animationName] = a;
			}
			return a;
		}

		public Skin FindSkin(string skinName)
		{
			if (skinName == null) throw new ArgumentNullException(nameof(skinName));
			if (!skins.TryGetValue(skinName, out var s))
			{
				s = new Skin(skinName);
				skins[skinName] = s;
			}
			return s;
		}

		public EventData FindEvent(string eventDataName)
		{
			if (eventDataName == null) throw new ArgumentNullException(nameof(eventDataName));
			if (!events.TryGetValue(eventDataName, out var e))
			{
				e = new EventData(eventDataName);
				events[eventDataName] = e;
			}
			return e;
		}

		// Stand-in only: gives an animation its length.
		public Animation AddAnimation(string animationName, float duration)
		{
			var a = FindAnimation(animationName);
			a.Duration = duration;
			return a;
		}

		// Stand-in only: an event the animation fires when its time passes `time`.
		public void AddEvent(string animationName, float time, string eventName, int intValue = 0)
		{
			var e = new Event(time, FindEvent(eventName));
			e.Int = intValue;
			FindAnimation(animationName).timedEvents.Add(e);
		}
	}

	public class Skeleton
	{
		readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
		readonly Dictionary<string, PathConstraint> pathConstraints = new Dictionary<string, PathConstraint>();

		public Skeleton(SkeletonData data)
		{
			Data = data ?? throw new ArgumentNullException(nameof(data));
		}

		public SkeletonData Data { get; }
		public Skin Skin { get; set; }
		public float ScaleX { get; set; } = 1f;

		public Slot FindSlot(string slotName)
		{
			if (slotName == null) throw new ArgumentNullException(nameof(slotName));
			// Spine's FindSlot returns null for an unknown name; here a slot is made and cached.
			if (!slots.TryGetValue(slotName, out var s))
			{
				s = new Slot(new SlotData(slotName));
				slots[slotName] = s;
			}
			return s;
		}

		public PathConstraint FindPathConstraint(string constraintName)
		{
			if (constraintName == null) throw new ArgumentNullException(nameof(constraintName));
			if (!pathConstraints.TryGetValue(constraintName, out var p))
			{
				p = new PathConstraint(constraintName);
				pathConstraints[constraintName] = p;
			}
			return p;
		}

		public void SetSkin(Skin newSkin)
		{
			// Spine's SetSkin also changes the slots' attachments; this stub only stores the skin.
			Skin = newSkin;
		}

		public void SetSlotsToSetupPose()
		{
		}

		/// <summary>
		/// Spine resets bones, constraints and slots to the setup pose here; this stub does
		/// nothing.
		/// </summary>
		public void SetToSetupPose()
		{
		}

		// No attachments are posed: the bounds are empty.
		public void GetBounds(out float x, out float y, out float width, out float height, ref float[] vertexBuffer)
		{
			if (vertexBuffer == null) vertexBuffer = new float[8];
			x = 0f;
			y = 0f;
			width = 0f;
			height = 0f;
		}
	}
}
