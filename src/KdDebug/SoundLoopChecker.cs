/*
 * Debug player for checking where a clip loops. Each frame it shows the audio source's position
 * and length to one decimal and scales a gauge to the played fraction. The U, I, O and P keys seek
 * by -30, -10, +10 and +30 seconds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Alvimex.KdDebug
{
	public class SoundLoopChecker : MonoBehaviour
	{
		[SerializeField]
		private AudioSource audioSource;
		[SerializeField]
		private RectTransform gauge;
		[SerializeField]
		private Text text;

		private void Update()
		{
			text.text = audioSource.time.ToString("f1") + " / " + audioSource.clip.length.ToString("f1");
			// The gauge's x scale is time / length, running from 0 at the start to near 1 at the
			// end.
			gauge.SetLocalScaleX( audioSource.time / audioSource.clip.length);

			// The else-if chain applies at most one seek per frame, checked in the order U, I, O,
			// P.
			if (Keyboard.current.uKey.wasPressedThisFrame)
			{
				SetTime(-30);
			}
			else if(Keyboard.current.iKey.wasPressedThisFrame)
			{
				SetTime(-10);
			}
			else if (Keyboard.current.oKey.wasPressedThisFrame)
			{
				SetTime(10);
			}
			else if (Keyboard.current.pKey.wasPressedThisFrame)
			{
				SetTime(30);
			}
		}

		private void SetTime(float t)
		{
			// The seek is clamped to 0 through length-1. With a 120 s clip at 100 s, pressing P
			// asks for 130 and lands on 119; at 5 s, pressing U asks for -25 and lands on 0.
			audioSource.time = Mathf.Clamp(audioSource.time + t, 0, audioSource.clip.length -1);
		}

	}
}
