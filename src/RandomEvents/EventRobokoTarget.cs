/*
 * The Enemy that stands for the host. While it is alive, each hit fires DamageCallback, shows a
 * recovery effect, queues a recovery number for the damage and then passes the damage to ApplyHp.
 * On death it fires DeadCallback, marks the host dead for the stage and slides the skeleton away
 * from the hit.
 */
using Spine.Unity;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace Alvimex.RandomEvents
{
    public class EventRobokoTarget : Enemy
    {
        [SerializeField]
        RobokoHeadAndEye headDir;
        [SerializeField]
        EffectDefine recoveryEffect;
        [SerializeField]
        FukidashiPoint fukidashiPoint;

        public UnityAction DeadCallback { get; set; }
        public UnityAction DamageCallback { get; set; }

        void Init_Enter()
        {
        }

        void Dead_Enter()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            disableTotalDamageAdd = true;
            disableSumDamageInfo = true;
        }

        public void ToggleHeadDir(bool toggle)
        {
            if (IsDead()) return;
            if (toggle) headDir.Enable();
            else headDir.Disable();
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);
            FaceToPlayer();
            if (!IsDead())
            {
                DamageCallback?.Invoke();
                recoveryEffect.Play(hitInfo.pos, hitInfo.normal, 0.5f);
                damageInfoQueue.Enqueue(new DamageInfo { val = damage, isRecover = true });
                ApplyHp(damage);
            }
        }

        protected override void OnDead()
        {
            base.OnDead();
            headDir.Disable();
            DeadCallback?.Invoke();
            StageStatus.Current.isEventRobokoDead = true;
            // Faces away from the hit. Damage with x > 0 gives ScaleX -1, so dir = (3, 0, ±3),
            // with z pointing away from the player; otherwise ScaleX is 1 and dir = (-3, 0, 0).
            skAnim.skeleton.ScaleX = GetDamageDir().x > 0 ? -1 : 1;
            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            var dir = new Vector3(-skAnim.skeleton.ScaleX * 3, 0f, 0f);
            if(dir.x > 0)
            {
                if (player.transform.position.z > transform.position.z)
                    dir.z = -3f;
                else
                    dir.z = 3f;
            }
            skAnim.transform.DOMove(skAnim.transform.position + dir, 0.8f).SetEase(Ease.OutCubic).SetLink(gameObject);
            fukidashiPoint.ShowParallel("M_EventRobokoDead", Consts.fukidashiDuration);
            fukidashiPoint.IsLocked = true;
        }
    }
}
