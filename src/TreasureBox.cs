/*
 * A treasure chest whose timing comes from Spine animation events: SetType picks the animation,
 * Land plays sound and effect and enables the collider, UnLock plays the open sound, and Open
 * spawns the contents. Contents depend on type and rareType: HP pickups, a skill or gun with money
 * as the fallback, coins, or the boss bundle from AllDrop. Clip arrays are indexed by category (0
 * normal, 1 other, 2 boss). SetMoney and SetRare must be called before Open to take effect.
 */
using PathologicalGames;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Alvimex {

    public class TreasureBox : MonoBehaviour {

        [SerializeField]
        private SkeletonAnimation skAnim;
        [SerializeField]
        private DropHp hpPrefab;
        [SerializeField]
        private DropSkill skillPrefab;
        [SerializeField]
        private DropGun gunPrefab;

        [SerializeField]
        private EffectDefine landEffect;
        [SerializeField]
        private EffectDefine openEffect;

        [SerializeField]
        private AudioClip[] openClips;
        [SerializeField]
        private AudioClip[] landClips;
        [SerializeField]
        private AudioClip[] positiveClips;

        [SerializeField]
        private int moneyNum;

        /// <summary>
        /// Index 0 is the default; AllDrop also uses 1 and 2, so boss boxes need at least three
        /// points.
        /// </summary>
        [SerializeField]
        private Transform[] ejectPoints;

        [SerializeField]
        private Collider col;

        private TreasureType type;
        private RareTypes rareType;

        /// <summary>
        /// Awake runs during Instantiate, so the handler is attached before SetType starts the
        /// animation.
        /// </summary>
        private void Awake() {
            skAnim.AnimationState.Event += OnAnimationEvent;
        }

        public void SetType(TreasureType type) {
            this.type = type;
            if (type == TreasureType.Gun) {
                skAnim.AnimationState.SetAnimation(0, "Gun", false);
            } else if (type == TreasureType.Skill) {
                skAnim.AnimationState.SetAnimation(0, "Skill", false);
            } else if (type == TreasureType.BossReward) {
                skAnim.AnimationState.SetAnimation(0, "Boss", false);
            } else {
                skAnim.AnimationState.SetAnimation(0, "Normal", false);
            }

        }

        private void OnAnimationEvent(TrackEntry trackEntry, Spine.Event e) {
            string eventName = e.Data.Name;
            if (eventName == "Open") {
                Open();
            } else if (eventName == "Land") {
                Land();
                // The collider stays disabled until the box lands.
                col.enabled = true;
            } else if (eventName == "UnLock") {
                SoundManager.Inst.PlaySEForce(GetClip(openClips));
            }
        }

        private bool IsNormal() {
            // Every type whose value lies between Hp1 and Money counts as normal.
            return (TreasureType.Hp1 <= type && type <= TreasureType.Money);
        }

        /// <summary>
        /// Boss boxes read index 2, so each clip array needs three entries; Gun and Skill use index
        /// 1.
        /// </summary>
        private AudioClip GetClip(AudioClip[] clips) {
            if (IsNormal()) {
                return clips[0];
            } else if (type == TreasureType.BossReward) {
                return clips[2];
            } else {
                return clips[1];
            }
        }

        private void Land() {
            SoundManager.Inst.PlaySEForce(GetClip(landClips));
            GameObject vision = landEffect.Play(transform.position, Vector3.forward);
            if (!IsNormal()) {
                // Non-normal boxes get a flattened landing effect.
                vision.transform.localScale = new Vector3(1f, 0.5f, 0.75f);
            }
        }

        private void Open() {
            // Clears the flag that DropItemSpawner sets when the box is dropped.
            PlayingManager.Inst.Room.IsExistNotOpenedTreasure = false;
            SoundManager.Inst.PlaySEForce(GetClip(positiveClips));
            SoundManager.Inst.PlaySEForce(GetClip(openClips));
            var effect = openEffect.Play();
            switch (type) {
            case TreasureType.Hp1:
                DropHp(1);
                break;
            case TreasureType.Hp2:
                DropHp(2);
                break;
            case TreasureType.Hp3:
                DropHp(3);
                break;
            case TreasureType.Hp5:
                DropHp(5);
                break;
            case TreasureType.Skill:
                effect.transform.SetLocalPositionZ(-0.2f);
                // If no skill can be drawn, coins drop in its place.
                if (DropSkill(DropType.Stage) == null) {
                    MakeMoney();
                }
                break;
            case TreasureType.Gun:
                effect.transform.SetLocalPositionZ(-0.5f);
                if (DropGun(DropType.Stage) == null) {
                    MakeMoney();
                }
                break;
            case TreasureType.Money:
                MakeMoney();
                break;
            case TreasureType.BossReward:
                effect.transform.SetLocalPositionZ(-0.5f);
                AllDrop();
                break;
            }
        }

        public void SetRare(RareTypes type) {
            rareType = type;
        }

        /// <summary>
        /// Pickups are parented to the box's parent rather than the box.
        /// </summary>
        private DropHp DropHp(int hp, Transform ejectPoint = null) {
            if (ejectPoint == null) {
                ejectPoint = ejectPoints[0];
            }
            DropHp dh = Instantiate(hpPrefab, ejectPoint.position, Quaternion.identity, transform.parent);
            dh.SetHp(hp);
            dh.BindRoom();
            dh.Eject();
            return dh;
        }

        /// <summary>
        /// Low draws from rare 0-3, Normal from 4-5 and High from 6-9, and any other rareType uses
        /// the stage drop pool. A None result retries with dropType; if that also gives None, null
        /// is returned and the caller decides what to do.
        /// </summary>
        private DropSkill DropSkill(DropType dropType) {
            SkillIds id = SkillIds.None;
            if (rareType == RareTypes.Low) {
                id = SkillLoader.GetByRare(0, 3);
            } else if (rareType == RareTypes.High) {
                id = SkillLoader.GetByRare(6, 9);
            } else if (rareType == RareTypes.Normal) {
                id = SkillLoader.GetByRare(4, 5);
            } else {
                id = SkillLoader.GetDropOrRandomEventSkillId(dropType);
            }
            if (id == SkillIds.None) {
                id = SkillLoader.GetDropOrRandomEventSkillId(dropType);
                if (id == SkillIds.None) {
                    return null;
                }
            }
            DropSkill ds = Instantiate(skillPrefab, ejectPoints[0].position, Quaternion.identity, transform.parent);
            ds.Init(id);
            ds.BindRoom();
            ds.Eject();
            return ds;
        }

        private DropGun DropGun(DropType dropType) {
            GunIds id = GunIds.None;
            if (rareType == RareTypes.Low) {
                id = GunLoader.GetByRare(0, 3);
            } else if (rareType == RareTypes.High) {
                id = GunLoader.GetByRare(6, 9);
            } else if (rareType == RareTypes.Normal) {
                id = GunLoader.GetByRare(4, 5);
            } else {
                id = GunLoader.GetRandomGunId(DropType.Stage);
            }
            if (id == GunIds.None) {
                id = GunLoader.GetRandomGunId(dropType);
                if (id == GunIds.None) {
                    return null;
                }
            }
            DropGun dg = Instantiate(gunPrefab, ejectPoints[0].position, Quaternion.identity, transform.parent);
            dg.Init(id);
            dg.BindRoom();
            dg.Eject();
            return dg;
        }

        private void AllDrop() {
            // The boss bundle is 2 HP (3 with the bonus, none under no-choco), a gun or a skill
            // under knife-only, and a coin batch from point 2, doubled with BossMoney; easy mode
            // adds 1 HP and another batch.
            int hp = StageStatus.Current.expBonusHpPlusBossTreasure ? 3 : 2;
            if (!Challenge.IsNoChoco()) {
                var hd = DropHp(hp, ejectPoints[1]);
                // DropHp has already ejected the pickup, so only x is replaced and the ejected y
                // and z are kept.
                SetVelocityBossDrop(hd, -3);
            }

            if (Challenge.IsKnifeOnly()) {
                DropSkill(DropType.Boss);
            } else {
                DropGun(DropType.Boss);
            }

            MakeMoney(ejectPoints[2], true);
            if (PlayerStatus.Current.HasSkill(SkillIds.BossMoney)) {
                MakeMoney(ejectPoints[2]);
            }

            if (GameManager.Inst.IsEasy()) {
                if (!Challenge.IsNoChoco()) {
                    var hd = DropHp(1, ejectPoints[2]);
                    SetVelocityBossDrop(hd, 3f);
                }
                MakeMoney(ejectPoints[2], true);
            }
        }

        private void SetVelocityBossDrop(DropItem d, float x) {
            if (d == null) {
                return;
            }

            var rb = d.GetComponent<Rigidbody>();
            var v = rb.velocity;
            v.x = x;
            rb.velocity = v;
        }

        /// <summary>
        /// -1 means "use moneyNum"; SetMoney(30) gives 30 coins instead. The value persists, so
        /// each MakeMoney call in AllDrop drops the same count.
        /// </summary>
        private int money = -1;

        public void SetMoney(int money) {
            this.money = money;
        }

        private void MakeMoney(Transform ejectPoint = null, bool isBoss = false) {
            if (ejectPoint == null) {
                ejectPoint = ejectPoints[0];
            }
            if (money == -1) {
                money = moneyNum;
            }
            for (int i = 0; i < money; ++i) {
                var dm = DropItemSpawner.Inst.DropMoney(ejectPoint.position);
                if (isBoss) {
                    SetVelocityBossMoney(dm);
                }
                // Every coin homes in on the player 1.5 seconds after it is ejected.
                dm.ReserveChase(1.5f);
            }
        }

        private void SetVelocityBossMoney(DropItem d) {
            if (d == null) {
                return;
            }

            var rb = d.GetComponent<Rigidbody>();
            // Replaces the whole ejection velocity with x 1-5, y 3-5 and z -5 to -2, scattering
            // boss coins one way.
            rb.velocity = new Vector3(Random.Range(1f, 5f), Random.Range(3f, 5f), Random.Range(-5f, -2f));
        }


    }




}
