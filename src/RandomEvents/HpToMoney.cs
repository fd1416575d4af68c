/*
 * An event in which the player breaks three shields in order, each with a row of coins behind it.
 * A shield breaks whenever the player dashes or loses instant HP. Awake moves the room center and
 * the host, builds the main prefab with its shields and coin rows, and hides scene objects at z >=
 * 0. OnTrigger removes the next shield and shows its line, finishing the event after the third.
 * Listening starts on enable and stops on disable.
 */
using UnityEngine;
using Spine.Unity;

namespace Alvimex.RandomEvents
{
    public class HpToMoney : EventRobokoContentBase, IObserver<PlayerEventData>
    {
        [SerializeField]
        protected SkeletonAnimation skAnim;
        [SerializeField]
        private string greeting;
        [SerializeField]
        private string[] damageTexts;
        [SerializeField]
        GameObject mainPrefab;
        [SerializeField]
        FukidashiPoint fukidashiPoint;
        [SerializeField]
        DamageShield damageShieldPrefab;
        [SerializeField]
        float distance;
        [SerializeField]
        int[] moneysLv1;
        [SerializeField]
        int[] moneysLv2;
        [SerializeField]
        GameObject moneyPrefab;
        [SerializeField]
        GameObject money10Prefab;
        [SerializeField]
        Transform objects;
        GameObject[] shields = new GameObject[3];

        int damageCount;
        GameObject main;

        protected override void Awake()
        {
            base.Awake();
            PlayingManager.Inst.Room.center = new Vector3(-8f, 0f, -2.5f);
            transform.parent.position = new Vector3(-3f, 0f, -9.4f);
            main = Instantiate(mainPrefab, new Vector3(0f, 0f, -4.8f), Quaternion.identity, PlayingManager.Inst.Room.transform);
            // Progress 0 uses the Lv1 counts and any other progress uses Lv2; both arrays need at
            // least three entries.
            int[] moneys = StageStatus.Current.stageProgress == 0 ? moneysLv1 : moneysLv2;
            for (int i = 0; i < 3; i++)
            {
                // Shield i sits at z offset 1 + distance * i, e.g. distance 4 gives 1, 5 and 9.
                var shield = Instantiate(damageShieldPrefab, main.transform.position + (Vector3.forward + Vector3.forward * distance * i), Quaternion.identity, main.transform);
                // Integer division centers the row on the shield: 5 coins give -2..2, and 4 coins
                // give -2 + 0.5, so -1.5..1.5 in steps of 1.
                float dist = -1 * moneys[i] / 2;
                if(moneys[i] % 2 == 0)
                {
                    dist += 0.5f;
                }
                for (int j = 0; j < moneys[i]; j++)
                {
                    // Row 0 uses the single-coin prefab and rows 1 and 2 use the 10-coin prefab;
                    // each row sits 2 units past its shield.
                    Instantiate(i == 0 ? moneyPrefab : money10Prefab, shield.transform.position + Vector3.forward * 2,
                        Quaternion.identity, main.transform).transform.AddPositionX(dist);
                    dist += 1f;
                }
                shields[i] = shield.gameObject;
            }
            if(objects != null)
            {
                foreach (Transform item in objects)
                {
                    if (item.position.z >= 0f) item.gameObject.SetActive(false);
                }
            }
        }

        void DamageFukidashi()
        {
            fukidashiPoint.ShowParallel(damageTexts[damageCount], Consts.fukidashiDuration);
        }

        bool IsFinished()
        {
            return damageCount == 3;
        }

        private void OnEnable()
        {
            KdSubject.AddListener(this);
            if (IsFinished())
                return;
            this.InvokeDelayFrame(1, () => fukidashiPoint.ShowParallel(greeting));
        }
        private void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }

        public virtual void OnTrigger(PlayerEventData eventData)
        {
            if (eventData.eventType == PlayerEventTypes.Dash || eventData.eventType == PlayerEventTypes.InstantHpDamaged)
            {
                // Capped at three, so events after finishing change nothing.
                if (damageCount >= 3) return;
                shields[damageCount].SetActive(false);
                DamageFukidashi();
                damageCount++;

                if (IsFinished())
                    FinishRobokoEvent();
            }
        }
    }
}
