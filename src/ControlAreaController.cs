/*
 * Builds the control area: a start room that acts as a hub, four battle rooms and a boss room, all
 * sharing one EntranceAsset. Init must run first. It creates the rooms, gives each battle room its
 * reward and mid-boss data, makes the start room current and assigns each entrance its role.
 * EnterRoom then switches between the hub and a battle room. It keeps the last battle room in
 * tmpBattleRoomIndex so the hub knows which side to place the player on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvimex
{
    public class ControlAreaController : SingletonMonoBehaviour<ControlAreaController> {
        private readonly ControlAreaBattleRoom[] battleRooms = new ControlAreaBattleRoom[4];
        private ControlAreaStartRoom startRoom;
        private BossRoom bossRoom;

        /// <summary>
        /// EnterBossRoom stores this in tmpBattleRoomIndex, so a later return to the hub passes -1
        /// to ControlAreaStartRoom.EnterFromEntrance, which then places the player at entrance 0.
        /// </summary>
        private readonly int bossRoomIndex = -1;
        private ControlAreaRoomData[] roomDatas;
        private int tmpBattleRoomIndex;
        private EntranceAsset entranceAsset;

        public void Init(EntranceAsset entranceAsset, BossRoom bossRoom) {
            this.entranceAsset = entranceAsset;
            this.bossRoom = bossRoom;

            bossRoom.Init(new RoomData(bossRoom), entranceAsset);
            bossRoom.gameObject.SetActive(false);

            // The list holds exactly one reward type per battle room, and each room takes its
            // rewardType from it with PopRandom.
            var rewards = new List<ControlAreaRewardTypes>();
            rewards.Add(ControlAreaRewardTypes.Gear);
            rewards.Add(ControlAreaRewardTypes.Gun);
            rewards.Add(ControlAreaRewardTypes.Hp);
            rewards.Add(ControlAreaRewardTypes.Money);
            roomDatas = new ControlAreaRoomData[battleRooms.Length];
            for (int i = 0; i < battleRooms.Length; i++) {
                // Rooms 0 and 1 get dir 1, rooms 2 and 3 get dir 3, and the mid-boss id is the
                // room index cast to MidBossId.
                roomDatas[i] = new ControlAreaRoomData
                                   {
                                       roomIndex = i,
                                       id = (MidBossId)i,
                                       dir = i <= 1 ? 1 : 3,
                                       rewardType = rewards.PopRandom()
                                   };
                battleRooms[i] = MakeBattleRoom(i, entranceAsset, roomDatas[i]);
            }

            startRoom = (ControlAreaStartRoom)Instantiate(PlayingManager.Inst.DungeonAsset.startRoom, transform.parent);
            startRoom.Init(MakeStartRoomData(), entranceAsset);
            PlayingManager.Inst.Room = startRoom;

            // boss entrance
            (entranceAsset.entrances[0] as ControlAreaEntrance).IsBossEntrance = true;
            (entranceAsset.entrances[0] as ControlAreaEntrance).EnableEnrtanceCols();
            (entranceAsset.entrances[1] as ControlAreaEntrance).BattleRoomIndex = 0;
            (entranceAsset.entrances[2] as ControlAreaEntrance).EnableEnrtanceCols();
            (entranceAsset.entrances[3] as ControlAreaEntrance).BattleRoomIndex = 1;
            (entranceAsset.entrances[4] as ControlAreaEntrance).BattleRoomIndex = 2;
            (entranceAsset.entrances[5] as ControlAreaEntrance).BattleRoomIndex = 3;
            // Entrance 0 leads to the boss, and entrances 1, 3, 4 and 5 lead to battle rooms 0 to
            // 3, the same mapping as ControlAreaStartRoom.RoomIndexToEntrance. Entrances 0 to 5
            // must all be ControlAreaEntrance, or the as-casts above give null. The boss door is
            // shut at once with its sprite hidden.
            entranceAsset.entrances[0].CloseSoon();
            entranceAsset.entrances[0].ToggleVisibleDoor(false);
        }

        /// <summary>
        /// All six neighbor slots point back to this same data, so any neighbors[dir] lookup for
        /// dir 0 to 5 finds a non-null entry.
        /// </summary>
        private RoomData MakeStartRoomData() {
            var data = new RoomData(5, 5);
            data.neighbors = new RoomData[6];
            for (int i = 0; i < 6; i++) {
                data.neighbors[i] = data;
            }

            return data;
        }

        /// <summary>
        /// Every battle room comes from the first battleRooms prefab. Its RoomData links to itself
        /// only on the side the player enters from: 3 for even indices and 1 for odd ones, matching
        /// EnterRoom.
        /// </summary>
        private ControlAreaBattleRoom MakeBattleRoom(int index, EntranceAsset e, ControlAreaRoomData data) {
            var room = (ControlAreaBattleRoom)Instantiate(PlayingManager.Inst.DungeonAsset.battleRooms[0], transform.parent);
            var neighbor = new RoomData(5, 5);
            if (index % 2 == 0) {
                neighbor.neighbors[3] = neighbor;
            }
            else {
                neighbor.neighbors[1] = neighbor;
            }

            room.Init(index, neighbor, e, data);
            room.gameObject.SetActive(false);
            return room;
        }

        /// <summary>
        /// From the hub it enters battleRooms[to]; from anywhere else it returns to the hub and
        /// ignores to. Example: EnterRoom(2) enters room 2 from side 3 and records 2, and the next
        /// call returns with startRoom.EnterFromEntrance(2).
        /// </summary>
        public void EnterRoom(int to) {
            ExitPreRoom();
            if (PlayingManager.Inst.Room == startRoom) {
                PlayingManager.Inst.Room = battleRooms[to];
                battleRooms[to].gameObject.SetActive(true);
                battleRooms[to].EnterFromEntrance(to % 2 == 0 ? 3 : 1);
                tmpBattleRoomIndex = to;
            }
            else {
                PlayingManager.Inst.Room = startRoom;
                startRoom.gameObject.SetActive(true);
                startRoom.EnterFromEntrance(tmpBattleRoomIndex);
                if (IsClearAllRoom()) {
                    startRoom.UnLockBossDoor();
                }
            }

            KdSubject.Trigger(new SystemEventData(SystemEventTypes.EnterRoom, null));
        }

        /// <summary>
        /// This must run before PlayingManager.Inst.Room is reassigned, because it exits and
        /// deactivates whatever room is current, which must be a StageRoom.
        /// </summary>
        private void ExitPreRoom() {
            ((StageRoom)PlayingManager.Inst.Room).Exit(null);
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.ExitRoom, null));
            Pool.DespawnAllExceptItem();
            PlayingManager.Inst.Room.gameObject.SetActive(false);
        }

        public void EnterBossRoom() {
            ExitPreRoom();
            entranceAsset.entrances[0].ToggleVisibleDoor(true);
            tmpBattleRoomIndex = bossRoomIndex;
            bossRoom.gameObject.SetActive(true);
            entranceAsset.entrances[2].OpenSoon();
            PlayingManager.Inst.Room = bossRoom;
            bossRoom.EnterFromEntrance(2);
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.EnterRoom, null));
        }

        public int GetClearCount() {
            return roomDatas.Count(r => r.isCleared);
        }

        public bool IsClearAllRoom() {
            return roomDatas.All(r => r.isCleared);
        }

        /// <summary>
        /// This answers through IsEntered, so it turns true once the boss room is entered.
        /// </summary>
        public bool IsBossRoomCleared() {
            return bossRoom.IsEntered();
        }
    }
}
