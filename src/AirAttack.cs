using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// One air strike of the jumping mid-boss: it sweeps across the room along x from the side
    /// given by dir, then hides itself. Its hitters live on its children.
    /// </summary>
    public class AirAttack : MonoBehaviour
    {
        [SerializeField] private float startX = 30f;
        [SerializeField] private float speed = 30f;
        [SerializeField] private Transform view;
        [SerializeField] private AudioClip clip;

        /// <summary>
        /// Only one strike of a volley plays its sound.
        /// </summary>
        public bool IsMute { get; set; }

        private int dir;

        /// <summary>
        /// dir 1 flies toward +x starting from -startX; offsetX starts the strike further back, so
        /// strikes of one volley arrive one after another.
        /// </summary>
        public void Play(float offsetX, int dir)
        {
            this.dir = dir;
            transform.SetPositionX(-dir * (startX + offsetX));
            if (view != null)
            {
                view.SetLocalScaleX(dir);
            }
            gameObject.SetActive(true);
            if (!IsMute && clip != null)
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(clip);
            }
        }

        private void Update()
        {
            transform.AddPositionX(dir * speed * Time.deltaTime);
            if (transform.position.x * dir > startX)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
