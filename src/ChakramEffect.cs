/*
 * Decorative ring of chakramNum chakram sprites spread evenly around the up axis. Each one spins,
 * all move out from minDistance to maxDistance with an OutCubic ease over duration, and the whole
 * ring turns. Play resets and shows every sprite. Each Shot call hides one alternating half: the
 * first hides even indices, the second hides odd ones and turns the effect off.
 */
using UnityEngine;
using DG.Tweening;

namespace Alvimex
{
    public class ChakramEffect : MonoBehaviour
    {
        [SerializeField] Transform chakram;
        [SerializeField] int chakramNum;
        [SerializeField] float duration;
        [SerializeField] float allRotateSpeed;
        [SerializeField] float chakramRotateSpeed;
        [SerializeField] float maxDistance;
        [SerializeField] float minDistance;
        [SerializeField] AudioClip clip;
        private Transform[] chakrams;
        float tmpTime;
        int shotCount = 0;
        private void Awake()
        {
            chakrams = new Transform[chakramNum];
            // This is integer division, so with 5 chakrams the step is 72 degrees, but with 7 it
            // is 51 and leaves a 3-degree larger gap at the end.
            var angle = 360 / chakramNum;
            for (int i = 0; i < chakramNum; i++)
            {
                if (i == 0)
                {
                    // Slot 0 reuses the serialized chakram, and the other slots are clones
                    // parented to this object, so the total shown equals chakramNum.
                    chakrams[i] = chakram;
                }
                else
                {
                    chakrams[i] = Instantiate(chakram, transform);
                }
                chakrams[i].Rotate(Vector3.up, angle * i);
            }
        }
        void Update()
        {
            tmpTime += Time.deltaTime;
            for (int i = 0; i < chakrams.Length; i++)
            {
                chakrams[i].GetChild(0).Rotate(Vector3.up, chakramRotateSpeed * Time.deltaTime, Space.World);
                // The radius comes from the elapsed fraction tmpTime/duration, so every chakram
                // moves outward together along its own forward.
                chakrams[i].localPosition = chakrams[i].forward * Easings.Ease(minDistance, maxDistance, tmpTime / duration, Ease.OutCubic);
            }
            transform.Rotate(Vector3.up, allRotateSpeed * Time.deltaTime, Space.World);
        }
        public void Shot()
        {
            for (int i = 0; i < chakrams.Length; i++)
            {
                // When shotCount is 0, indices 0, 2, 4 and so on are hidden. When it is 1, indices
                // 1, 3 and so on are hidden.
                if (i % 2 == shotCount)
                {
                    chakrams[i].gameObject.SetActive(false);
                }
            }
            shotCount++;
            if (shotCount == 2)
            {
                gameObject.SetActive(false);
            }
        }
        public void Play()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(clip);
            gameObject.SetActive(true);
            shotCount = 0;
            tmpTime = 0;
            foreach (var c in chakrams)
            {
                c.gameObject.SetActive(true);
            }
            // Calling Update right away places the chakrams from tmpTime 0 in this frame, instead
            // of leaving them where the last play ended.
            Update();
        }
    }
}
