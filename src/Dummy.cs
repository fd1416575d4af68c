/*
 * A training target that reacts to hits and, once the total damage reaches shotStartHp, jumps and
 * fires, at most once every shotCooldown seconds. After it dies it revives once reviveTime has
 * passed, unless SetNoReviveMode was called. Spine events drive the rest: "Land" fires the gun and
 * goes back to idle, "ReviveJump" plays a sound, and "ReviveLand" calls Revive, after which
 * Revive_Enter returns to Idle. OnEvent is subscribed in Init_Enter.
 */
using UnityEngine;

namespace Alvimex
{
    public class Dummy : Enemy
    {
        [SerializeField] private EffectDefine landEffect;
        [SerializeField] private EffectDefine reviveEffect;
        [SerializeField] private EnemyGunTrigger gunTrigger;
        [SerializeField] private int shotStartHp;
        [SerializeField] private float shotCooldown;
        [SerializeField] private float reviveTime;
        [SerializeField] private bool isLeft;
        [SerializeField] private AudioClip reviveBeepClip;
        [SerializeField] private AudioClip reviveJumpClip;

        private bool isRevived, isNoReviveMode;
        private int damaged;
        private float nextShotTime;
        private float reviveTmpTime;

        private void Init_Enter()
        {
            // Turns off enableOutRangeKill for this target.
            enableOutRangeKill = false;
            if (isLeft)
                Face(-1);
            skAnim.AnimationState.Event += OnEvent;
            fsm.ChangeState(EnemyStates.Idle);
        }

        private void Idle_Enter()
        {
            SetIdleMotion();
        }

        private void SetIdleMotion()
        {
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
        }

        public void SetNoReviveMode()
        {
            isNoReviveMode = true;
        }

        private void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "Land")
            {
                landEffect.Play(transform.position, Vector3.forward);
                gunTrigger.StartShot();
                SetIdleMotion();
            }
            else if (e.Data.Name == "ReviveLand")
            {
                reviveEffect.Play(transform.position, Vector3.forward);
                Revive();
                CharacterEffect.ResetOrangeFlash();
            }
            else if (e.Data.Name == "ReviveJump")
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(reviveJumpClip);
            }
        }

        private void Dead_Enter()
        {
            reviveTmpTime = 0;
            isRevived = false;
            // Flips the skeleton to face the player before "Dead" plays.
            skAnim.skeleton.ScaleX = player.transform.position.x > transform.position.x ? 1 : -1;
            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
        }

        private void Dead_Update()
        {
            if (isNoReviveMode)
                return;
            reviveTmpTime += Time.deltaTime;
            // isRevived makes the beep and the "Revive" animation start only once per death. The
            // actual revival happens later, at the animation's "ReviveLand" event.
            if (!isRevived && reviveTmpTime >= reviveTime)
            {
                isRevived = true;
                CharacterEffect.ClearDark();
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(reviveBeepClip);
                skAnim.AnimationState.SetAnimation(0, "Revive", false);
            }
        }

        private void Revive_Enter()
        {
            fsm.ChangeState(EnemyStates.Idle);
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);
            // damaged is never reset, so after the first jump every later hit that comes after the
            // cooldown makes the target jump again.
            damaged += damage;
            // Picks "_R" when the hit's x direction matches the facing side (left-facing with x <
            // 0, or right-facing with x > 0) and "_L" otherwise. For example, a right-facing dummy
            // hit with x = 1 plays "Hit_R".
            string subMotion = (isLeft && GetDamageDir().x < 0 || !isLeft && GetDamageDir().x > 0) ? "_R" : "_L";
            string motion = "Hit";
            if (HasDamageSourceFlag(DamageSourceFlags.Knife))
            {
                motion = "KnifeHit";
            }
            else if (damaged >= shotStartHp && Time.time >= nextShotTime)
            {
                skAnim.AnimationState.SetAnimation(0, "Jump", false);
                nextShotTime = shotCooldown + Time.time;
                return;
            }
            skAnim.AnimationState.SetAnimation(1, motion + subMotion, false);
        }
    }
}
