/*
 * Pooled chakram that flies out along a direction and comes back to where it spawned. When it
 * returns it despawns and calls Trigger.ChakramBack. A melee hit parries it instead: the return
 * tween is killed and the chakram becomes a loose physics body that is despawned after one second.
 * Any other hit only plays the no-damage sound. OnSpawned resets the per-life state, and Duration
 * and Trigger must be set before Init.
 */
using UnityEngine;
using DG.Tweening;

namespace Alvimex
{
    public class Chakram : TargetObject
    {
        [SerializeField] SpriteRenderer sprite;
        [SerializeField] float defaultRotateSpeed;
        [SerializeField] float reach;
        [SerializeField] AudioClip noDamageClip;
        [SerializeField] AudioClip parryClip;
        [SerializeField] GameObject platformCol;
        /*** プロパティ ***/
        public float Duration { get; set; }
        public EnemyChakramTrigger Trigger { get; set; }

        EnemyProjectile projectile;
        Rigidbody rigid;
        float rotateSpeed;
        bool isParried;
        Tweener tweener;
        Vector3 startPos;
        protected override void Awake()
        {
            base.Awake();
            projectile = GetComponent<EnemyProjectile>();
            rigid = GetComponent<Rigidbody>();
        }
        protected override void OnSpawned(PathologicalGames.SpawnPool pool)
        {
            base.OnSpawned(pool);
            rigid.isKinematic = true;
            rotateSpeed = defaultRotateSpeed;
            isParried = false;
            sprite.color = Color.white;
            // The spawn position is kept as the return target, so the chakram comes back there
            // even if the thrower has moved.
            startPos = transform.position;
            platformCol.SetActive(false);
        }
        public void Init(Vector3 dir)
        {
            // Duration covers the outward leg and Duration/2 the return; with Duration 1 it
            // travels reach units out in 1 s and comes back in 0.5 s. Each leg's tweener is stored
            // so a parry can kill whichever leg is running.
            tweener = transform.DOMove(transform.position + dir * reach, Duration).SetEase(Ease.OutCubic).SetLink(gameObject, LinkBehaviour.KillOnDisable).OnComplete(() =>
            {
                tweener = transform.DOMove(startPos, Duration/2).SetEase(Ease.InSine).SetLink(gameObject, LinkBehaviour.KillOnDisable).OnComplete(() =>
                {
                    // KillOnDisable stops the tween if the object is disabled, and this check also
                    // keeps an inactive chakram from despawning or notifying the trigger twice.
                    if (gameObject.activeSelf)
                    {
                        pool.Despawn(transform);
                        Trigger.ChakramBack();
                    }
                });
            });
            projectile.Shot();
        }
        protected override void Update()
        {
            base.Update();
            sprite.transform.AddLocalEulerAnglesY(rotateSpeed * Time.deltaTime);
        }
        protected override void OnHit(HitInfo hitInfo)
        {
            base.OnHit(hitInfo);
            // After a parry, base hit handling still runs, but further hits neither parry again
            // nor play sounds.
            if (isParried) return;
            if (HasDamageSourceFlag(DamageSourceFlags.Melee))
            {
                tweener.Kill();
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(parryClip);
                projectile.DisableMoveAndRay();
                // The sprite keeps spinning after a parry, at a fifth of the speed.
                rotateSpeed /= 5;
                isParried = true;
                platformCol.SetActive(true);
                rigid.isKinematic = false;
                rigid.AddTorque(Vector3.one * 50);
                // Throws the chakram back along the reversed hit normal, turned by a random whole
                // angle from -30 to 29 degrees around up, at speed 20, and adds 20 upward. For
                // example, a normal of (0,0,1) with angle 0 gives a velocity of (0,20,-20).
                rigid.velocity = Quaternion.AngleAxis(UnityEngine.Random.Range(-30, 30), Vector3.up) * -hitInfo.normal * 20 + Vector3.up * 20;
                pool.Despawn(transform, 1);
                return;
            }
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(noDamageClip);
        }
        protected override bool IsEnableNoDamage()
        {
            return true;
        }
    }
}
