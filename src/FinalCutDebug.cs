/*
 * A PlayingManager that runs early (order -100), forces the FinalCut stage type and disables the
 * listed objects before the base Awake runs.
 */
using UnityEngine;

namespace Alvimex
{
    [DefaultExecutionOrder(-100)]
    public class FinalCutDebug : PlayingManager
    {
        public GameObject[] offs;

        protected override void Awake()
        {
            SingletonMonoBehaviour<GameManager>.Inst.StageType = StageTypes.FinalCut;

            foreach(var off in offs)
            {
                off.SetActive(false);
            }

            base.Awake();
        }
    }
}
