using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Gun recoil on a bone: Recoil pushes the bone away from its rest position, and UpdateRecoil,
    /// called every frame, eases it back over the recoil duration.
    /// </summary>
    public class RecoilShake
    {
        private readonly Transform bone;
        private readonly Vector3 basePosition;
        private Vector3 offset;
        private float duration;
        private float tmpTime;

        public RecoilShake(Transform bone)
        {
            this.bone = bone;
            basePosition = bone.localPosition;
        }

        /// <summary>
        /// dir is the direction of the kick; power is its length.
        /// </summary>
        public void Recoil(Vector3 dir, float power, float duration)
        {
            offset = dir.normalized * power;
            // A skeleton mirrored by a negative x scale mirrors the local offset too.
            if (bone.parent != null && bone.parent.lossyScale.x < 0f)
            {
                offset.x = -offset.x;
            }
            this.duration = duration;
            tmpTime = 0f;
            bone.localPosition = basePosition + offset;
        }

        public void UpdateRecoil()
        {
            if (tmpTime >= duration)
            {
                return;
            }

            tmpTime += Time.deltaTime;
            float t = duration > 0f ? Mathf.Clamp01(tmpTime / duration) : 1f;
            bone.localPosition = basePosition + Vector3.Lerp(offset, Vector3.zero, t);
        }
    }
}
