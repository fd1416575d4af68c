/*
 * Turns the player's body and arm toward an aim angle and keeps an optional lock-on Target. With a
 * controller, HandleInput searches by the right-stick direction and aims in the same call. With a
 * mouse, HandleInput only handles lock-on presses, and LateUpdate aims toward the pointer or the
 * target. All aiming funnels into an angle in degrees clockwise from screen-up: SetDir(float)
 * turns it into an eight-way facing, and SetAimDirection turns it into a world vector and an arm
 * rotation. The searches share the cols buffer and Target and call Aim as soon as they lock.
 * Target deaths and battle-room starts arrive as KdSubject events while the component is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 頭を向けるクラス
    /// 現状プレイヤーのみ
    /// </summary>
    [DefaultExecutionOrder(1000)]
    public class PlayerAim : KdCharacterAbility, IObserver<SystemEventData>, IObserver<TargetEventData>
    {
        [Header("Aim")]
        [SerializeField] private float mouseAimInvalidRadius = 0f;
        /// <summary>
        /// Full width in degrees of the cone around the search direction inside which automatic
        /// searches rank by distance alone; GetPriority compares against half of it, so 30 means
        /// ±15°.
        /// </summary>
        [SerializeField] private float autoSearchPriorityAngle = 30;
        /// <summary>
        /// Same cone width for manual stick searches.
        /// </summary>
        [SerializeField] private float manualSearchPriorityAngle = 30;
        /// <summary>
        /// Angle in degrees used by IsSameTargetAim: a manual search keeps the stick-start target
        /// when it lies within this angle of the stick and every other candidate lies at or beyond
        /// it.
        /// </summary>
        [SerializeField] private float manualSearchExcerptAngle = 60;
        /// <summary>
        /// Seconds a successful manual stick search blocks the next one; HandleInput counts
        /// tmpCoolTime down only while aiming is enabled.
        /// </summary>
        [SerializeField] private float manualChangeCooltime = 0.5f;
        [SerializeField] public Transform aimDirection = default;
        [SerializeField] public Transform aimArm = default;
        [SerializeField] private Transform gun;

        [SerializeField] private AudioClip lockOnClip;

        /// <summary>
        /// Shared hit buffer for every OverlapSphereNonAlloc call here; colliders beyond the first
        /// 20 found are dropped.
        /// </summary>
        private Collider[] cols = new Collider[20];
        private Player player;
        /// <summary>
        /// Last facing reported, so ChangeDirCallback fires only when the eight-way facing actually
        /// changes.
        /// </summary>
        private Dir8 tmpDir = default;
        /// <summary>
        /// Horizontal plane through the world origin (y = 0) onto which SearchTargetByMouse
        /// projects the pointer.
        /// </summary>
        private Plane plane = new Plane(Vector3.up, Vector3.zero);
        /// <summary>
        /// Candidate list rebuilt by each SearchTargetByDir call; it starts with capacity 10 and
        /// grows if more are found.
        /// </summary>
        private List<AimInfo> aimInfos = new List<AimInfo>(10);

        /// <summary>
        /// Screen distance, in reference-width pixels, below which GetTargetAngle measures from the
        /// arm instead of the gun point.
        /// </summary>
        private readonly float aimLimitScreenDistance = 120;
        /// <summary>
        /// Target that was locked when the aim stick left neutral; manual direction searches skip
        /// it so that tilting the stick moves the lock elsewhere.
        /// </summary>
        private TargetBase searchStartTarget;
        public TargetBase Target { get; private set; }
        /// <summary>
        /// Aim-stick magnitude from the previous controller search, used to tell tilting from
        /// releasing.
        /// </summary>
        private float tmpAimMagnitude = 0;
        /// <summary>
        /// Remaining manual-search cooldown in seconds.
        /// </summary>
        private float tmpCoolTime;

        /// <summary>
        /// Invoked from SetDir(float) only when the eight-way facing changes.
        /// </summary>
        public UnityEngine.Events.UnityAction ChangeDirCallback { get; set; }
        /// <summary>
        /// World-space XZ unit vector of the current aim, set by SetAimDirection.
        /// </summary>
        public Vector3 AimVector { get; private set; }

        public bool IsMouseInInvalidRadius { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            // Cached from the same GameObject; most methods read the Player's gun, facing, center
            // or skeleton.
            player = GetComponent<Player>();
        }

        protected override void Initialization()
        {
            base.Initialization();
            // Starts facing south, which also sets AimVector and the arm rotation.
            SetDir(Dir8.S);
        }

        protected override void HandleInput()
        {
            base.HandleInput();
            // While aiming is disabled the cooldown is not counted down, so a pause or a melee
            // keeps the remaining time.
            if (IsAimDisabled())
            {
                return;
            }

            if (tmpCoolTime > 0)
            {
                tmpCoolTime -= Time.deltaTime;
            }


            if (SingletonMonoBehaviour<InputManager>.Inst.AimCancel.WasPressedThisFrameAndEnabled())
            {
                // Cancel runs before the near search, so pressing both in one frame clears the
                // lock and then locks the nearest enemy, the old target included.
                ResetTarget();
            }

            if (SingletonMonoBehaviour<InputManager>.Inst.IsAttackEnabled && SingletonMonoBehaviour<InputManager>.Inst.AimNear.WasPressedThisFrameAndEnabled())
            {
                // Manual near search around the player within 100 units; it skips the current
                // lock, so each press switches to the nearest other enemy.
                SearchTargetNear(transform.position, true);
            }

            // ターゲットが外れて、未ターゲット処理したが
            // コントローラはアナログスティック入力としてターゲットを探すので、ここでのTargetnullで問題はない
            if (Target != null)
            {
                // 死んでいるか、非アクティブだったら探し直す
                if (Target.IsDead() || !Target.gameObject.activeSelf)
                {
                    // Cleared after the button searches above, so a dead lock is dropped before
                    // this frame's aim and the controller search below may choose a new one.
                    Target = null;
                }
            }

            if (SingletonMonoBehaviour<InputManager>.Inst.UsingController)
            {
                // Controller aim happens here rather than in LateUpdate, right after the stick
                // search, so a new lock is faced at once.
                ProcessControllerTargetSearch();
                Aim();
            }
            else
            {
                if (SingletonMonoBehaviour<InputManager>.Inst.AimLock.WasPressedThisFrameAndEnabled()
                    && SingletonMonoBehaviour<InputManager>.Inst.IsAttackEnabled)
                {
                    // Mouse lock-on picks the enemy nearest the pointer's ground point; the facing
                    // itself is updated in LateUpdate.
                    SearchTargetByMouse(false);
                }
            }
        }

        private void LateUpdate()
        {
            // Mouse aiming runs after every Update so it uses this frame's pointer and positions;
            // controller aim was already done in HandleInput.
            if (IsAimDisabled() || SingletonMonoBehaviour<InputManager>.Inst.UsingController)
            {
                return;
            }
            Aim();
        }

        private bool IsAimDisabled()
        {
            // Aiming is off while time is frozen, while the aim input action is disabled, or
            // during a melee attack; HandleInput and LateUpdate both stop on it.
            return SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()
                || !SingletonMonoBehaviour<InputManager>.Inst.AimAction.enabled
                || subState.CurrentState == KdSubStates.Meleeing;
        }

        private void Aim()
        {
            if (Target != null) // ターゲットがあるならターゲットに向ける
            {
                // The body facing and the arm both use the same screen-space angle toward the
                // target.
                float angle = GetTargetAngle();
                SetDir(angle);
                SetAimDirection(angle);
            }
            else
            {
                if (SingletonMonoBehaviour<InputManager>.Inst.UsingController)
                {
                    // Uses the movement stick, not the aim stick; at exactly zero the previous
                    // facing and arm angle are kept.
                    if (SingletonMonoBehaviour<InputManager>.Inst.Movement.magnitude == 0) return;
                    // Angle convention used throughout: negating SignedAngle gives degrees
                    // clockwise from screen-up, e.g. stick (1, 0) gives SignedAngle −90 and so
                    // angle 90, which SetAimDirection maps to world +X.
                    float angle = -Vector2.SignedAngle(Vector2.up, SingletonMonoBehaviour<InputManager>.Inst.Movement);
                    SetDir(angle);
                    SetAimDirection(angle);
                }
                else
                {
                    SetDirByMouse();
                }

            }
        }


        private float GetTargetAngle()
        {
            // Arm pivot, target center and gun point are projected to screen pixels so the angle
            // matches what is drawn.
            var cam = SingletonMonoBehaviour<CameraManager>.Inst.Camera;
            Vector2 aimPos = cam.WorldToScreenPoint(aimArm.position);
            // 敵のスクリーン座標
            Vector2 enemyPos = cam.WorldToScreenPoint(Target.center.position);
            Vector2 gunPos = cam.WorldToScreenPoint(player.Gun.gunPoint.transform.position);

            // 銃と敵の距離が近すぎたら、腕はかたい表示になるので、その場合は無視する
            if (Vector3.Distance(enemyPos, gunPos) * Consts.screenWidth / Screen.width < aimLimitScreenDistance)
            {
                // The distance is rescaled to Consts.screenWidth so the 120 limit does not depend
                // on resolution; e.g. on a screen twice that width, 200 real pixels count as 100
                // and trigger this fallback.
                gunPos = aimPos;
            }

            // スクリーン座標の角度を求める

            Vector2 targetVector = enemyPos - aimPos - (gunPos - aimPos);
            // The vector expression reduces to enemyPos − gunPos: the direction from the gun
            // point, or from the arm pivot after the fallback, to the target.
            return -Vector2.SignedAngle(Vector2.up, targetVector);
        }

        private void SetDir(float angle)
        {
            // Utils.GetDir8 turns the angle into one of eight facings, written to both the Player
            // and its animator parameters.
            player.Dir8 = player.Character.animParam.dir8 = Utils.GetDir8(angle);
            if (tmpDir != player.Dir8)
            {
                tmpDir = player.Dir8;
                ChangeDirCallback?.Invoke();
            }
        }

        private void SetAimDirection(float angle)
        {
            // Rotates world forward (+Z) clockwise about Y by the angle, so 0 aims at +Z and 90 at
            // +X.
            AimVector = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;
            // 反転している時は、補正角度も反転
            angle *= player.skAnim.skeleton.ScaleX;
            // AimVector is computed before the mirror flip and stays in world terms; the arm's
            // local Z rotation uses the flipped angle, e.g. 90 gives 0° unmirrored and 180° when
            // ScaleX is −1.
            aimDirection.SetLocalEulerAnglesZ(90 - angle);
            // Gun depth is refreshed on every aim change because the facing may have switched
            // between N-type and other directions.
            SetGunTransform();
        }

        private void SetGunTransform() // 前後反転する8Dirの時は、z方向の位置修正
        {
            // N-type facings put the gun at local Z 0.05, all others at −0.03.
            if (player.Dir8.IsNType())
            {
                gun.transform.SetLocalPositionZ(0.05f);
            }
            else
            {
                gun.transform.SetLocalPositionZ(-0.03f);
            }
        }

        public void SetDir(Dir8 d)
        {
            // Dir8 is turned into an angle with Utils.GetAngle and then takes the same two steps
            // as the float path, so facing, AimVector and arm agree.
            int angle = Utils.GetAngle(d);
            SetDir(angle);
            SetAimDirection(angle);
        }

        public void SetDir(Vector3 dir)
        {
            // Only X and Z of dir are used; Y is ignored.
            float angle = -Vector2.SignedAngle(Vector2.up, new Vector2(dir.x, dir.z));
            SetDir(angle);
            SetAimDirection(angle);
        }

        private void SetDirByMouse()
        {
            if (SingletonMonoBehaviour<InputManager>.Inst.UsingController)
            {
                return;
            }
            var cam = SingletonMonoBehaviour<CameraManager>.Inst.Camera;

            // Viewport coordinates run 0–1 across the camera view.
            Vector2 mousePos = cam.ScreenToViewportPoint(SingletonMonoBehaviour<InputManager>.Inst.Aim);
            if (mousePos == Vector2.zero)
            {
                // マウスポインタがウィンドウ外にある場合はreturn
                return;
            }

            Vector2 playerPos = cam.WorldToViewportPoint(player.center.position);
            Vector2 gunPos = cam.WorldToViewportPoint(player.Gun.gunPoint.transform.position);
            // The body facing is taken from the player center to the pointer in viewport space.
            var angle = -Vector2.SignedAngle(Vector2.up, mousePos - playerPos);
            SetDir(angle);


            Vector2 aimPos = cam.WorldToScreenPoint(aimArm.position);

            // The gun point and the pointer are compared in viewport units, so
            // mouseAimInvalidRadius is a fraction of the view.
            IsMouseInInvalidRadius = Vector3.Distance(gunPos, mousePos) < mouseAimInvalidRadius;

            Vector2 mouseScreenPos;
            if (IsMouseInInvalidRadius)
            {
                Vector2 playerScreenPos = cam.WorldToScreenPoint(player.center.position);
                // Inside the radius the pointer is replaced by a point 10000 pixels out along the
                // player-to-pointer direction; subtracting the gun position barely changes that
                // direction, so the arm follows the body line instead of swinging near the gun.
                mouseScreenPos = (SingletonMonoBehaviour<InputManager>.Inst.Aim - playerScreenPos).normalized * 10000f;// 却って自然な見た目になるように、向きだけの調整
            }
            else
            {
                mouseScreenPos = SingletonMonoBehaviour<InputManager>.Inst.Aim;
            }

            Vector2 gunScreenPos = cam.WorldToScreenPoint(player.Gun.gunPoint.transform.position);

            // スクリーン座標の角度を求める
            var targetVector = mouseScreenPos - aimPos - (gunScreenPos - aimPos);
            // The arm angle runs from the gun point to the pointer, or its replacement, in screen
            // pixels.
            SetAimDirection(-Vector2.SignedAngle(Vector2.up, targetVector));
        }

        public void SearchTargetByMouse(bool isAutoSearch = false)
        {
            // マウス座標からサーチ中心を求める
            var ray = SingletonMonoBehaviour<CameraManager>.Inst.Camera.ScreenPointToRay(SingletonMonoBehaviour<InputManager>.Inst.Aim);

            Transform nearObj = null;

            //Rayを使って3D座標内でマウスの位置を取る平面を作る
            if (!plane.Raycast(ray, out float distance))
            {
                // A ray parallel to or pointing away from the y = 0 plane gets no hit and leaves
                // the lock unchanged.
                return;
            }
            var hitPos = ray.GetPoint(distance);


            // Takes every enemy-layer collider within 100 units of the ground point; the one whose
            // transform is nearest wins.
            int count = Physics.OverlapSphereNonAlloc(hitPos, 100, cols, (int)LayerMasks.enemyMask);

            float len = 99999;

            for (int i = 0; i < count; i++)
            {
                Collider col = cols[i];
                float distanceTmp = Vector3.Distance(hitPos, col.transform.position);
                if (len > distanceTmp)
                {
                    nearObj = col.transform;
                    len = distanceTmp;
                }
            }

            // 最終的にターゲットがいた場合
            if (nearObj != null)
            {
                TargetBase newTarget = nearObj.GetComponent<TargetBase>();
                // Only a change of lock starts the gun's change-target cooldown and, for
                // player-started searches, the lock-on sound.
                if (newTarget != Target)
                {
                    player.Gun.SetChangeTargetCooldown();
                    if (!isAutoSearch)
                    {
                        SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(lockOnClip);
                    }

                }
                Target = newTarget;// ターゲットを設定後に
                Aim();// 即座に振り向く

            }
        }

        private void ProcessControllerTargetSearch()
        {
            // Returning here also skips updating tmpAimMagnitude, so the last magnitude is kept
            // until attacking is enabled again.
            if (!SingletonMonoBehaviour<InputManager>.Inst.IsAttackEnabled)
                return;

            var tmp = SingletonMonoBehaviour<InputManager>.Inst.Aim;

            var magnitude = tmp.magnitude;

            if (magnitude > 0 && magnitude >= tmpAimMagnitude)// マグニチュードが増加しているならターゲットを探す
            {
                if (tmpAimMagnitude == 0f)// マグニチュードが0から変わったら(スティックを傾けたら)startTargetをスティックの初期位置に更新
                {
                    searchStartTarget = Target;
                }

                // Searches within 200 units along the stick mapped onto world XZ (stick up = +Z).
                // Example: magnitudes 0 → 0.4 → 0.9 search on both tilting frames, but 0.9 → 0.6
                // does not, so easing off the stick never changes the target.
                SearchTargetByDir(new Vector3(tmp.x, 0, tmp.y), 200);
            }
            tmpAimMagnitude = magnitude;
        }

        public void SearchTargetByDir(Vector3 dir, float radius, bool isAutoSearch = false)
        {
            // Automatic searches ignore the cooldown; manual ones made during it do nothing.
            if (!isAutoSearch && tmpCoolTime > 0)
            {
                // クールタイム中
                return;
            }

            // Cleared first so candidates from an earlier call never leak in; an empty overlap
            // returns before the list is used.
            aimInfos.Clear();
            int count = Physics.OverlapSphereNonAlloc(player.transform.GetXZPosition(), radius, cols, (int)LayerMasks.enemyMask);

            if (count == 0)
            {
                return;
            }

            CalculateAimInfo(count, dir);

            // Manual searches keep the current lock while the stick still points at the start
            // target and nothing else is close in angle.
            if (IsSameTargetAim(isAutoSearch))
            {
                return;// 最も近い角度のターゲットが探す重複していたなら、ターゲット更新しない
            }

            TargetBase tgt = null;
            // −1 marks that nothing is chosen yet; priorities are never negative, and the lowest
            // one wins.
            float len = -1f;

            for (int i = 0; i < aimInfos.Count; i++)
            {
                float priority = GetPriority(aimInfos[i], isAutoSearch);

                // 手動ターゲットの場合は、スタート時のターゲットを除く
                if (!isAutoSearch && aimInfos[i].target == searchStartTarget)
                {
                    continue;
                }
                else
                {
                    if (len == -1f || len > priority)// 最初か、最も近かったら
                    {
                        len = priority;
                        tgt = aimInfos[i].target;
                    }
                }
            }

            // 最終的にターゲットがいた場合
            if (tgt != null)
            {
                if (!isAutoSearch)
                {
                    // Every successful manual search restarts the cooldown, even when it picks the
                    // current target again; the sound plays only on an actual change.
                    tmpCoolTime = manualChangeCooltime;

                    if (tgt != Target)
                    {
                        SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(lockOnClip);
                    }
                }

                Target = tgt; // ターゲットを設定後に
                Aim(); // 即座に振り向く
            }
        }

        private void CalculateAimInfo(int count, Vector3 dir)
        {
            for (int i = 0; i < count; i++)
            {
                var target = cols[i].GetComponent<TargetBase>();

                // Angles are measured on the XZ plane between the search direction and the
                // player-to-target offset, giving 0–180 degrees on either side.
                Vector3 vec = target.center.GetXZPosition() - player.center.GetXZPosition();
                var angle = Vector3.Angle(dir, vec);
                aimInfos.Add(new AimInfo(vec, angle, target));
            }
        }

        // 一個前のターゲットを除いた場合に、距離で近いターゲットをとった時に、その距離が同じターゲットが最も近かったら、ターゲットをそいつにするか否か
        private bool IsSameTargetAim(bool isAutoSearch)
        {
            // Only manual searches that have a start target can keep the lock.
            if (isAutoSearch || searchStartTarget == null)
            {
                return false;
            }

            // Starts true and turns false if the start target is wider than the threshold or any
            // other candidate is narrower. With 60: start at 20° and others at 75° and 120° gives
            // true, while another at 50° gives false. A start target out of range is not in the
            // list, so only the others are checked.
            bool isSame = true;
            for (int i = 0; i < aimInfos.Count; i++)
            {
                var info = aimInfos[i];
                // ターゲットならexcerptより小さいか、ターゲット以外の場合は、excerptより大きかったらsame
                if (info.target == searchStartTarget && info.angle > manualSearchExcerptAngle ||
                    info.target != searchStartTarget && info.angle < manualSearchExcerptAngle)
                {
                    isSame = false;
                    break;
                }
            }

            return isSame;
        }

        private float GetPriority(AimInfo info, bool isAutoSearch)
        {
            // Base priority is the XZ distance between the player's and the target's transforms;
            // lower wins.
            var distance = Vector3.Distance(info.target.transform.GetXZPosition(), player.transform.GetXZPosition());

            float priority = distance;

            if (isAutoSearch) //自動ターゲットの場合、最寄りに近い処理
            {
                // Outside the half-cone the distance is multiplied by the angle; with 30, a target
                // 5 away at 10° scores 5 while one 3 away at 40° scores 120, so targets inside
                // ±15° nearly always win.
                if (info.angle > autoSearchPriorityAngle / 2)
                {
                    priority *= info.angle;
                }

                // 間に障害物があるなら、ターゲットでない
                if (Physics.SphereCast(player.center.position, 0.1f, info.aimDir, out RaycastHit hit, distance, (int)LayerMasks.obstableMask))
                {
                    // The cast starts at the player center and stops at the transform distance;
                    // the penalty is added before the aim-lock weight multiplies the total.
                    priority += 10000f;
                }
            }
            else
            {
                if (info.angle > manualSearchPriorityAngle / 2)
                {
                    priority *= info.angle;
                }
            }

            // ボスなどの、AimTargetから除かれる場合
            priority *= GetAimLockWeight(info.target);

            return priority;
        }

        public void SearchTargetNear(Vector3 center, bool isManual, float radius = 100f, bool ignoreSpecifyEnemy = false)
        {
            // Scores are the distance from center times GetAimLockWeight; used by the near-lock
            // button and the death handler.
            int count = Physics.OverlapSphereNonAlloc(center, radius, cols, (int)LayerMasks.enemyMask);

            float minDistance = Mathf.Infinity;
            TargetBase tgt = null;

            for (int i = 0; i < count; i++)
            {
                Collider col = cols[i];
                var target = col.GetComponent<TargetBase>();

                // 手動の場合は、現在のターゲットを除く
                if (isManual && target == Target)
                {
                    // Manual calls skip the current lock, so if it is the only target in range
                    // nothing changes.
                    continue;
                }

                // 指定の敵を無視する場合
                if (ignoreSpecifyEnemy && target.IsIgnoreAim())
                {
                    // With ignoreSpecifyEnemy, IsIgnoreAim targets are dropped outright instead of
                    // only being weighted down.
                    continue;
                }

                float distanceTmp = Vector3.Distance(col.transform.position, center) * GetAimLockWeight(target);
                if (minDistance > distanceTmp)
                {
                    tgt = target;
                    minDistance = distanceTmp;
                }
            }

            // 最終的にターゲットがいた場合
            if (tgt != null)
            {
                // Only manual calls play the lock sound, and only on a change; no cooldown is set
                // here.
                if (isManual)
                {
                    if (Target != tgt)
                    {
                        SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(lockOnClip);
                    }
                }

                Target = tgt;// ターゲットを設定後に
                Aim();// 即座に振り向く
            }
        }

        /// <summary>
        /// ボス部屋エントリー時の未ターゲット処理
        /// </summary>
        private void SearchTargetForEntry(EnterAimType aimType)
        {
            // Candidates come from the current room's enemy list rather than a physics overlap, so
            // no radius limits them.
            var list = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetEnemies(false);
            float minDistance = Mathf.Infinity;
            TargetBase tgt = null;
            Vector3 startPos = Vector3.zero;

            var dir = player.Dir8.ToCrossVector3();
            if (aimType == EnterAimType.PlayerForward)
            {
                // PlayerForward scores from a point 15 dir-lengths ahead when dir has a Z part and
                // 17 when it lies purely along X.
                startPos = transform.position + dir * (3 + (dir.z != 0 ? 12 : 14));
            }
            else
            {
                // Other entry types start from 3 dir-lengths ahead.
                startPos = transform.position + dir * 3f;
            }

            foreach (Enemy e in list)
            {
                var distance = Vector3.Distance(e.transform.position, startPos);
                var value = distance * GetAimLockWeight(e);
                if (aimType == EnterAimType.NearNoObstacle)
                {
                    // 間に障害物があるなら、ターゲットでない
                    if (Physics.SphereCast(startPos, 0.1f, (e.transform.position - startPos).normalized, out RaycastHit hit, distance, (int)LayerMasks.obstableMask))
                    {
                        value += 10000f;
                    }
                }
                else if (aimType == EnterAimType.PlayerForward) // 自機から近い敵を教える
                {
                    // The score becomes the sum of weighted distances to two points on the facing
                    // line; with a unit dir along Z, enemies 3 ahead and 15 ahead both score 12,
                    // and so does any enemy on the line between them.
                    value += Vector3.Distance(e.transform.position, transform.position + dir * 3f) * GetAimLockWeight(e);
                }

                // Types other than NearNoObstacle and PlayerForward rank by distance from the
                // start point alone.
                if (minDistance > value)
                {
                    tgt = e;
                    minDistance = value;
                }
            }

            // 最終的にターゲットがいた場合
            if (tgt != null)
            {
                // Unlike the other searches, no sound or cooldown is triggered.
                Target = tgt;// ターゲットを設定後に
                Aim();// 即座に振り向く
            }
        }

        private float GetAimLockWeight(TargetBase target)
        {
            // Multiplying a score by 10000 puts IsIgnoreAim targets far behind ordinary ones in
            // every ranking that applies this weight.
            if (target.IsIgnoreAim())
            {
                return 10000;
            }
            return 1;
        }


        protected virtual void UpdateAnimators()
        {
            // Copies the current facing into the character's animator parameters.
            character.animParam.dir8 = player.Dir8;
        }

        public void ResetTarget()
        {
            Target = null;
        }

        public void SetTarget(TargetBase t)
        {
            // Sets the lock without aiming; the facing follows on the next Aim call.
            Target = t;
        }

        public void OnTrigger(SystemEventData eventData)
        {
            // Battle-room entry locks a target automatically only for controller players.
            if (eventData.eventType == SystemEventTypes.BattleRoomStart)
            {
                // ボス戦突入時に、コントローラならターゲットを探す
                if (SingletonMonoBehaviour<InputManager>.Inst.UsingController)
                {
                    // Default used when the current room is not a BattleRoom.
                    EnterAimType aimType = EnterAimType.PlayerForward;

                    if (SingletonMonoBehaviour<PlayingManager>.Inst.Room is BattleRoom room)
                    {
                        aimType = room.enterAimType;
                    }

                    SearchTargetForEntry(aimType);
                }
            }
        }

        public void OnTrigger(TargetEventData eventData)
        {
            // 死亡時ターゲットを外れた場合は、近くの敵を探す仕様
            if (eventData.eventType == TargetEventTypes.Dead || eventData.eventType == TargetEventTypes.MissileDead)
            {
                // コントローラーの場合、死んだターゲットの近くに敵多い場合、別ターゲットが同フレームに選ばれてしまう問題が発覚
                // Playerの近くははっきり範囲を区切って、ターゲットが近くに置いてあっても、見つけやすいように調整
                if (SingletonMonoBehaviour<InputManager>.Inst.UsingController && Target != null && Target.IsDead())
                {
                    // Reached only when the current lock reports dead, whichever target raised the
                    // event. The first search looks within 10 units of the dead target and skips
                    // IsIgnoreAim targets; if it finds nothing, Target is unchanged and the check
                    // below falls back.
                    TargetBase oldTarget = Target;
                    SearchTargetNear(Target.transform.position, false, 10f, true);
                    if (oldTarget == Target) // 近くに予定の要望を満たすターゲットがなかったら
                    {
                        // Fallback: nearest enemy within 100 units of the player with normal
                        // weighting; if there is none, the dead lock stays until HandleInput
                        // clears it.
                        SearchTargetNear(transform.position, false); // プライオリティ不明なら、一番近い敵を探す
                    }
                }
            }
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // Paired with OnDisable, so a disabled component receives no target or system events.
            KdSubject.AddListener<TargetEventData>(this);
            KdSubject.AddListener<SystemEventData>(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            KdSubject.RemoveListener<TargetEventData>(this);
            KdSubject.RemoveListener<SystemEventData>(this);
        }
    }
}
