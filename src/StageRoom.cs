using System.Collections;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Room of a dungeon map: it places the shared entrances at its door points, shows the signs of
    /// special neighbours, and walks the player in through the door they came from.
    /// </summary>
    public class StageRoom : RoomBase
    {
        /// <summary>
        /// Door points in entrance order (0 = north, 1 = east, 2 = south, 3 = west); they also give
        /// the room's XZ bounds.
        /// </summary>
        [VectorXZ] public Vector3[] entrancePoints = new Vector3[4];
        /// <summary>
        /// Sign placement per entrance direction, used when that neighbour is a special room.
        /// </summary>
        public SignData[] signDatas = new SignData[0];

        protected RoomData roomData;
        protected EntranceAsset entranceAsset;

        /// <summary>
        /// Entrance index the player last came in from; 0 to 3.
        /// </summary>
        public int EnterDir { get; set; }

        private readonly float maxEnterMoveTime = 2f;

        /// <summary>
        /// The bounds come from the door points, so they are hidden in the inspector.
        /// </summary>
        public override bool IsHideMinMaxCorner()
        {
            return true;
        }

        protected override void Awake()
        {
            base.Awake();
            SetMinMaxCorner();
        }

        /// <summary>
        /// minCorner and maxCorner from the west, south, east and north door points.
        /// </summary>
        protected virtual void SetMinMaxCorner()
        {
            minCorner = new Vector3(entrancePoints[3].x, 0f, entrancePoints[2].z);
            maxCorner = new Vector3(entrancePoints[1].x, 0f, entrancePoints[0].z);
        }

        public virtual void Init(RoomData roomData, EntranceAsset entranceAsset)
        {
            this.roomData = roomData;
            this.entranceAsset = entranceAsset;
        }

        /// <summary>
        /// Puts the entrances on this room's door points (open where a neighbour exists), shows the
        /// neighbour signs and marks the room as entered.
        /// </summary>
        protected virtual void Enter()
        {
            entranceAsset.Deactivate();
            for (int i = 0; i < entranceAsset.entrances.Length; i++)
            {
                // An entrance this room has no door point for stays off.
                if (i >= entrancePoints.Length)
                {
                    entranceAsset.entrances[i].ToggleEntrance(false);
                    continue;
                }

                // Entrances beyond the neighbor list get a null neighbor.
                var neighbor = i < roomData.neighbors.Length ? roomData.neighbors[i] : null;
                entranceAsset.entrances[i].RefreshEntrance(entrancePoints[i], neighbor);
            }

            SetSigns();
            roomData.isEntered = true;
        }

        /// <summary>
        /// A shop or event neighbour gets its sign stand, a gun or skill neighbour an item sign,
        /// each at the sign data of the direction it lies in.
        /// </summary>
        private void SetSigns()
        {
            for (int i = 0; i < signDatas.Length && i < roomData.neighbors.Length; i++)
            {
                var neighbor = roomData.neighbors[i];
                if (neighbor == null)
                {
                    continue;
                }

                if (neighbor.type == RoomType.Shop)
                {
                    SetSignStand(entranceAsset.shopSign, signDatas[i]);
                }
                else if (neighbor.type == RoomType.Event)
                {
                    SetSignStand(entranceAsset.randomEventSign, signDatas[i]);
                }
                else if (neighbor.type == RoomType.Gun || neighbor.type == RoomType.Skill)
                {
                    SetItemSign(entranceAsset.GetItemSign(), signDatas[i]);
                }
            }
        }

        private void SetSignStand(SignStand stand, SignData data)
        {
            if (stand == null)
            {
                return;
            }

            stand.transform.position = data.standPos;
            if (data.isSkew)
            {
                stand.SetSkew();
            }
            else
            {
                stand.SetNormal();
            }
            stand.gameObject.SetActive(true);
            data.OnStand();
        }

        private void SetItemSign(Transform sign, SignData data)
        {
            if (sign == null)
            {
                return;
            }

            sign.position = data.gearPos;
            foreach (var r in sign.GetComponentsInChildren<Renderer>(true))
            {
                r.sortingOrder = data.gearSortOrder;
            }
            sign.gameObject.SetActive(true);
            data.OnGear();
        }

        /// <summary>
        /// nextRoom is null when the next room is not on the map (control area).
        /// </summary>
        public virtual void Exit(RoomData nextRoom)
        {
            entranceAsset.Deactivate();
        }

        /// <summary>
        /// fromDir is the entrance the player comes in through, e.g. 0 when coming from the room
        /// to the north.
        /// </summary>
        public virtual void EnterFromEntrance(int fromDir)
        {
            EnterDir = fromDir;
            Enter();
            StartCoroutine(MovePlayerFromEntrance(entrancePoints[fromDir], fromDir));
        }

        /// <summary>
        /// Enters with the player put on the room centre, with no walk-in.
        /// </summary>
        public virtual void EnterCenter()
        {
            Enter();
            player.Movement.StopMovementNoInertia();
            player.Move(center);
            OnEndPlayerMove();
        }

        /// <summary>
        /// Puts the player enterBackOffset outside the door at basePos and walks them in until
        /// they are enterForwardOffset inside it. The doors' move colliders are locked meanwhile,
        /// so the walk cannot trigger a room change.
        /// </summary>
        protected virtual IEnumerator MovePlayerFromEntrance(Vector3 basePos, int fromDir)
        {
            LockEntranceMoveCol();
            var inward = -Consts.crossDirs[fromDir];
            var goal = basePos + inward * enterForwardOffset;

            player.Movement.StopMovementNoInertia();
            player.Move(basePos - inward * enterBackOffset);
            player.Aim.SetDir(inward);
            player.Movement.ScriptDrivenInput = true;

            // Walks until the goal is passed; a walk that is held up ends after maxEnterMoveTime
            // of game time with the player put on the goal.
            float tmpTime = 0f;
            while (Vector3.Dot(goal - player.transform.position, inward) > 0f)
            {
                if (tmpTime >= maxEnterMoveTime)
                {
                    player.Move(goal);
                    break;
                }

                player.Movement.SetMovement(new Vector2(inward.x, inward.z));
                yield return null;
                tmpTime += Time.deltaTime;
            }

            player.Movement.StopMovement();
            player.Movement.ScriptDrivenInput = false;
            OnEndPlayerMove();
        }

        /// <summary>
        /// Runs when the player's entry ends: the doors' move colliders work again.
        /// </summary>
        protected virtual void OnEndPlayerMove()
        {
            foreach (var entrance in entranceAsset.entrances)
            {
                entrance.UnLockMoveCol();
            }

            OnEndPlayerMoveCallBack?.Invoke();
        }

        protected void LockEntranceMoveCol()
        {
            foreach (var entrance in entranceAsset.entrances)
            {
                entrance.LockMoveCol();
            }
        }

        public virtual void OpenEntrance()
        {
            entranceAsset.OpenEntrance();
        }

        public void CloseEntrance()
        {
            entranceAsset.CloseEntrance();
        }

        public bool IsEntered()
        {
            return roomData != null && roomData.isEntered;
        }
    }
}
