/*
 * Runs the Ribbon skill. CheckAndPlay acts only while the player is at exactly 1 HP and owns the
 * skill. It then flashes the screen, plays speed lines and an attached ribbon effect, enables the
 * power-up look, and opens a window of the skill's fVal1 seconds. Update makes hits critical
 * during that window and tears the visuals down once it expires or HP leaves 1.
 */
using UnityEngine;

namespace Alvimex
{
    public class PlayerRibbon : MonoBehaviour
    {
        [SerializeField] private SpineCharacterEffect characterEffect;
        [SerializeField] private Color speedLineColor;
        [SerializeField] private float speedLineAlpha = 0.4f;
        
        private GameObject ribbonEffect;
        private float disableTime;

        private void Update()
        {
            if (PlayerStatus.Current == null)
            {
                return;
            }

            // Written every frame, so the flag turns false as soon as disableTime passes.
            PlayerStatus.Current.isAllCritical = Time.time < disableTime;
            if (ribbonEffect != null)
            {
                if (Time.time > disableTime || PlayerStatus.Current.Hp != 1)
                {
                    Destroy(ribbonEffect);
                    ribbonEffect = null;
                    disableTime = 0f;
                    characterEffect.DisablePowerUp();
                    // Speed lines are stopped here only on an HP change; on plain expiry they are
                    // left to the duration they were started with.
                    if (PlayerStatus.Current.Hp != 1)
                    {
                        GUIManager.Inst.StopSpeedLine();
                    }
                }
            }
        }

        public void CheckAndPlay()
        {
            if (PlayerStatus.Current == null || PlayerStatus.Current.Hp != 1 || !PlayerStatus.Current.HasSkill(SkillIds.Ribbon))
            {
                return;
            }

            float duration = SkillLoader.GetSkillSetting(SkillIds.Ribbon).fVal1;

            ScreenEffect.Inst.Flash(0.1f, 0f, 0.1f, new Color(1f, 0f, 0f, 0.1f));
            GUIManager.Inst.PlaySpeedLine(duration, speedLineAlpha, speedLineColor);
            AssetManager.GetEffects().ribbonEffect.Play();
            // Re-triggering replaces the previous ribbon object instead of stacking a second one.
            if (ribbonEffect != null)
            {
                Destroy(ribbonEffect);
            }
            ribbonEffect = Instantiate(AssetManager.GetEffects().ribbonEffectPrefab, transform.position, Quaternion.identity, transform);
            ribbonEffect.transform.localPosition = new Vector3(0, 0, 0.2f);
            characterEffect.EnablePowerUp();
            // At time 10 with fVal1 = 3, the critical window lasts until time 13.
            disableTime = Time.time + duration;
        }
    }
}
