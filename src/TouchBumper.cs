/*
 * Pushes the player away from baseTransform on trigger contact, at most once per cooldown. Enter
 * and stay both call Bump, which checks enabled, cooldown and for a Player component, then applies
 * an impact, plays an effect and calls volcano.Bump.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 触るとプレイヤーが弾かれる
    /// </summary>
    public class TouchBumper : MonoBehaviour
    {
        [SerializeField] private EffectDefine effect;
        [SerializeField] private Transform baseTransform;
        [SerializeField] private float force;

        /// <summary>
        /// どれくらいの間隔でプレイヤーが弾かれるか
        /// </summary>
        [SerializeField] private float cooldown;
        [SerializeField] private Volcano volcano;

        private float coolTime;

        private void Update()
        {
            // The cooldown counts down each frame; any value at or below zero means ready.
            if (coolTime > 0f)
            {
                coolTime -= Time.deltaTime;
            }
        }

        #region UnityMethod
        private void OnTriggerEnter(Collider other)
        {
            Bump(other);
        }

        /// <summary>
        /// Stay bumps a player who is still inside when the cooldown ends; Unity sends trigger
        /// messages even to disabled components, hence the enabled check in Bump.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            Bump(other);
        }
        #endregion

        /// <summary>
        /// 突き飛ばす
        /// </summary>
        /// <param name="other"></param>
        private void Bump(Collider other)
        {
            //無効な状態だったら何もしない
            if (!enabled) return;
            //クールタイムが過ぎていなかったら発動しない
            if (coolTime > 0f) return;
            //プレイヤではなかったら何もしない
            if (!other.TryGetComponent<Player>(out var player)) return;

            //弾かれるのが頻繁に起きないようクールを入れる
            coolTime = cooldown;
            // The push follows the horizontal offset from baseTransform to the player. It is
            // passed unnormalized, so its length depends on how far apart the two are.
            var dir = player.transform.GetXZPosition() - baseTransform.GetXZPosition();
            player.Controller.Impact(dir, force);
            effect.Play(player.center.position, transform.forward);
            volcano.Bump();
        }
    }
}
