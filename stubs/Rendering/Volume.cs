// Stand-in for UnityEngine.Rendering (SRP core): Volume, VolumeProfile, VolumeComponent and volume parameters; they keep their values, nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public class VolumeParameter<T>
	{
		public bool overrideState;
		public T value;

		public VolumeParameter(T value, bool overrideState = false)
		{
			this.value = value;
			this.overrideState = overrideState;
		}
	}

	public class ClampedFloatParameter : VolumeParameter<float>
	{
		public float min;
		public float max;

		/// <summary>
		/// Values are stored unclamped here; in SRP core, setting value clamps it to the range min
		/// to max.
		/// </summary>
		public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
		{
			this.min = min;
			this.max = max;
		}
	}

	public class VolumeComponent : ScriptableObject
	{
	}

	public class VolumeProfile : ScriptableObject
	{
		public List<VolumeComponent> components = new List<VolumeComponent>();

		public bool TryGet<T>(out T component) where T : VolumeComponent
		{
			foreach (var c in components)
			{
				if (c is T t)
				{
					component = t;
					return true;
				}
			}
			component = null;
			return false;
		}

		public T Add<T>(bool overrides = false) where T : VolumeComponent
		{
			if (TryGet<T>(out var existing)) throw new InvalidOperationException("Component already exists in the volume");
			// The overrides argument is ignored here; SRP core's Add sets every parameter's
			// override state to it.
			var c = CreateInstance<T>();
			components.Add(c);
			return c;
		}
	}

	public class Volume : MonoBehaviour
	{
		public VolumeProfile sharedProfile;
		VolumeProfile internalProfile;

		// Reading profile gives this volume its own instance (a copy of the shared profile's components list).
		public VolumeProfile profile
		{
			get
			{
				if (internalProfile == null)
				{
					internalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
					if (sharedProfile != null) internalProfile.components = new List<VolumeComponent>(sharedProfile.components);
				}
				return internalProfile;
			}
			set { internalProfile = value; }
		}
	}
}
