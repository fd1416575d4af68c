/*
 * Stages a portal attack: portalGuns holds mainPortal at index 0 plus four instantiated portals
 * placed diagonally around the player. Shot shows all five with a scale animation, then waits for
 * it and for the start delay. For each round it fires one bullet per outer portal, waits
 * transportTime, shakes the main portal and hands the bullet to that portal. Afterwards the
 * portals shrink and are deactivated, while CancelShooting hides them at once.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyPortalGunTrigger : EnemyGunTrigger
    {
        public int round; //弾が転送される回数

        public BulletPortal portalGunPrefab;
        public BulletPortal mainPortal;

        public int range;

        public int mainGunDistance;

        public float portalExcludeRange;

        public float scaleAnimDuration;

        public AudioClip spawnPortalClip;
        public AudioClip despawnPortalClip;
        //弾の転送の時間
        public float transportTime;

        BulletPortal[] portalGuns;
        /// <summary>
        /// Must be one more than the number of entries in dirs, since portal i uses dirs[i - 1].
        /// </summary>
        readonly int portalNum = 5;

        Vector3[] dirs = new Vector3[]
        {
            new Vector3(1, 0, 1),
            new Vector3(-1, 0, 1),
            new Vector3(1, 0, -1),
            new Vector3(-1, 0, -1),
        };

        WaitForSeconds transportTimeWait;
        WaitForSeconds scaleAnimWait;

        protected override void Awake()
        {
            base.Awake();
            portalGuns = new BulletPortal[portalNum];
            portalGuns[0] = mainPortal;
            for (var i = 1; i < portalNum; i++)
            {
                // Instantiated without a parent, so these portals sit outside this object's
                // hierarchy.
                portalGuns[i] = Instantiate(portalGunPrefab);
                portalGuns[i].gameObject.SetActive(false);
            }
        }

        public override void CreateWait()
        {
            base.CreateWait();
            transportTimeWait = new WaitForSeconds(transportTime);
            scaleAnimWait = new WaitForSeconds(scaleAnimDuration);
        }

        Vector3 GetPortalPos(int index)
        {
            // The main portal always sits mainGunDistance units to the right of the trigger.
            if (index == 0)
            {
                return transform.position + Vector3.right * mainGunDistance;
            }
            var center = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position;
            var tmpRange = range;
            var pos = Vector3.zero;
            // Up to three tries push the portal outward: with range 3, the offsets are 3, 6 and 9
            // times the diagonal. Each is clamped inside the room with a 0.5 margin, and the first
            // point farther than portalExcludeRange from the trigger wins; otherwise the last
            // clamped point is used.
            for (var i = 0; i < 3; i++)
            {
                pos = SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPos(center + dirs[index - 1] * tmpRange, 0.5f);
                if (Vector3.Distance(pos, transform.position) > portalExcludeRange) return pos;
                tmpRange += range;
            }

            return pos;
        }

        protected override IEnumerator Shot()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(spawnPortalClip);
            //ポータルをアニメーション付きで表示する
            for (var i = 0; i < portalGuns.Length; i++)
            {
                portalGuns[i].gameObject.SetActive(true);
                portalGuns[i].transform.position = GetPortalPos(i);
                portalGuns[i].Anim(true, scaleAnimDuration);
            }

            // The show animation finishes before the charge delay starts.
            yield return scaleAnimWait;
            //チャージタイム

            //始める前に次の攻撃までの時間
            if (startDelayWait != null) yield return startDelayWait;
            if (chargeParticle != null) chargeParticle.gameObject.SetActive(false);

            //弾の生成、ループ
            for (var i = 0; i < round; i++)
            {
                for (var j = 1; j < portalGuns.Length; j++)
                {
                    CalcShotVector();
                    PlayMuzzleFlash();
                    PlayLightEffect();
                    var bullet = SpawnBullet();
                    var ep = bullet.GetComponent<EnemyProjectile>();
                    ep.bulletSpeed = bulletSpeed;
                    // Called without a ray offset argument.
                    ep.Shot();
                    //弾の転送の時間
                    yield return transportTimeWait;
                    mainPortal.Shake();
                    // The outer portal takes over the bullet fired from the muzzle, so each outer
                    // portal relaunches one bullet per round.
                    portalGuns[j].Shot(ep);
                    if (attackReaction != null) attackReaction.OnAttack(this);
                    // With round 2 and four outer portals, the loop fires 8 bullets, each costing
                    // transportTime plus any coolTime.
                    if (coolTimeWait != null) yield return coolTimeWait;
                }
            }

            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(despawnPortalClip);

            //ポータルを非表示にする
            foreach (var portal in portalGuns)
            {
                portal.Anim(false, scaleAnimDuration);
            }

            // Portals are deactivated only after the shrink animation.
            yield return scaleAnimWait;

            foreach (var portal in portalGuns)
            {
                portal.gameObject.SetActive(false);
            }

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }

        public override void CancelShooting()
        {
            base.CancelShooting();
            foreach (var portal in portalGuns)
            {
                portal.gameObject.SetActive(false);
            }
        }
    }
}
