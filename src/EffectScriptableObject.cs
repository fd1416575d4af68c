/*
 * Asset holding references to the player's special effect prefabs, plus EffectDefine entries for
 * moments such as healing, boss destruction, critical hits and buffs. It also holds an array of
 * item effect objects and the door open and close clips. EntranceAsset reads the door clips from
 * it through AssetManager.GetEffects.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// スフィアやバリアなどプレイヤーの特殊エフェクトを管理しているアセットです。
    /// </summary>
    public class EffectScriptableObject : ScriptableObject
    {
        public Transform damageCounterPrefab;
        public PlayerShieldKun shieldkunPrefab;
        public PlayerBitkun bitkunPrefab;
        public EffectDefine hpRecoveryBeforeBossEffect;
        public EffectDefine hpRecoveryGearEffect;
        public GameObject instantHpEffect;
        public EffectDefine enemyDestroyEffect;
        public Transform enmeyKillBulletPrefab;
        public EffectDefine criticalEffect;
        public EffectDefine bossDestoryEffect;
        public EffectDefine bossSmallExplosion;
        public EffectDefine bossLastExplosion;
        public EffectDefine luckyUpEfect;
        public EffectDefine barrierEffect;
        public EffectDefine gunCustomizeEffect;
        public EffectDefine multiEffectGetEffect;
        public GameObject powerUpUntilDamagedEffect;
        public EffectDefine powerUpUntilDamagedGetEffect;
        public GameObject reviveEffect;

        /// <summary>
        /// The ribbon has both a raw prefab and an EffectDefine, which adds sound and shake when
        /// played.
        /// </summary>
        public GameObject ribbonEffectPrefab;
        public EffectDefine ribbonEffect;

        // エフェクトオブジェクトの配列
        public GameObject[] itemEffects;

        // ドア
        public AudioClip doorOpenClip;
        public AudioClip doorCloseClip;
    }
}
