/*
 * Discarded gun that tumbles away and fades. Throw freezes the gun's Spine animation on one frame,
 * gives it a fresh copy of the override material, and pushes it opposite the aim with upward force
 * and spin. Update lowers that material's _Color alpha after fadeoutStartTime seconds and then
 * deactivates the object.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
    public class ThrownGun : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skAnim;
        [SerializeField] private float force;
        [SerializeField] private float torque;
        [SerializeField] private float upForce;
        [SerializeField] private float fadeSpeed;
        [SerializeField] private Rigidbody rigid;
        [SerializeField] private Material overrideMaterial;

        [SerializeField] private float fadeoutStartTime = 2f;
        
        private static readonly int colorId = Shader.PropertyToID("_Color");
        private float tmpTime;
        private Color c = Color.white;
        private Material material;

        public void Throw(GunIds id)
        {
            TrackEntry entry = skAnim.AnimationState.SetAnimation(0, GunLoader.ToString(id), false);
            // Time scale 0 with track time 100 shows one fixed frame instead of playing the clip.
            entry.TimeScale = 0;
            entry.TrackTime = 100;
            tmpTime = Time.time + fadeoutStartTime;

            Material srcMat = skAnim.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
            // A new material per throw keeps the alpha fade from reaching other objects that use
            // overrideMaterial.
            material = new Material(overrideMaterial);
            skAnim.CustomMaterialOverride[srcMat] = material;

            // Thrown backward relative to the aim direction.
            Vector3 dir = -PlayingManager.Inst.Player.Aim.AimVector;
            rigid.AddForce(dir * force + Vector3.up * upForce);
            rigid.AddTorque(Vector3.forward * torque);
        }

        private void Update()
        {
            if (tmpTime < Time.time)
            {
                c.a -= Time.deltaTime * fadeSpeed;
                material.SetColor(colorId, c);
                if (c.a <= 0f)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
