/*
 * Grows the flame hitbox along its local z-axis, from 0 to toScaleZ over toDuration. For example,
 * with toDuration 0.5 it reaches half length at 0.25 seconds, and Lerp clamps it at full length
 * after that. OnDisable resets the timer and scale, so the next enable starts again from zero.
 */
using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
    public class RobokoFlameThrowerDamageArea : MonoBehaviour
    {
        [SerializeField] private float toScaleZ;
        [SerializeField] private float toDuration;

        private float tmpTime;

        private void Awake()
        {
            transform.localScale = new Vector3(1, 1, 0);
        }

        private void Update()
        {
            tmpTime += Time.deltaTime;

            transform.localScale = new Vector3(1, 1, Mathf.Lerp(0, toScaleZ, tmpTime / toDuration));
        }

        private void OnDisable()
        {
            tmpTime = 0;
            transform.localScale = new Vector3(1, 1, 0);
        }
    }
}
