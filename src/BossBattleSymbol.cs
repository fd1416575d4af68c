/*
 * Turns a boss-battle symbol into a specific main or mid boss, and starts that battle when the
 * player uses it. Init takes the boss id and the strong flag. From them it picks the character
 * sprite, the name key, the balloon height, the materials and the effect. OnHit and OnUnHit show
 * and hide the name balloon on fukidashiPoint. ExecuteImpl records the first VR battle, sets
 * GameManager for a VR boss stage and loads "Stage". Init must run before the other methods,
 * because they read the bossId, isStrong and strId fields that it sets.
 */
using UnityEngine;

namespace Alvimex
{
    public class BossBattleSymbol : PlayerEvent
    {
        [SerializeField] private AudioClip startClip;
        [SerializeField] private SpriteRenderer charaSR;
        [SerializeField] private SpriteRenderer cylinderSR;
        /// <summary>
        /// Sprites come in pairs per boss: index bossId * 2 is the normal sprite and bossId * 2 + 1
        /// is the strong one. For example, strong boss 3 uses index 7.
        /// </summary>
        [SerializeField] private Sprite[] bossSprites;      // _a～i、_aAdv～iAdv
        [SerializeField] private Sprite[] midBossSprites;   // 20～1(逆順)
        [SerializeField] private GameObject normalEffect;
        [SerializeField] private GameObject strongEffect;
        [SerializeField] private Color strongColor;
        [SerializeField] private Material cylinderStrongMaterial;
        [SerializeField] private Material charSRMaterial;
        [SerializeField] private Material charaSRStrongMaterial;
        /// <summary>
        /// Indices 0 to 5 hold the main bosses' offsets. Mid bosses follow from index 6, at 6 +
        /// (bossId - 20), so boss 22 reads index 8.
        /// </summary>
        [SerializeField] private float[] fukidashiPointYOffset; // charaSpriteを見て調整

        private static readonly int uniqueNumberId = Shader.PropertyToID("_UniqueNumber");

        private int bossId;
        private bool isStrong;
        private string strId;

        // シンボルにキャラを被せる
        public void Init(int bossId, bool isStrong, bool isActive)
        {
            this.bossId = bossId;
            this.isStrong = isStrong;

            // An inactive symbol only disables this component and blacks out the cylinder
            // emission. Its sprite, materials, effects and strId are left as they are.
            if (!isActive)
            {
                enabled = false;
                cylinderSR.material.SetColor(Consts.emissionColorId, Color.black);
                return;
            }

            var yOffset = 0f;
            // Ids 0 to 5 are main bosses. Higher ids are handled as mid bosses numbered from 20,
            // so bossId - 20 must index into midBossSprites.
            if (bossId <= 5)
            {
                yOffset = fukidashiPointYOffset[bossId];
                charaSR.sprite = bossSprites[bossId * 2 + (isStrong ? 1 : 0)];

                // ノーマルボス名 or 最強ボス名
                strId = "Boss" + bossId + (isStrong ? "Adv" : "") + "_Name";
            }
            else
            {
                yOffset = fukidashiPointYOffset[6 + (bossId - 20)];
                charaSR.sprite = midBossSprites[bossId - 20];
                strId = "MidBoss";   // ミッドボス名
            }

            // Takes the top edge of the sprite's world bounds (center.y + extents.y) and lowers it
            // by the per-character offset.
            var posY = charaSR.bounds.extents.y + charaSR.bounds.center.y - yOffset;
            fukidashiPoint.transform.localPosition = new Vector3(0f, posY, posY);
            // The renderer's material property returns a per-renderer instance, so the random
            // value set next affects only this symbol.
            charaSR.material = isStrong ? charaSRStrongMaterial : charSRMaterial;
            charaSR.material.SetFloat(uniqueNumberId, Random.Range(0f, 10000f)); // ユニークな揺らぎ(数値はわりと適当)
            if (isStrong)
            {
                charaSR.color = strongColor;
                cylinderSR.material = cylinderStrongMaterial;
            }

            // Exactly one of the two effects is left active.
            normalEffect.SetActive(!isStrong);
            strongEffect.SetActive(isStrong);
        }

        public override void OnHit()
        {
            base.OnHit();
            fukidashiPoint.ShowParallel(strId);
        }

        public override void OnUnHit()
        {
            base.OnUnHit();
            fukidashiPoint.Hide();
        }

        protected override void ExecuteImpl()
        {
            // The save is written only the first time, not on every battle start.
            if (!SaveManager.Inst.Game.hasPlayedVRBattle)
            {
                SaveManager.Inst.Game.hasPlayedVRBattle = true;
                SaveManager.Inst.Save();
            }

            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(startClip);

            // ボス戦スタート！
            SingletonMonoBehaviour<GameManager>.Inst.VirtualBossBattleType = isStrong
                ? VirtualBossBattleType.Strong : VirtualBossBattleType.Normal;
            // The raw bossId is passed on, so mid bosses reach GameManager as 20 and up.
            SingletonMonoBehaviour<GameManager>.Inst.StageNo = bossId;
            SingletonMonoBehaviour<GameManager>.Inst.StageType = StageTypes.VrBoss;
            SingletonMonoBehaviour<TransitionManager>.Inst.LoadLevel("Stage");
        }
    }
}
