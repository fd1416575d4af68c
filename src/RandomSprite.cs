/*
 * On Awake, each entry gets a random sprite. The material at the same index replaces the
 * renderer's material when it exists and is not null, so materials may be shorter than sprites.
 */
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class RandomSpriteData
    {
        public SpriteRenderer target;
        public Sprite[] sprites;
        public Material[] materials;
    }

    public class RandomSprite : MonoBehaviour
    {
        [SerializeField]
        private RandomSpriteData[] data = null;

        private void Awake()
        {
            foreach (RandomSpriteData d in data)
            {
                int rand = Random.Range(0, d.sprites.Length);
                d.target.sprite = d.sprites[rand];

                if (rand < d.materials.Length &&
                    d.materials[rand] != null)
                {
                    d.target.material = d.materials[rand];
                }
            }
        }
    }
}
