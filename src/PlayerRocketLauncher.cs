/*
 * Rocket that can itself be shot down. It starts its flame particles flameStartTime seconds after
 * each enable. On death it plays its explosion damage area before the base death handling.
 */
using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    public class PlayerRocketLauncher : TargetObject
    {
        [SerializeField] private ParticleSystem flame;
        [SerializeField] private float flameStartTime;
        private PlayerGunBulletExplosion bulletExplosion;
        private float tmpTime;
        
        protected override void Awake()
        {
            base.Awake();
            bulletExplosion = GetComponent<PlayerGunBulletExplosion>();
        }

        protected override void Update()
        {
            base.Update();
            tmpTime += Time.deltaTime;
            if (tmpTime >= flameStartTime && !flame.isPlaying)
            {
                flame.Play();
            }
        }

        protected override void OnDead()
        {
            bulletExplosion.PlayDamageArea();
            base.OnDead();
        }

        private void OnEnable()
        {
            // Resetting on each enable restarts the flame delay when the object is reused.
            tmpTime = 0f;
        }
    }
}
