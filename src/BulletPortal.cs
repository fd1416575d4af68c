/*
 * Places an enemy projectile at the portal's point on the default Y plane, turns it flat toward
 * the player, fires it and shakes the portal. Anim grows or shrinks the portal with DOTween tweens
 * linked to this object.
 */
using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
    // ボスが操作する弾を発射する穴。
    public class BulletPortal : MonoBehaviour
    {
        [SerializeField]
        private Transform main;

        public void Shot(EnemyProjectile p)
        {
            p.transform.position = Utils.GetCameraPoint(main.position, Consts.defaultYPlane);
            p.transform.forward = (PlayingManager.Inst.Player.center.GetXZPosition() - p.transform.GetXZPosition()).normalized;
            p.Shot();
            Shake();
        }
        public void Anim(bool toggle, float duration)
        {
            // When opening, scale is reset to zero first, so the grow tween starts from nothing
            // even if a close tween was cut off partway.
            if (toggle)
                main.transform.localScale = Vector3.zero;

            main.DOScale(toggle ? Vector3.one : Vector3.zero, duration).SetLink(gameObject);
        }
        public void Shake()
        {
            main.DOShakeScale(0.5f, 0.5f, 10, 90, true).SetLink(gameObject);
        }



    }
}
