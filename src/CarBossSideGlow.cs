/*
 * Fades a material shared by two sprites up to its starting _Power and back to zero each time
 * ShowGlow is called.
 */
using UnityEngine;

namespace Alvimex
{
    public class CarBossSideGlow : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer[] srs;
        [SerializeField] private float glowSpeed;
        public bool isLeft;

        private Material material;
        private float maxGlow;
        private float glow;
        private int dir;

        private void Awake()
        {
            material = srs[0].material;
            // Both sprites share one material, so a single _Power value drives both.
            srs[1].material = material;
            maxGlow = material.GetFloat("_Power");
            material.SetFloat("_Power", 0);
        }

        void Update()
        {
            if (dir == 0) return;
            // Rises at glowSpeed per second, turns down at maxGlow and stops at 0; ShowGlow during
            // a fade turns it back upward.
            glow = Mathf.Clamp(glow + dir * Time.deltaTime * glowSpeed, 0, maxGlow);
            if (glow <= 0) dir = 0;
            else if (glow >= maxGlow) dir = -1;

            material.SetFloat("_Power", glow);
        }

        public void ShowGlow()
        {
            dir = 1;
        }
    }
}
