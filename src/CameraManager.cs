using System.Collections;
using Cinemachine;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// The camera rig made from the "Camera" asset: the main camera with its Cinemachine brain, the
	/// virtual camera that follows the player, a sub virtual camera for close-ups (which wins
	/// while it is on), and the UI camera that menus render with. Shakes drive the noise of both
	/// virtual cameras, scaled by the player's shake setting.
	/// </summary>
	public class CameraManager : SingletonMonoBehaviour<CameraManager>
	{
		/// <summary>
		/// Main then sub. When not wired, the rig's virtual cameras are taken in child order.
		/// </summary>
		[SerializeField] private CinemachineVirtualCamera vcam;
		[SerializeField] private CinemachineVirtualCamera subVCam;
		/// <summary>
		/// The blurred menu background samples this texture.
		/// </summary>
		[SerializeField] private RenderTexture captureTexture;
		/// <summary>
		/// Shake strength per ShakeType (None, VeryLow, Low, Middle, High).
		/// </summary>
		[SerializeField] private float[] shakePowers = { 0f, 0.3f, 0.6f, 1.2f, 2f };
		[SerializeField] private float shakeDuration = 0.3f;
		[SerializeField] private float gunShakeDuration = 0.15f;
		[SerializeField] private float shakeFrequency = 1f;

		private CinemachineBrain brain;
		private Camera mainCamera;
		private UICamera uiCamera;
		private CinemachineFramingTransposer transposer;
		private CinemachineFramingTransposer subTransposer;
		private CinemachineBasicMultiChannelPerlin noise;
		private CinemachineBasicMultiChannelPerlin subNoise;
		private CinemachineConfiner subConfiner;

		private float defaultBlendTime;
		private float defaultDistance;
		private float defaultSubDistance;
		private float shakeGain = 1f;
		private bool ignoreTimeScale;

		private float currentShakePower;
		private float currentShakeFrequency;
		private float currentShakeDuration;
		private float shakeTime;

		public Camera Camera => mainCamera;
		public bool IsShownUICamera { get; private set; }
		public bool IsCaptured { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			brain = GetComponentInChildren<CinemachineBrain>(true);
			mainCamera = brain.GetComponent<Camera>();
			uiCamera = GetComponentInChildren<UICamera>(true);
			if (vcam == null || subVCam == null)
			{
				var vcams = GetComponentsInChildren<CinemachineVirtualCamera>(true);
				vcam = vcams[0];
				subVCam = vcams[1];
			}
			transposer = vcam.GetCinemachineComponent<CinemachineFramingTransposer>();
			subTransposer = subVCam.GetCinemachineComponent<CinemachineFramingTransposer>();
			noise = vcam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
			subNoise = subVCam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
			subConfiner = subVCam.GetComponent<CinemachineConfiner>();

			defaultBlendTime = brain.m_DefaultBlend.m_Time;
			defaultDistance = transposer.m_CameraDistance;
			defaultSubDistance = subTransposer.m_CameraDistance;

			subVCam.gameObject.SetActive(false);
			uiCamera.gameObject.SetActive(false);
			subConfiner.enabled = false;
			SetNoise(0f, 0f);
			RefreshShakeGain();
		}

		private void Update()
		{
			if (shakeTime >= currentShakeDuration)
			{
				return;
			}
			shakeTime += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			if (shakeTime >= currentShakeDuration)
			{
				currentShakePower = 0f;
				SetNoise(0f, 0f);
				return;
			}
			// The shake fades out linearly over its duration.
			SetNoise(GetRemainingShakePower(), currentShakeFrequency);
		}

		#region Shake
		/// <summary>
		/// Re-reads the shake strength (0 to 100) from the options.
		/// </summary>
		public void RefreshShakeGain()
		{
			shakeGain = SaveManager.Inst.Global.shakeGain / 100f;
		}

		/// <summary>
		/// A short shake of the given strength; it does not cut off a stronger shake still running.
		/// </summary>
		public void Shake(ShakeType type)
		{
			StartShake(shakePowers[(int)type], shakeDuration, shakeFrequency, false);
		}

		/// <summary>
		/// A shorter shake for gun shots.
		/// </summary>
		public void GunShake(ShakeType type)
		{
			StartShake(shakePowers[(int)type], gunShakeDuration, shakeFrequency, false);
		}

		/// <summary>
		/// Replaces whatever shake is running, with its own power, duration and frequency.
		/// </summary>
		public void ForceShake(float power, float duration, float frequency = 1f)
		{
			StartShake(power, duration, frequency, true);
		}

		private void StartShake(float power, float duration, float frequency, bool force)
		{
			if (!force && power < GetRemainingShakePower())
			{
				return;
			}
			currentShakePower = power;
			currentShakeDuration = duration;
			currentShakeFrequency = frequency;
			shakeTime = 0f;
			SetNoise(GetRemainingShakePower(), currentShakeFrequency);
		}

		private float GetRemainingShakePower()
		{
			if (currentShakeDuration <= 0f || shakeTime >= currentShakeDuration)
			{
				return 0f;
			}
			return currentShakePower * (1f - shakeTime / currentShakeDuration);
		}

		/// <summary>
		/// amplitude is before the option's shake gain.
		/// </summary>
		private void SetNoise(float amplitude, float frequency)
		{
			amplitude *= shakeGain;
			noise.m_AmplitudeGain = amplitude;
			noise.m_FrequencyGain = frequency;
			subNoise.m_AmplitudeGain = amplitude;
			subNoise.m_FrequencyGain = frequency;
		}
		#endregion

		#region Virtual cameras
		/// <summary>
		/// What the main virtual camera follows (the player, or a scene's camera point).
		/// </summary>
		public void SetTarget(Transform target)
		{
			vcam.Follow = target;
		}

		public void SetCameraDistance(float distance)
		{
			transposer.m_CameraDistance = distance;
		}

		public void ResetCameraDistance()
		{
			transposer.m_CameraDistance = defaultDistance;
		}

		/// <summary>
		/// Puts the main virtual camera where it belongs right now, skipping damping (after a
		/// distance change on entering a room).
		/// </summary>
		public void InternalUpdateVirtualCamera()
		{
			vcam.PreviousStateIsValid = false;
			vcam.InternalUpdateCameraState(Vector3.up, -1f);
		}

		/// <summary>
		/// Moves the view to target with the sub camera, blending over the default blend time.
		/// </summary>
		public void EnableSubVCam(Transform target)
		{
			subVCam.Follow = target;
			subVCam.gameObject.SetActive(true);
		}

		/// <summary>
		/// Blends back to the main camera; the sub camera's distance goes back to its default.
		/// </summary>
		public void DisableSubVCam()
		{
			subVCam.gameObject.SetActive(false);
			subTransposer.m_CameraDistance = defaultSubDistance;
		}

		public void SetSubCameraDistance(float distance)
		{
			subTransposer.m_CameraDistance = distance;
		}

		/// <summary>
		/// Keeps the sub camera inside the current boss room's confiner volume while on.
		/// </summary>
		public void ToggleSubCameraConfiner(bool toggle)
		{
			if (toggle)
			{
				var room = PlayingManager.Inst.Room as BossRoom;
				var volume = room != null && room.confiner != null ? room.confiner.GetComponent<Collider>() : null;
				subConfiner.m_BoundingVolume = volume;
				subConfiner.enabled = volume != null;
			}
			else
			{
				subConfiner.enabled = false;
			}
		}

		public float GetBlendTime()
		{
			return brain.m_DefaultBlend.m_Time;
		}

		public void SetDefaultBlendTime(float time)
		{
			brain.m_DefaultBlend.m_Time = time;
		}

		public void ResetDefaultBlendTime()
		{
			brain.m_DefaultBlend.m_Time = defaultBlendTime;
		}

		/// <summary>
		/// While on, blends and shakes run in real time, so they go on during slow motion and
		/// hit-stop.
		/// </summary>
		public void ToggleIgnoreTimeScale(bool toggle)
		{
			ignoreTimeScale = toggle;
			brain.m_IgnoreTimeScale = toggle;
		}
		#endregion

		#region UI camera and capture
		/// <summary>
		/// Shows the UI camera for a menu canvas. With disableMainCamera the game view stops
		/// rendering while the menu (over its captured background) is up.
		/// </summary>
		public UICamera EnableUICamera(bool disableMainCamera)
		{
			uiCamera.gameObject.SetActive(true);
			if (disableMainCamera)
			{
				mainCamera.enabled = false;
			}
			IsShownUICamera = true;
			return uiCamera;
		}

		public void DisableUICamera()
		{
			uiCamera.gameObject.SetActive(false);
			mainCamera.enabled = true;
			IsShownUICamera = false;
		}

		/// <summary>
		/// Renders the current frame into the capture texture at the end of the frame; IsCaptured
		/// turns true when it is done.
		/// </summary>
		public void Capture()
		{
			IsCaptured = false;
			StartCoroutine(CaptureAtEndOfFrame());
		}

		private IEnumerator CaptureAtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
			var target = mainCamera.targetTexture;
			mainCamera.targetTexture = captureTexture;
			mainCamera.Render();
			mainCamera.targetTexture = target;
			IsCaptured = true;
		}
		#endregion
	}
}
