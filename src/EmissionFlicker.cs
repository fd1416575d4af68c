using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Flickers the emission of a renderer's material: every interval the emission colour is set
    /// to a random intensity between minIntensity and maxIntensity.
    /// </summary>
    public class EmissionFlicker : MonoBehaviour
    {
        [SerializeField] private Renderer rend;
        [SerializeField, ColorUsage(false, true)] private Color emissionColor = Color.white;
        [SerializeField] private float minIntensity = 0.5f;
        [SerializeField] private float maxIntensity = 1f;
        [SerializeField] private float interval = 0.05f;

        private float tmpTime;

        private void Update()
        {
            tmpTime -= Time.deltaTime;
            if (tmpTime > 0f)
            {
                return;
            }

            tmpTime = interval;
            SetColor(Random.Range(minIntensity, maxIntensity));
        }

        /// <summary>
        /// Sets the emission to emissionColor times intensity.
        /// </summary>
        public void SetColor(float intensity)
        {
            rend.material.SetColor(Consts.emissionColorId, emissionColor * intensity);
        }
    }
}
