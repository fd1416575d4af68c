using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Runs the arena stage: a line of arenas picked one step at a time. Each step's three doors
    /// (north, east, west) show the arenas of one ArenaSet slot; walking through one moves to that
    /// arena, and the last slot leads to the boss.
    /// </summary>
    public class ArenaController : SingletonMonoBehaviour<ArenaController>,
        IObserver<SystemEventData>, IObserver<PlayerEventData>
    {
        [SerializeField] private int arenaNum = 7;
        [SerializeField] private int speedBonusHpTime = 30;
        [SerializeField] private int speedBonusMoneyTime = 30;

        /// <summary>
        /// The changes of the stat and penalty arenas, for their battle.
        /// </summary>
        [SerializeField] private float gunUpCooldownMulti = 0.5f;
        [SerializeField] private int knifeUpDamageAdd = 10;
        [SerializeField] private float moveUpSpeedMulti = 1.5f;
        [SerializeField] private int dashUpCount = 1;
        [SerializeField] private int damageHalfPercent = 50;
        [SerializeField] private float gunDownCooldownMulti = 2f;
        [SerializeField] private int knifeDownDamageAdd = -10;

        /// <summary>
        /// Time limit in seconds of the speed bonus arenas, indexed by the ArenaIds value.
        /// </summary>
        public int[] speedTimes;

        /// <summary>
        /// Entrance slots that show the next arenas; each one's place in this list is the index
        /// into an ArenaSet entry (0 is the main, north door).
        /// </summary>
        private readonly int[] arenaEntranceIndexes = { 0, 1, 3 };

        /// <summary>
        /// Stands for the way back, so the south door is shown in every arena room.
        /// </summary>
        private readonly RoomData southRoomData = new RoomData(5, 6);

        private EntranceAsset entranceAsset;
        private BossRoom bossRoom;
        private ArenaIds[][] setList;
        private int step;
        private ArenaIds currentId = ArenaIds.None;
        private float battleStartTime;
        private bool isDamaged;

        protected override void Awake()
        {
            base.Awake();
            int max = Enum.GetValues(typeof(ArenaIds)).Cast<ArenaIds>().Max(n => (int)n);
            speedTimes = new int[max + 1];
            speedTimes[(int)ArenaIds.SpeedBonusHp] = speedBonusHpTime;
            speedTimes[(int)ArenaIds.SpeedBonusMoney] = speedBonusMoneyTime;
        }

        /// <summary>
        /// Makes the boss room and the arena line, then puts the player in the start room. A debug
        /// file (ArenaDebug) replaces the random line when present.
        /// </summary>
        public void Init(EntranceAsset entranceAsset, BossRoom bossRoom)
        {
            this.entranceAsset = entranceAsset;
            this.bossRoom = bossRoom;

            bossRoom.Init(new RoomData(bossRoom), entranceAsset);
            bossRoom.gameObject.SetActive(false);

            setList = ArenaDebug.Load() ?? new ArenaSet(arenaNum, StageStatus.Current.TryEventRoomExist()).setList;

            for (int i = 0; i < arenaEntranceIndexes.Length; i++)
            {
                GetEntrance(arenaEntranceIndexes[i]).SetArenaEntrance(this, i);
            }
            GetEntrance((int)DirCross.S).SetAsSouthEntrance();

            var startRoom = MakeRoom(PlayingManager.Inst.DungeonAsset.startRoom);
            step = 0;
            EnterRoom(startRoom);
            foreach (var index in arenaEntranceIndexes)
            {
                GetEntrance(index).SetDisplay();
            }
        }

        /// <summary>
        /// Called by an arena door: leaves the current room and enters the arena of the given id
        /// from the south.
        /// </summary>
        public void Move(ArenaIds id)
        {
            var preRoom = (StageRoom)PlayingManager.Inst.Room;
            preRoom.Exit(null);
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.ExitRoom));
            Pool.DespawnAllExceptItem();
            preRoom.gameObject.SetActive(false);

            currentId = id;
            step++;

            if (id == ArenaIds.Boss)
            {
                foreach (var index in arenaEntranceIndexes)
                {
                    var e = GetEntrance(index);
                    e.SetNext(e.transform.position, ArenaIds.None);
                    e.HideAsset();
                    e.HideGlow();
                }
                PlayingManager.Inst.Room = bossRoom;
                bossRoom.gameObject.SetActive(true);
                OpenSoonEntrances();
                bossRoom.EnterFromEntrance((int)DirCross.S);
            }
            else
            {
                StageRoom next;
                if (id == ArenaIds.Shop)
                {
                    next = MakeRoom(PlayingManager.Inst.DungeonAsset.shopRoom);
                }
                else if (id == ArenaIds.RandomEvent)
                {
                    next = MakeRoom(PlayingManager.Inst.DungeonAsset.eventRoom);
                }
                else
                {
                    next = MakeRoom(PlayingManager.Inst.DungeonAsset.battleRooms.PickRandom());
                }

                StartArena();
                EnterRoom(next);

                // Rooms with no battle show the next doors at once; battle rooms show them when
                // their doors open after the battle.
                if (!(next is BattleRoom))
                {
                    foreach (var index in arenaEntranceIndexes)
                    {
                        GetEntrance(index).SetDisplay();
                    }
                }
            }

            KdSubject.Trigger(new SystemEventData(SystemEventTypes.EnterRoom));
        }

        private StageRoom MakeRoom(StageRoom prefab)
        {
            var room = Instantiate(prefab, transform.parent);
            room.Init(MakeRoomData(), entranceAsset);
            return room;
        }

        /// <summary>
        /// Every door of an arena room leads somewhere, so each neighbour slot points back to the
        /// room's own data.
        /// </summary>
        private RoomData MakeRoomData()
        {
            var data = new RoomData(5, 5);
            for (int i = 0; i < data.neighbors.Length; i++)
            {
                data.neighbors[i] = data;
            }

            return data;
        }

        private void EnterRoom(StageRoom room)
        {
            PlayingManager.Inst.Room = room;
            room.gameObject.SetActive(true);
            OpenSoonEntrances();
            room.EnterFromEntrance((int)DirCross.S);
            SetNextEntrances(room);
        }

        private void OpenSoonEntrances()
        {
            foreach (var e in entranceAsset.entrances)
            {
                e.OpenSoon();
            }
        }

        /// <summary>
        /// Puts this step's arenas on the doors of the room; the monitors stay dark until
        /// SetDisplay.
        /// </summary>
        private void SetNextEntrances(StageRoom room)
        {
            entranceAsset.entrances[(int)DirCross.S].RefreshEntrance(room.entrancePoints[(int)DirCross.S], southRoomData);
            var set = step < setList.Length ? setList[step] : null;
            for (int i = 0; i < arenaEntranceIndexes.Length; i++)
            {
                int index = arenaEntranceIndexes[i];
                var id = set != null && i < set.Length ? set[i] : ArenaIds.None;
                var e = GetEntrance(index);
                e.ToggleEntrance(true);
                e.SetNext(room.entrancePoints[index], id);
                e.HideAsset();
            }
        }

        private ArenaEntrance GetEntrance(int index)
        {
            return (ArenaEntrance)entranceAsset.entrances[index];
        }

        /// <summary>
        /// Starts the arena's own conditions: the clear time and the no-damage check.
        /// </summary>
        private void StartArena()
        {
            battleStartTime = Time.time;
            isDamaged = false;
        }

        /// <summary>
        /// The arena's reward, given when its battle ends: a chest for rewards and won bonuses.
        /// </summary>
        private void GiveReward()
        {
            var spawner = SingletonMonoBehaviour<DropItemSpawner>.Inst;
            var pos = PlayingManager.Inst.Room.center;
            bool isFast = Time.time - battleStartTime <= speedTimes[(int)currentId];
            switch (currentId)
            {
                case ArenaIds.Hp1:
                    spawner.DropTreasureBox(pos, TreasureType.Hp1);
                    break;
                case ArenaIds.Hp2:
                    spawner.DropTreasureBox(pos, TreasureType.Hp2);
                    break;
                case ArenaIds.Money10:
                    spawner.DropTreasureBox(pos, TreasureType.Money).SetMoney(10);
                    break;
                case ArenaIds.Money20:
                    spawner.DropTreasureBox(pos, TreasureType.Money).SetMoney(20);
                    break;
                case ArenaIds.Money30:
                    spawner.DropTreasureBox(pos, TreasureType.Money).SetMoney(30);
                    break;
                case ArenaIds.Skill:
                case ArenaIds.SkillHigh:
                case ArenaIds.SkillLow:
                    spawner.DropTreasureBox(pos, TreasureType.Skill);
                    break;
                case ArenaIds.Gun:
                case ArenaIds.GunHigh:
                case ArenaIds.GunLow:
                    // In the knife-only challenge a gun reward becomes an HP chest.
                    spawner.DropTreasureBox(pos, Challenge.IsKnifeOnly() ? TreasureType.Hp1 : TreasureType.Gun);
                    break;
                case ArenaIds.SpeedBonusHp:
                    if (isFast) spawner.DropTreasureBox(pos, TreasureType.Hp1);
                    break;
                case ArenaIds.SpeedBonusMoney:
                    if (isFast) spawner.DropTreasureBox(pos, TreasureType.Money).SetMoney(30);
                    break;
                case ArenaIds.NoDamageBonusHp:
                    if (!isDamaged) spawner.DropTreasureBox(pos, TreasureType.Hp1);
                    break;
                case ArenaIds.NoDamageBonusMoney:
                    if (!isDamaged) spawner.DropTreasureBox(pos, TreasureType.Money).SetMoney(30);
                    break;
            }
            // The low arenas' second image: an HP chocolate chest, which DropTreasureBox hides
            // under the NoChoco challenge.
            if (currentId == ArenaIds.SkillLow || currentId == ArenaIds.GunLow)
                spawner.DropTreasureBox(pos, TreasureType.Hp1);
        }

        /// <summary>
        /// The change the arena's name says, on top of the skill passives for its battle;
        /// Player.ResetAbility puts it back when the battle ends. The other arenas change nothing.
        /// </summary>
        private void ApplyChange()
        {
            var player = PlayingManager.Inst.Player;
            switch (currentId)
            {
                case ArenaIds.GunUp:
                    player.Gun.CooldownMulti *= gunUpCooldownMulti;
                    break;
                case ArenaIds.KnifeUp:
                    player.Melee.DamageAdd += knifeUpDamageAdd;
                    break;
                case ArenaIds.MoveUp:
                    player.Movement.MovementSpeedMultiplier *= moveUpSpeedMulti;
                    break;
                case ArenaIds.DashUp:
                    player.Dash.maxSequenceDash += dashUpCount;
                    break;
                case ArenaIds.DamageHalf:
                    player.ExtraDamagePercent = damageHalfPercent;
                    break;
                case ArenaIds.GunDown:
                    player.Gun.CooldownMulti *= gunDownCooldownMulti;
                    break;
                case ArenaIds.KnifeDown:
                    player.Melee.DamageAdd += knifeDownDamageAdd;
                    break;
            }
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType == SystemEventTypes.BattleRoomStart && PlayingManager.Inst.Room is BattleRoom)
            {
                ApplyChange();
            }
            if (eventData.eventType == SystemEventTypes.BattleRoomEnd && PlayingManager.Inst.Room is BattleRoom)
            {
                GiveReward();
                // Only the seven arenas of ApplyChange (500-503, 601-603) changed the player.
                if (ArenaIds.GunUp <= currentId && currentId <= ArenaIds.DashUp || ArenaIds.DamageHalf <= currentId && currentId <= ArenaIds.KnifeDown)
                    PlayingManager.Inst.Player.ResetAbility();
            }
        }

        public void OnTrigger(PlayerEventData eventData)
        {
            if (eventData.eventType == PlayerEventTypes.Damaged || eventData.eventType == PlayerEventTypes.InstantHpDamaged)
            {
                isDamaged = true;
            }
        }

        protected virtual void OnEnable()
        {
            KdSubject.AddListener<SystemEventData>(this);
            KdSubject.AddListener<PlayerEventData>(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener<SystemEventData>(this);
            KdSubject.RemoveListener<PlayerEventData>(this);
        }
    }
}
