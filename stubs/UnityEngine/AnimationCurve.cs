// Stand-in for UnityEngine (engine core): AnimationCurve and Keyframe; Evaluate interpolates linearly between keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve() { m_Keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}
		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			var list = new System.Collections.Generic.List<Keyframe>(m_Keys);
			int index = 0;
			while (index < list.Count && list[index].time < key.time) index++;
			if (index < list.Count && list[index].time == key.time) return -1;
			list.Insert(index, key);
			m_Keys = list.ToArray();
			return index;
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 1; i < m_Keys.Length; i++)
			{
				Keyframe b = m_Keys[i];
				if (time <= b.time)
				{
					Keyframe a = m_Keys[i - 1];
					float span = b.time - a.time;
					float t = span > 0f ? (time - a.time) / span : 1f;
					return a.value + (b.value - a.value) * t;
				}
			}
			return last.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}
}
