/*
 * Drives one doorway. An EntranceMoveCol trigger calls OnTriggerMoveCol, which pushes the player
 * back if the door is closed. Otherwise it hands off to EnterAction, a pre-boss sequence or
 * MoveToNextRoom. Opening and closing go through EntranceDoor, either animated or instant.
 * Subclasses override the neighbor checks and the move; the base versions read the current room's
 * neighbor in this entrance's direction.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    public class Entrance : MonoBehaviour {
        [SerializeField]
        private GameObject onObject;

        [SerializeField]
        private GameObject offObject;

        [SerializeField]
        private EntranceDoor door;

        [SerializeField]
        private EntranceMoveCol moveCol;

        [SerializeField]
        private Rigidbody rigid;

        private int dir;

        private bool moveColLocked;
        public bool IsLocked { get; set; }

        public UnityAction<int> EnterAction { get; set; }

        /// <summary>
        /// dir turns the entrance in 90-degree steps, so dir 3 faces 270 degrees, and the door
        /// offsets itself to match.
        /// </summary>
        public void SetDir(int dir) {
            this.dir = dir;
            transform.SetEulerAnglesY(90 * dir);
            door.Init(dir);
        }

        /// <summary>
        /// Both the Rigidbody and the Transform are moved, so the physics position matches at once.
        /// Null data disables the entrance.
        /// </summary>
        public void RefreshEntrance(Vector3 pos, RoomData data) {
            ToggleEntrance(data != null);
            rigid.position = transform.position = pos;
        }

        public void ToggleEntrance(bool toggle) {
            offObject.SetActive(!toggle);
            onObject.SetActive(toggle);
            moveCol.enabled = toggle;
        }

        /// <summary>
        /// Animated Close and Open do nothing on an inactive or locked entrance, while CloseSoon
        /// and OpenSoon act on the door regardless.
        /// </summary>
        public virtual void Close() {
            if (!IsEntranceActive() || IsLocked) {
                return;
            }

            door.Close();
        }

        public virtual void Open() {
            if (!IsEntranceActive() || IsLocked) {
                return;
            }

            door.Open();
        }

        public void OpenSoon() {
            door.OpenSoon();
        }

        public void CloseSoon() {
            door.CloseSoon();
        }

        private bool IsEntranceActive() {
            return onObject.activeSelf;
        }

        /// <summary>
        /// An inactive entrance counts as closed, so OnTriggerMoveCol pushes the player back from
        /// it.
        /// </summary>
        public bool IsClosed() {
            return !IsEntranceActive() || door.IsClosed();
        }

        public void ToggleVisibleDoor(bool toggle) {
            door.ToggleSpriteRenderer(toggle);
        }

        /// <summary>
        /// moveColLocked blocks repeat triggers. A closed door pushes the player 2 units back along
        /// -forward and releases the lock; every other path keeps the lock until UnLockMoveCol.
        /// EnterAction takes priority over the boss sequence, which takes priority over the plain
        /// move.
        /// </summary>
        public virtual void OnTriggerMoveCol() {
            if (moveColLocked) {
                return;
            }

            moveColLocked = true;
            if (IsClosed()) {
                SingletonMonoBehaviour<PlayingManager>.Inst.Player.Move(transform.position - transform.forward * 2f);
                moveColLocked = false;
                return;
            }

            if (EnterAction != null) {
                EnterAction(dir);
                return;
            }

            if (NeedNextBossProcess()) {
                StartCoroutine(DoBeforeBossRoom());
                return;
            }

            MoveToNextRoom(dir);
        }

        protected virtual bool NeedNextBossProcess() {
            var playingManager = SingletonMonoBehaviour<PlayingManager>.Inst;
            var room = playingManager.CurrentRoomData;
            var neighbor = room?.neighbors[dir];
            return neighbor != null && neighbor.type == RoomType.Boss;
        }

        protected virtual bool IsNeighborEntered() {
            var playingManager = SingletonMonoBehaviour<PlayingManager>.Inst;
            var room = playingManager.CurrentRoomData;
            var neighbor = room?.neighbors[dir];
            return neighbor != null && neighbor.isEntered;
        }

        /// <summary>
        /// Player input stays off for the whole sequence. The heal and its 2 s wait run only if the
        /// skill is owned and the next room has not been entered. The amount is fVal1 truncated, so
        /// 30.9 heals 30.
        /// </summary>
        private IEnumerator DoBeforeBossRoom() {
            SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
            var p = SingletonMonoBehaviour<PlayingManager>.Inst.Player;

            // hp recovery
            if (PlayerStatus.Current.HasSkill(SkillIds.HpRecoveryBeforeBoss) && !IsNeighborEntered()) {
                p.Movement.StopMovementNoInertia();
                var skillSetting = SkillLoader.GetSkillSetting(SkillIds.HpRecoveryBeforeBoss);
                var recoveryEffect = AssetManager.GetEffects().hpRecoveryBeforeBossEffect;
                p.Character.animParam.recovery = true;
                recoveryEffect.Play(p.transform.position, Vector3.forward);
                PlayerStatus.Current.HpRecovery((int)skillSetting.fVal1);
                yield return new WaitForSeconds(2f);
                p.Character.animParam.recovery = false;
            }

            OnBeforeBossRoomMove();
            p.Movement.ScriptDrivenInput = true;
            var tmpTime = 0f;
            // Walks the player north for 0.5 s of game time, holding while time scale is 0, before
            // input returns and the room changes.
            while (tmpTime < 0.5f) {
                tmpTime += (Time.deltaTime);
                p.Movement.SetMovement(Vector2.up);
                p.Aim.SetDir(Dir8.N);
                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) {
                    yield return null;
                }
            }

            SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
            MoveToNextRoom(dir);
        }

        protected virtual void OnBeforeBossRoomMove() {
        }

        protected virtual void MoveToNextRoom(int dir) {
            SingletonMonoBehaviour<PlayingManager>.Inst.Move(dir);
        }

        public void UnLockMoveCol() {
            moveColLocked = false;
        }

        public void LockMoveCol() {
            moveColLocked = true;
        }
    }
}
