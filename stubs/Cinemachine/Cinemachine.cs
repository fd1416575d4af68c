// Stand-in for Cinemachine 2 (namespace Cinemachine): virtual cameras, brain, blends, framing transposer, noise, impulse and confiner; they keep their values and move no camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
	public interface ICinemachineCamera
	{
		string Name { get; }
		int Priority { get; set; }
		Transform Follow { get; set; }
		Transform LookAt { get; set; }
		GameObject VirtualCameraGameObject { get; }
		bool IsValid { get; }
	}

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

		public float BlendTime
		{
			get { return m_Style == Style.Cut ? 0f : m_Time; }
		}
	}

	[Serializable]
	public struct LensSettings
	{
		public float FieldOfView;
		public float OrthographicSize;
		public float NearClipPlane;
		public float FarClipPlane;
		public float Dutch;
	}

	public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
	{
		public int m_Priority = 10;
		public bool PreviousStateIsValid { get; set; }

		public string Name
		{
			get { return name; }
		}

		public int Priority
		{
			get { return m_Priority; }
			set { m_Priority = value; }
		}

		public abstract Transform Follow { get; set; }
		public abstract Transform LookAt { get; set; }

		public GameObject VirtualCameraGameObject
		{
			get { return this == null ? null : gameObject; }
		}

		public bool IsValid
		{
			get { return this != null; }
		}

		public virtual void OnTargetObjectWarped(Transform target, Vector3 positionDelta)
		{
		}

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
		public Transform m_LookAt;
		public Transform m_Follow;
		public LensSettings m_Lens = new LensSettings { FieldOfView = 60f, OrthographicSize = 5f, NearClipPlane = 0.3f, FarClipPlane = 1000f };

		public override Transform Follow
		{
			get { return m_Follow; }
			set { m_Follow = value; }
		}

		public override Transform LookAt
		{
			get { return m_LookAt; }
			set { m_LookAt = value; }
		}

		// The pipeline components sit on this object (Cinemachine keeps them on a hidden child).
		public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
		{
			return GetComponent<T>();
		}

		public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
		{
			var c = GetComponent<T>();
			return c != null ? c : gameObject.AddComponent<T>();
		}

		public void DestroyCinemachineComponent<T>() where T : CinemachineComponentBase
		{
			var c = GetComponent<T>();
			if (c != null) Destroy(c);
		}
	}

	public class CinemachineFramingTransposer : CinemachineComponentBase
	{
		public Vector3 m_TrackedObjectOffset;
		public float m_XDamping = 1f;
		public float m_YDamping = 1f;
		public float m_ZDamping = 1f;
		public float m_ScreenX = 0.5f;
		public float m_ScreenY = 0.5f;
		public float m_CameraDistance = 10f;
		public float m_DeadZoneWidth;
		public float m_DeadZoneHeight;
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

		// The enabled virtual camera of highest priority.
		public ICinemachineCamera ActiveVirtualCamera
		{
			get
			{
				CinemachineVirtualCameraBase best = null;
				foreach (var vcam in FindObjectsOfType<CinemachineVirtualCameraBase>())
				{
					if (!vcam.isActiveAndEnabled) continue;
					if (best == null || vcam.Priority >= best.Priority) best = vcam;
				}
				return best;
			}
		}

		public bool IsBlending
		{
			get { return false; }
		}

		public Camera OutputCamera
		{
			get { return GetComponent<Camera>(); }
		}

		public void ManualUpdate()
		{
		}
	}

	[Serializable]
	public class CinemachineImpulseDefinition
	{
		public int m_ImpulseChannel = 1;
		public float m_AmplitudeGain = 1f;
		public float m_FrequencyGain = 1f;
		public float m_ImpactRadius = 100f;
	}

	public class CinemachineImpulseSource : MonoBehaviour
	{
		public CinemachineImpulseDefinition m_ImpulseDefinition = new CinemachineImpulseDefinition();
		public Vector3 m_DefaultVelocity = Vector3.down;

		public void GenerateImpulse()
		{
			GenerateImpulseAt(transform.position, m_DefaultVelocity);
		}

		public void GenerateImpulse(float force)
		{
			GenerateImpulseAt(transform.position, new Vector3(m_DefaultVelocity.x * force, m_DefaultVelocity.y * force, m_DefaultVelocity.z * force));
		}

		public void GenerateImpulse(Vector3 velocity)
		{
			GenerateImpulseAt(transform.position, velocity);
		}

		// Nothing listens: no camera is shaken.
		public void GenerateImpulseAt(Vector3 position, Vector3 velocity)
		{
		}
	}

	public class CinemachineImpulseListener : CinemachineExtension
	{
		public int m_ChannelMask = 1;
		public float m_Gain = 1f;
		public bool m_Use2DDistance;
	}

	public class CinemachineConfiner : CinemachineExtension
	{
		public enum Mode
		{
			Confine2D,
			Confine3D
		}

		public Mode m_ConfineMode = Mode.Confine3D;
		public Collider m_BoundingVolume;
		public bool m_ConfineScreenEdges = true;
		public float m_Damping;

		public void InvalidatePathCache()
		{
		}
	}
}
