/*
 * Grows the missile's shader scale near the end of its life. Expansion starts expandDuration
 * seconds before the HomingMissile's existDuration runs out and eases _ScaleMulti from 0 to
 * scaleMax on an InCubic curve. OnEnable resets the timer, flag and scale, so each enabling starts
 * fresh.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
	public class SplitMissileExpander : MonoBehaviour
	{
		[SerializeField]
		MeshRenderer mesh = default;
		[SerializeField]
		float scaleMax = default;
		[SerializeField]
		float expandDuration = default;

		int scaleId = Shader.PropertyToID("_ScaleMulti");

		bool isExpanding;
		float tmpTime;
		float startTime;

		void Awake()
		{
			// Computed once; with existDuration 5 and expandDuration 1, expansion starts 4 seconds
			// after enabling.
			startTime = this.GetComponent<HomingMissile>().existDuration - expandDuration;
		}

		void OnEnable()
		{
			this.transform.localScale = Vector3.one;
			this.tmpTime = 0;
			this.isExpanding = false;
			this.mesh.material.SetFloat(scaleId, 0);
		}

		void Update()
		{
			this.tmpTime += Time.deltaTime;
			if (this.IsExpandTiming())
			{
				this.StartCoroutine(this.Expand());
			}
		}

		/// <summary>
		/// isExpanding keeps Update from starting a second coroutine.
		/// </summary>
		bool IsExpandTiming() => this.tmpTime >= this.startTime && !this.isExpanding;

		IEnumerator Expand()
		{
			this.isExpanding = true;
			var t = 0.0f;

			while (t <= this.expandDuration)
			{
				t += Time.deltaTime;
				this.mesh.material.SetFloat(scaleId, Easings.Ease(0, this.scaleMax, t / this.expandDuration, DG.Tweening.Ease.InCubic));
				yield return null;
				while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
				{
					yield return null;
				}
			}
		}
	}
}
