/*
 * Builds a button for every skill except None, each toggling that skill on PlayerStatus. Awake
 * gives each button a Spine preview and adds empty RectTransforms after some skills. Refresh
 * colours owned skills red, others black, and sets localised names. Gaining a skill removes it
 * from SkillLoader's private static randomSkillIds by reflection and hides DropSkills now owned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex.KdDebug
{
    public class SkillDebugMenu : MonoBehaviour
    {
        [SerializeField]
        private Button buttonPrefab;
        [SerializeField]
        private Transform menuContent;
        /// <summary>
        /// Keyed by the skill's int value and filled in Awake; Refresh assumes every non-None skill
        /// has an entry.
        /// </summary>
        private Dictionary<int, Text> buttonTexts = new Dictionary<int, Text>();

        protected void Awake()
        {
            // Captured once, so click handlers act on the PlayerStatus current at Awake, while
            // Refresh reads PlayerStatus.Current anew.
            PlayerStatus ps = PlayerStatus.Current;

            foreach (SkillIds skillId in Enum.GetValues(typeof(SkillIds)))
            {
                if (skillId == SkillIds.None) continue;

                var b = Instantiate(buttonPrefab, menuContent);
                buttonTexts[(int) skillId] = b.GetComponentInChildren<Text>();

                SkillIds id = skillId;                
                b.onClick.AddListener(() =>
                {
                    if (!ps.HasSkill(id))
                    {
                        ps.GainSkill(id);
                        // Reflection reaches the private static list, and removing the id keeps a
                        // gained skill out of it.
                        FieldInfo field = typeof(SkillLoader).GetField("randomSkillIds", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
                        List<SkillIds> list = (List < SkillIds > ) field.GetValue(null);
                        list.Remove(id);
                        HideDropSkill();
                    }
                    else
                    {
                        // Removing a skill does not put its id back into randomSkillIds.
                        ps.RemoveSkill(id);
                    }

                    Refresh();

                });

                var graphic = b.GetComponentInChildren<SkeletonGraphic>();
                // Animation names must match the SkillIds names; played once, without looping, on
                // track 0.
                graphic.AnimationState.SetAnimation(0, skillId.ToString(), false);

                graphic.SetRectByMeshBounds();

                AddDummy(skillId);
            }

            Refresh();
        }
        private void AddDummy(SkillIds sid)
        {
            // Empty RectTransform children go under menuContent after the button, e.g. Revive gets
            // 4, WalkSpeedUp 2, and any unlisted skill 0.
            int dummyCount = 0;

            if(sid == SkillIds.Revive)
                dummyCount = 4;
            if(sid == SkillIds.WalkSpeedUp)
                dummyCount = 2;
            if (sid == SkillIds.BonusGenerator)
                dummyCount = 1;
            if (sid == SkillIds.EnemyKillExplode)
                dummyCount = 1;
            if (sid == SkillIds.MaxAmmoUp)
                dummyCount = 2;
            if (sid == SkillIds.Ribbon)
                dummyCount = 4;

            for (int i = 0; i < dummyCount;i++)
            {
                var b = new GameObject();
                var r = b.AddComponent<RectTransform>();
                b.transform.SetParent(menuContent);
            }
        }



        private void Refresh()
        {
            foreach (SkillIds skillId in Enum.GetValues(typeof(SkillIds)))
            {
                if (skillId == SkillIds.None) continue;

                if (PlayerStatus.Current.HasSkill(skillId))
                {
                    buttonTexts[(int)skillId].color = Color.red;
                }
                else
                {
                    buttonTexts[(int)skillId].color = Color.black;
                }

                //ボタン→スキル名表示
                buttonTexts[(int)skillId].text = LangManager.Inst.GetWord(skillId.ToString());
            }
        }

        /// <summary>
        /// Gains every missing skill, then resets SkillLoader's random state and hides the matching
        /// drops.
        /// </summary>
        public void GetAllSkill()
        {
            foreach(SkillIds skillId in Enum.GetValues(typeof(SkillIds)))
            {
                if (skillId == SkillIds.None) continue;

                if (!PlayerStatus.Current.HasSkill(skillId))
                {
                    PlayerStatus.Current.GainSkill(skillId);
                }
            }

            Refresh();
            SkillLoader.ResetRandom();
            HideDropSkill();
        }

        public void RemoveAllSkill()
        {

        }
        public void HideDropSkill()
        {
            // Includes inactive objects; only drops of owned skills are deactivated, and none are
            // reactivated here.
            DropSkill[] objs = FindObjectsByType<DropSkill>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (var obj in objs)
            {
                if (PlayerStatus.Current.HasSkill(obj.Id))
                {                    
                    obj.gameObject.SetActive(false);
                }
            }
        }

    }
}
