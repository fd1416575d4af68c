/*
 * An asset that picks the entrance for the current stage number and virtual battle type.
 */
using UnityEngine;

namespace Alvimex
{
    public class VRBattleScriptableObject : ScriptableObject
    {
        public Entrance entranceLab;
        public Entrance entranceFactory;
        public Entrance entranceMagma;


        public Entrance GetEntrance()
        {
            int s = SingletonMonoBehaviour<GameManager>.Inst.StageNo;

            // Stage 0 against a strong virtual boss uses the magma entrance; otherwise stages 0
            // and 2 use the lab, stage 3 uses the factory, and every other stage uses magma.
            if (s == 0 && SingletonMonoBehaviour<GameManager>.Inst.VirtualBossBattleType == VirtualBossBattleType.Strong)
            {
                return entranceMagma;
            }

            if (s == 0 || s == 2)
            {
                return entranceLab;
            }

            if (s == 3)
            {
                return entranceFactory;
            }

            return entranceMagma;
        }
    }
}
