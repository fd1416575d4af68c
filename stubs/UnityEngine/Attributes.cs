// Stand-in for UnityEngine (engine core): inspector and script attributes, plus the UnityEngine.Serialization,
// UnityEngine.Animations and UnityEngine.Profiling namespaces that src imports.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute
	{
		public readonly float height;

		/// <summary>
		/// Only the parameterless form exists here; Unity also has a constructor that takes the
		/// height.
		/// </summary>
		public SpaceAttribute() { height = 8f; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class ColorUsageAttribute : PropertyAttribute
	{
		public readonly bool showAlpha;
		public readonly bool hdr;

		/// <summary>
		/// Only the two-argument form exists here; Unity also has a constructor that takes just
		/// showAlpha.
		/// </summary>
		public ColorUsageAttribute(bool showAlpha, bool hdr)
		{
			this.showAlpha = showAlpha;
			this.hdr = hdr;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		/// <summary>
		/// Only the one-type constructor exists here; Unity also accepts two or three required
		/// types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteAlways : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class DefaultExecutionOrder : Attribute
	{
		public int order { get; private set; }

		public DefaultExecutionOrder(int order) { this.order = order; }
	}
}

namespace UnityEngine.Serialization
{
	/// <summary>
	/// Takes no argument here, unlike Unity, whose constructor requires the former field name as a
	/// string.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
	}
}

namespace UnityEngine.Animations
{
	// Declared so that `using UnityEngine.Animations;` resolves; src uses nothing from it.
	internal static class AnimationsNamespaceMarker { }
}

namespace UnityEngine.Profiling
{
	// Declared so that `using UnityEngine.Profiling;` resolves; src uses nothing from it.
	internal static class ProfilingNamespaceMarker { }
}
