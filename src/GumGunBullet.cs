/*
 * A bouncing gum bullet that moves only in the horizontal plane. On each hit, HitHook moves it to
 * the contact point and calls Bounce, which turns it and then either freezes it for a squash
 * animation run by Update or sends it straight on. Update also bounces it back when it drifts more
 * than outBounceRange beyond the room's corners. boundCount, shared by all of these paths, ends
 * the bullet once it reaches defaultBoundCount.
 */
using UnityEngine;

namespace Alvimex
{
    public class GumGunBullet : PlayerGunBullet
    {
        [SerializeField] private int defaultBoundCount = default;
        [SerializeField] private float boundDuration = default;
        [SerializeField] private AnimationCurve scaleCurve = default;
        [SerializeField] private float velocityUpMulti = 1.5f;
        [HeaderAttribute("VelocityUp")]
        [SerializeField] private EffectDefine velocityUpHitEffect = default;
        [SerializeField] private int velocityUpAddDamage = default;

        private float outBounceRange = 5f;
        private int boundCount = default;
        private EffectDefine normalHitEffect = default;
        private bool isBouncing = false;
        private bool hasVelocityUp = false;
        private float boundTmpTime = default;

        protected override void Awake()
        {
            base.Awake();

            // Caches the prefab's hit effect so that each Shot can switch between it and the
            // velocity-up effect.
            normalHitEffect = effectSet.normalEffect;
        }

        public override void Shot(Vector3 rayOffset)
        {
            boundCount = 0;
            isBouncing = false;

            hasVelocityUp = SkillImpl.IsBulletVelocityUpMode();
            effectSet.normalEffect = hasVelocityUp ? velocityUpHitEffect : normalHitEffect;
            if (hasVelocityUp)
            {
                baseDamage += velocityUpAddDamage;
                // Because the count starts two short of the limit, a velocity-up bullet survives
                // its first bounce and is removed on the second; for example, with a limit of 5 it
                // starts at 3, goes to 4, then to 5.
                boundCount = defaultBoundCount - 2;
                bulletSpeed *= velocityUpMulti;
            }

            // Drops the vertical part of the aim so the bullet travels flat.
            transform.forward = new Vector3(transform.forward.x, 0, transform.forward.z);
            base.Shot(rayOffset);
        }

        protected override void Update()
        {
            base.Update();

            if (!moveAndRayEnabled)
            {
                return;
            }

            // バウンド中
            if (isBouncing)
            {
                boundTmpTime += Time.deltaTime;
                // The curve is sampled at the elapsed fraction of boundDuration, running from 0 to
                // 1, and only the depth is squashed.
                transform.localScale = new Vector3(1, 1, scaleCurve.Evaluate(boundTmpTime / boundDuration));

                // バウンド終了
                if (boundTmpTime >= boundDuration)
                {
                    isBouncing = false;
                    transform.localScale = Vector3.one;

                    Velocity = transform.forward * bulletSpeed;
                }
            }
            // バウンドしてないときは外までいってないかチェック
            else
            {
                var room = PlayingManager.Inst.Room;
                // 右
                if (room.maxCorner.x + outBounceRange < transform.position.x)
                {
                    OutSideBounce(Vector3.left);
                }
                // 左
                else if (room.minCorner.x - outBounceRange > transform.position.x)
                {
                    OutSideBounce(Vector3.right);
                }
                // 手前
                else if (room.maxCorner.z + outBounceRange < transform.position.z)
                {
                    OutSideBounce(-Vector3.forward);
                }
                // 奥
                else if (room.minCorner.z - outBounceRange > transform.position.z)
                {
                    OutSideBounce(Vector3.forward);
                }
            }
        }

        protected override HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            if (type == HitPenetrateType.Can)
            {
                return type;
            }

            // バリアにあたったら壊す
            if (IsBarrierHit())
            {
                return HitPenetrateType.Cannot;
            }

            // 溜まるので、2まで到達したら1に
            if (hittedGameObjects.Count >= 2)
            {
                // Keeping only the current hitter stops the bullet from striking the object it
                // just bounced off again straight away, while other objects can be hit again.
                hittedGameObjects.Clear();
                hittedGameObjects[GetBulletHitterGameObject(hitInfo.hitter)] = true;
            }

            // A zero point gives no usable contact position, so the bullet stays where it is.
            if (hit.point != Vector3.zero)
            {
                transform.position = hit.point;
            }

            // バウンド
            Bounce(hit.normal);

            // 上限越えたら消滅
            if (boundCount >= defaultBoundCount)
            {
                return HitPenetrateType.Cannot;
            }
            else
            {
                return HitPenetrateType.Can;
            }
        }

        // 進化のシールドガイにあたっている
        private bool IsBarrierHit()
        {
            return hitInfo != null &&
                   hitInfo.hitter != null &&
                   hitInfo.hitter.targetBase is Enemy &&
                   hitInfo.hitter.targetBase.guardLevel == GuardLevels.NoPenetrate;
        }

        private void OutSideBounce(Vector3 normal)
        {
            // A wall bounce clears all hit records, so any target can be struck again.
            hittedGameObjects.Clear();

            Bounce(normal, false);

            if (boundCount >= defaultBoundCount)
            {
                Despawn();
            }
        }

        private void Bounce(Vector3 normal, bool needSquash = true)
        {
            // バウンド中はなにもしない
            if (isBouncing)
            {
                // Hits during a squash neither turn the bullet nor count toward the limit.
                return;
            }

            boundCount += 1;
            var dir = Vector3.Reflect(transform.forward, normal);
            // Flattening the reflected direction keeps the bullet on the horizontal plane, even
            // when the surface normal is slanted.
            dir.y = 0;
            transform.forward = dir;

            if (needSquash)
            {
                Velocity = Vector3.zero;
                isBouncing = true;
                boundTmpTime = 0;
            }
            else
            {
                Velocity = transform.forward * bulletSpeed;
            }
        }

        protected override bool Reflect()
        {
            // Turns off the base gun-bullet reflection; bouncing takes its place.
            return false;
        }

        public override bool IsNoHitStop()
        {
            return base.IsNoHitStop() || boundCount >= 1;
        }
    }
}
