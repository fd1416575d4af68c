/*
 * Grows a LineRenderer from from toward its authored second point over animDuration while widening
 * it, and optionally plays a sound once on Awake.
 */
using UnityEngine;
using DG.Tweening;

namespace Alvimex
{
    public class ExplosionWhiteLine : MonoBehaviour
    {
		[SerializeField]
		private float animDuration;
		[SerializeField]
		private AudioClip clip;
		[SerializeField]
		private bool isPlayClip;

        private LineRenderer lr;
		private Vector3 from, to;
		private float tmpTime;
		private float width;

        private void Awake()
        {
			if (isPlayClip) SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(clip);
			lr = GetComponent<LineRenderer>();
			to = lr.GetPosition(1);
			width = lr.widthMultiplier;
			lr.widthMultiplier = 0f;
        }

        private void Update()
        {
			tmpTime += Time.deltaTime;
			// from is never assigned, so it stays Vector3.zero; once tmpTime passes animDuration,
			// Lerp clamps the ratio, so the line and its width hold their end values.
			lr.SetPosition(1, Vector3.Lerp(from, to, tmpTime / animDuration));
			lr.widthMultiplier = Mathf.Lerp(0.2f, width, tmpTime / animDuration);
        }
	}
}
