/*
 * Spawns pooled coins and treasure boxes, and keeps a list of live coins so they can be sent
 * flying to the player. Boxes dropped in one frame without a fixed position are collected and laid
 * out in a row in LateUpdate, after which the list is emptied. System events drive the coins:
 * ExitRoom records the player position, EnterRoom moves live coins to keep their offset from the
 * player and makes them chase, and BattleRoomEnd starts a delayed chase and counts down the
 * luck-up reward. Coins leave the list through UnbindMoney.
 */
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex {

    public class DropItemSpawner : SingletonMonoBehaviour<DropItemSpawner>, IObserver<SystemEventData> {

        [SerializeField]
        private TreasureBox treasureBoxPrefab;

        [SerializeField]
        private Transform moneyPrefab;

        /// <summary>
        /// Coins from DropMoney(pos); entries can be destroyed or inactive, so every loop checks
        /// null and activeSelf.
        /// </summary>
        private List<DropMoney> dropMoneys = new List<DropMoney>(20);

        /// <summary>
        /// Boxes waiting for the row layout during the current frame.
        /// </summary>
        private List<Transform> treasures = new List<Transform>(2);
        private readonly float treasureDistance = 2.5f;

        [SerializeField]
        private float zOffset;

        /// <summary>
        /// LateUpdate runs after every Update, so all boxes dropped this frame are arranged
        /// together.
        /// </summary>
        void LateUpdate() {
            if (!isTreasureExist) {
                return;
            }

            SetTresuresPos();
            treasures.Clear();
            isTreasureExist = false;
        }

        /// <summary>
        /// Player position at the last ExitRoom, used to carry coin offsets into the next room.
        /// </summary>
        private Vector3 tmpPlayerPos;

        public void DropMoney(Vector3 pos, int num) {
            for (int i = 0; i < num; ++i) {
                DropMoney(pos);
            }
        }

        /// <summary>
        /// One coin by default; with the MeleeMoney skill and a kill flagged Knife it drops 2, and
        /// a null hitInfo stays at 1.
        /// </summary>
        public void DropMoneyOnKillEnemy(Vector3 pos, HitInfo hitInfo) {
            int num = 1;
            if (PlayerStatus.Current.HasSkill(SkillIds.MeleeMoney)) {
                bool killedByKnife = hitInfo != null && hitInfo.HasDamageFlag(DamageSourceFlags.Knife);
                if (killedByKnife) {
                    num += 1;
                }
            }
            DropMoney(pos, num);
        }

        public DropMoney DropMoney(Vector3 pos) {
            DropMoney dm = Pool.DropItem.Spawn(moneyPrefab, pos, Quaternion.identity, transform).GetComponent<DropMoney>();
            dm.EjectMoney();
            dropMoneys.Add(dm);
            return dm;
        }

        private bool isTreasureExist;

        /// <summary>
        /// The position is clamped into the room with y set to 0. A box hidden by a challenge is
        /// still returned, but it is neither laid out nor recorded as the room's treasure;
        /// isPosFixed skips only the row layout.
        /// </summary>
        public TreasureBox DropTreasureBox(Vector3 pos, TreasureType type, bool isPosFixed = false) {
            pos = PlayingManager.Inst.Room.ClampRoomPos(pos);
            pos.y = 0f;
            TreasureBox tb = Instantiate(treasureBoxPrefab, pos, Quaternion.identity, PlayingManager.Inst.Room.transform);
            if (TreasureType.Hp1 <= type && type <= TreasureType.Hp5) {
                if (Challenge.IsNoChoco()) {
                    tb.gameObject.SetActive(false);
                }
            }
            if (type == TreasureType.Gun) {
                if (Challenge.IsKnifeOnly()) {
                    tb.gameObject.SetActive(false);
                }
            }
            tb.SetType(type);
            if (!isPosFixed) {
                if (tb.gameObject.activeSelf) {
                    treasures.Add(tb.transform);
                    isTreasureExist = true;
                }
            }
            if (tb.gameObject.activeSelf) {
                // The room keeps the type of the latest active box, and TreasureBox.Open clears
                // the not-opened flag.
                PlayingManager.Inst.Room.ExistTreasureType = type;
                PlayingManager.Inst.Room.IsExistNotOpenedTreasure = true;
            }
            return tb;
        }

        public void UnbindMoney(DropMoney dm) {
            dropMoneys.Remove(dm);
        }

        public void StartChaseMoney(float delay = 0.25f) {
            foreach (DropMoney dm in dropMoneys) {
                if (dm != null && dm.gameObject.activeSelf) {
                    dm.ReserveChase(delay);
                }
            }
        }

        /// <summary>
        /// Only stage rooms are arranged, and the row is centred on the first box's x. For example,
        /// three boxes with the first at x = 4 give sp = 4 - 2.5*2/2 = 1.5, so the boxes land at x
        /// = 1.5, 4 and 6.5, with y 0 and z equal to the first box's z plus zOffset.
        /// </summary>
        protected void SetTresuresPos() {
            if (!(PlayingManager.Inst.Room is StageRoom)) {
                return;
            }
            if (treasures.Count == 0) {
                return;
            }
            Vector3 center = treasures[0].position;
            float sp = center.x - treasureDistance * (treasures.Count - 1) / 2f;
            for (int i = 0; i < treasures.Count; ++i) {
                treasures[i].position = new Vector3(sp + treasureDistance * i, 0f, center.z + zOffset);
            }
        }

        public virtual void OnTrigger(SystemEventData eventData) {
            if (eventData.eventType == SystemEventTypes.ExitRoom) {
                tmpPlayerPos = PlayingManager.Inst.Player.transform.position;
            } else if (eventData.eventType == SystemEventTypes.EnterRoom) {
                Vector3 pPos = PlayingManager.Inst.Player.transform.position;
                foreach (DropMoney dm in dropMoneys) {
                    if (dm == null || !dm.gameObject.activeSelf) {
                        continue;
                    }
                    // The new position is the player, plus Utils.GetInsideUnitCircle() scaled by
                    // 3, plus the coin's old offset from the exit position capped at length 10; a
                    // coin that was 15 units right of the exit point lands about 10 units right of
                    // the player.
                    dm.transform.position = pPos + Utils.GetInsideUnitCircle() * 3f + Vector3.ClampMagnitude(dm.transform.position - tmpPlayerPos, 10f);
                    dm.StartChase();
                }
            } else if (eventData.eventType == SystemEventTypes.BattleRoomEnd) {
                StartChaseMoney();
                // The counter drops by one per battle end, and the reward box drops only on the
                // call that takes it to 0. Boss rooms give Skill; otherwise HP 1 gives Hp3,
                // missing HP gives Hp2, one gun or fewer outside knife-only gives Gun, and
                // anything else gives a Money box set to 30 coins.
                if (StageStatus.Current.luckUpCount > 0) {
                    StageStatus.Current.luckUpCount--;
                    if (StageStatus.Current.luckUpCount == 0) {
                        bool isBossRoom = PlayingManager.Inst.Room is BossRoom;
                        AssetManager.GetEffects().luckyUpEfect.Play(PlayingManager.Inst.Player.floatingTextPos.position, Vector3.forward).transform.parent = PlayingManager.Inst.Player.transform;
                        Vector3 pos = PlayingManager.Inst.Room.center;
                        if (isBossRoom) {
                            DropTreasureBox(pos, TreasureType.Skill);
                        } else {
                            if (PlayerStatus.Current.Hp == 1) {
                                DropTreasureBox(pos, TreasureType.Hp3);
                            } else if (!PlayerStatus.Current.IsHpFull()) {
                                DropTreasureBox(pos, TreasureType.Hp2);
                            } else if (PlayerStatus.Current.OwnGuns.Count <= 1 && !Challenge.IsKnifeOnly()) {
                                DropTreasureBox(pos, TreasureType.Gun);
                            } else {
                                DropTreasureBox(pos, TreasureType.Money).SetMoney(30);
                            }
                        }
                    }
                }
            }
        }

        protected virtual void OnEnable() {
            KdSubject.AddListener<SystemEventData>(this);
        }

        protected virtual void OnDisable() {
            KdSubject.RemoveListener<SystemEventData>(this);

        }
    }

}
