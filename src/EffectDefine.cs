/*
 * Bundles a sound, an effect object and a camera shake so one Play call fires all three. The
 * effect field can hold a prefab asset, which is spawned from the effect pool at the given
 * position and normal. It can also hold an object already placed in a scene, which is activated in
 * place, and Stop deactivates that field's object.
 */
using System;
using UnityEngine;

namespace Alvimex
{
    [Serializable]
    public class EffectDefine
    {
        public AudioClip audio;
        public GameObject effect;
        public ShakeType shakeType;
        public bool IsMute { get; set; }
        
        public bool IsOneShotSE { get; set; }
        
        public GameObject Play()
        {
            return Play(Vector3.zero, Vector3.zero);
        }

        public GameObject Play(Vector3 pos, Vector3 normal, float volume = 1f, float pitch = 1f)
        {
            // One-shot playback takes priority and ignores IsMute, volume and pitch.
            if (IsOneShotSE)
            {
                SoundManager.Inst.PlayOneShot(audio);
            }
            else if (IsMute == false)
            {
                SoundManager.Inst.PlaySE(audio, volume,pitch);
            }

            GameObject obj = null;

            // A prefab asset that sits in no loaded scene has a null scene name, which tells a
            // poolable prefab apart from a scene instance.
            if (effect != null && effect.scene.name == null)
            {
                // With the parameterless Play, both position and normal are zero, so the spawn
                // sits at the origin.
                obj = Pool.Effects.Spawn(effect, pos, Quaternion.LookRotation(normal)).gameObject;
            }
            else if(effect != null)
            {
                effect.SetActive(true);

                //パーティクルが登録されている場合はOnなるときに自動再生されるわけではないので開始させる。
                if (effect.TryGetComponent(out ParticleSystem ps))
                {
                    ps.Play();
                }
                obj = effect;
            }
            
            // The shake runs even when no sound or effect played.
            if (shakeType != ShakeType.None)
            {
                CameraManager.Inst.Shake(shakeType);
            }

            return obj;
        }

        public void Stop()
        {
            // Acts on the effect field itself, not on any copy returned by Play.
            effect.SetActive(false);
        }
    }
}
