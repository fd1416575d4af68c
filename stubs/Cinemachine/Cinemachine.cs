// Stand-in for Cinemachine 2 (namespace Cinemachine): virtual cameras, brain, blends, framing transposer, noise and confiner; they keep their values and move no camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
	[Serializable]
	public struct CinemachineBlendDefinition
	{
		public enum Style
		{
			Cut,
			EaseInOut,
			EaseIn,
			EaseOut,
			HardIn,
			HardOut,
			Linear,
			Custom
		}

		public Style m_Style;
		public float m_Time;

		public CinemachineBlendDefinition(Style style, float time)
		{
			m_Style = style;
			m_Time = time;
		}
	}

	public abstract class CinemachineVirtualCameraBase : MonoBehaviour
	{
		public bool PreviousStateIsValid { get; set; }

		public abstract Transform Follow { get; set; }

		/// <summary>
		/// The body is empty in this stub, so no camera state is computed and nothing moves, unlike
		/// Cinemachine, which updates the virtual camera's position and orientation here.
		/// </summary>
		public virtual void InternalUpdateCameraState(Vector3 worldUp, float deltaTime)
		{
		}
	}

	public abstract class CinemachineComponentBase : MonoBehaviour
	{
	}

	public abstract class CinemachineExtension : MonoBehaviour
	{
	}

	public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
	{
		public Transform m_Follow;

		public override Transform Follow
		{
			get { return m_Follow; }
			set { m_Follow = value; }
		}

		// The pipeline components sit on this object (Cinemachine keeps them on a hidden child).
		public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
		{
			return GetComponent<T>();
		}
	}

	public class CinemachineFramingTransposer : CinemachineComponentBase
	{
		public float m_CameraDistance = 10f;
	}

	public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
	{
		public float m_AmplitudeGain = 1f;
		public float m_FrequencyGain = 1f;
	}

	public class CinemachineBrain : MonoBehaviour
	{
		public bool m_IgnoreTimeScale;
		public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);
	}

	public class CinemachineConfiner : CinemachineExtension
	{
		public Collider m_BoundingVolume;
	}
}
