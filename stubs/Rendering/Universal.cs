// Stand-in for UnityEngine.Rendering.Universal (URP): the Vignette override and the camera's UpdateVolumeStack; values are kept, nothing is rendered.
using System;

namespace UnityEngine.Rendering.Universal
{
	public sealed class Vignette : VolumeComponent
	{
		public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
	}

	public static class CameraExtensions
	{
		public static void UpdateVolumeStack(this Camera camera)
		{
		}
	}
}
