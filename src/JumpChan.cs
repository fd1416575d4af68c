/*
 * Runs a jumping enemy. It makes a chain of small jumps toward the player, then a special jump
 * onto the player once it has landed smallJumpCount times and is close enough, and then fires
 * after landing. After that it jumps again, or, as a mid-boss, first goes to a Call state that
 * launches a prebuilt row of AirAttack objects. Spine "Jump" events in OnEvent start each jump
 * through KdCharacterTargetJump, and the Update methods detect landings through
 * Controller.JustGotGrounded.
 */
using Alvimex;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class JumpChan : Enemy, IAttackReaction
    {
        /// <summary>
        /// GetJumpPos replaces any target closer than this with a random point at exactly this
        /// radius.
        /// </summary>
        [SerializeField] private float jumpMinDistance = 0;
        /// <summary>
        /// Within this distance, jumps aim at the player. Farther away, each jump is a fixed step
        /// of this length toward the player.
        /// </summary>
        [SerializeField] private float jumpDistance = 0;
        [SerializeField] private float jumpAngle = 0;
        [SerializeField] private float specialJumpDistance = 0;

        [SerializeField] private Waiter shotCooldown = null;

        /// <summary>
        /// Landings needed in the Jump state before a special jump is allowed.
        /// </summary>
        [SerializeField] private int smallJumpCount = 0;

        [SerializeField] private bool isMidBoss = false;

        [SerializeField] private EnemySplitGunTrigger gunTrigger = null;

        [SerializeField] BlownObject blowObjectPrefab = null;
        /// <summary>
        /// Index 0 is always blown off on death. Index 1 is used for the normal enemy and index 2
        /// for the mid-boss, so a mid-boss needs three entries.
        /// </summary>
        [SerializeField] Sprite[] blowSprites = null;

        [Header("MidBoss"), SerializeField] 
        private AirAttack airAttackPrefab = null;
        [SerializeField] Transform airAttackParent;
        [SerializeField] int airAttackNum;
        [SerializeField] float airAttackDistanceZ = 0;
        [SerializeField] float airAttackDistanceX = 0;
        [SerializeField] float airAttackRandomZ = 0;
        [SerializeField] Waiter midBossShotInterval;
        [SerializeField] AudioClip airAttackCallClip = default;
        /// <summary>
        /// The delay is waited before the AirAttacks are played, and the cooldown after the antenna
        /// animation. Both are doubled on easy.
        /// </summary>
        [SerializeField] WaitPair airAttackWait;
        
        [SerializeField] float deadForce = 20f;
        [SerializeField] float deadImpactFallOff = 5f;

        KdCharacterTargetJump jump;

        int jumpCount;
        /// <summary>
        /// Sign passed to every AirAttack.Play. It flips after each Call, so waves alternate 1, -1,
        /// 1, ….
        /// </summary>
        int airAttackDir = 1;
        Vector3 targetPos;

        bool isToPlayerJump;
        bool jumping;
        /// <summary>
        /// Set when a special jump lands high and replays Jump. It blocks another replay until that
        /// jump's Jump event clears it.
        /// </summary>
        bool isIrregularJump;

        AirAttack[] airAttacks;

        protected override void Awake()
        {
            base.Awake();
            
            // Lets the gun trigger call OnAttack, which plays the Fire animation on track 2 for
            // every shot.
            gunTrigger.attackReaction = this;

            jump = GetComponent<KdCharacterTargetJump>();
        }

        IEnumerator Init_Enter()
        {
            if (isMidBoss)
            {
                if (SingletonMonoBehaviour<GameManager>.Inst.IsEasy())
                {
                    airAttackWait.cooldown *= 2f;
                    airAttackWait.delay *= 2f;

                    midBossShotInterval.time *= 2f;
                }

                airAttacks = new AirAttack[airAttackNum];
                for (var i = 0; i < airAttackNum; i++)
                {
                    var obj = Instantiate(airAttackPrefab, Vector3.zero, Quaternion.identity, airAttackParent);
                    obj.gameObject.SetActive(false);
                    // Z layout: index 0 sits at 0, odd indices go negative and even ones positive,
                    // one airAttackDistanceZ further per pair. Example with a distance of 2: 0,
                    // -2, 2, -4, 4.
                    obj.transform.SetPositionZ(i == 0 ? 0 : ((i % 2 == 0 ? 1 : -1) * Mathf.Ceil(i / 2f) * airAttackDistanceZ));
                    airAttacks[i] = obj;

                    // Only the first AirAttack is left audible.
                    airAttacks[i].IsMute = (i != 0);
                }

                skAnim.AnimationState.SetAnimation(3, "Lv2Gun", false);
                skAnim.AnimationState.SetAnimation(4, "Lv2Backpack", false);

                var t = skAnim.AnimationState.SetAnimation(0, "InitBoss", false);
                yield return new WaitUntil(() => t.IsComplete);
            }
            else
            {
                FaceToPlayer();
            }

            // Subscribed only after the intro, so Spine events during InitBoss are not handled
            // here.
            skAnim.AnimationState.Event += OnEvent;
            fsm.ChangeState(EnemyStates.Jump);
        }

        void Jump_Enter()
        {
            FacingMode = FacingMode.None;

            // Leaving jumping false makes the first Jump_Update start a jump at once.
            jumping = false;
            jumpCount = 0;

            jump.showRegion = false;
        }

        /// <summary>
        /// Each landing counts one jump. It switches to SpecialJump once enough landings are made
        /// within specialJumpDistance. Otherwise it clears jumping so the same frame launches the
        /// next jump.
        /// </summary>
        void Jump_Update()
        {
            if (Controller.JustGotGrounded)
            {
                jumpCount++;

                var distance = Vector3.Distance(player.transform.position, transform.position);

                if (jumpCount >= smallJumpCount     // 小ジャンプ回数満たした
                    && distance <= specialJumpDistance)     // プレイヤーとの距離が特殊ジャンプの距離
                {
                    fsm.ChangeState(EnemyStates.SpecialJump);
                    return;
                }

                jumping = false;
            }

            // Only one jump is started per airborne period, because jumping stays true until the
            // next landing.
            if (jumping) return;

            jumping = true;

            var dist = Vector3.Distance(player.transform.position, transform.position);     // プレイヤーとの距離

            // プレイヤーとの距離が「小」
            if (dist <= jumpDistance)
            {
                isToPlayerJump = true;
            }
            else
            {
                isToPlayerJump = false;
                // The direction is taken on the XZ plane, and the step keeps the current height.
                // Example: with the player 10 away along x and jumpDistance 4, the target is 4
                // along x.
                var dir = (player.transform.GetXZPosition() - transform.GetXZPosition()).normalized;
                targetPos = transform.position + dir * jumpDistance;
            }

            FaceToPlayer();

            skAnim.AnimationState.SetAnimation(0, "Jump", false);
        }

        void SpecialJump_Enter()
        {
            // The special jump always targets the player and shows the landing region.
            jump.showRegion = true;

            isToPlayerJump = true;

            skAnim.AnimationState.SetAnimation(0, "Jump", false);
        }

        /// <summary>
        /// A landing above y 0.5 does not count as reaching the floor. Jump is replayed unless a
        /// replay is already pending. Only a floor-level landing moves on to Shot.
        /// </summary>
        void SpecialJump_Update()
        {
            if (Controller.JustGotGrounded)
            {
                // 空中にいる
                if (transform.position.y > 0.5f)
                {
                    if (!isIrregularJump)
                    {
                        isIrregularJump = true;
                        skAnim.AnimationState.SetAnimation(0, "Jump", false);
                    }
                }
                // 接地
                else
                {
                    fsm.ChangeState(EnemyStates.Shot);
                }
            }
        }

        IEnumerator Shot_Enter()
        {
            // Lets the enemy turn toward the player while it shoots.
            FacingMode = FacingMode.Pos;

            var t = skAnim.AnimationState.SetAnimation(0, "SpecialJumpEnd", false);
            yield return new WaitUntil(() => t.IsComplete);
            skAnim.AnimationState.SetAnimation(0, "Idle", true);

            if (isMidBoss)
            {
                // The mid-boss fires three times, aiming NE, E, then SE, with midBossShotInterval
                // after each shot.
                for (int i = 0; i < 3; i++)
                {
                    var animName = i == 0 ? "NE" : i == 1 ? "E" : "SE";
                    skAnim.AnimationState.SetAnimation(1, "Aim_" + animName, false);

                    yield return gunTrigger.StartShot();
                    yield return midBossShotInterval.Wait;
                }
            }
            else
            {
                var dir = player.transform.position - transform.position;

                // 正面を0としたプレイヤーとの攻撃予定角度
                var angle = Vector3.Angle(Vector3.forward, dir);

                var animName = "SE";
                // プレイヤーとの攻撃予定角度が0〜60の場合
                if (angle <= 60) animName = "NE";
                // プレイヤーとの攻撃予定角度が61〜120の場合
                else if (angle <= 120) animName = "E";

                skAnim.AnimationState.SetAnimation(1, "Aim_" + animName, false);

                yield return gunTrigger.StartShot();
            }

            yield return shotCooldown.Wait;

            // After the cooldown, the aim track fades out over 0.2 seconds and the Fire track is
            // cleared.
            skAnim.AnimationState.SetEmptyAnimation(1, 0.2f);
            skAnim.AnimationState.SetEmptyAnimation(2, 0);

            if (isMidBoss)
            {
                fsm.ChangeState(EnemyStates.Call);
            }
            else
            {
                fsm.ChangeState(EnemyStates.Jump);
            }
        }

        IEnumerator Call_Enter()
        {
            // Shifts the whole AirAttack row by a random Z in ±airAttackRandomZ for this wave.
            airAttackParent.transform.SetPositionZ(Random.Range(-airAttackRandomZ, airAttackRandomZ));

            var t = skAnim.AnimationState.SetAnimation(1, "Antenna", false);
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(airAttackCallClip);

            yield return airAttackWait.DelayWait;

            for (var i = 0; i < airAttackNum; i++)
            {
                // X offsets pair up like the Z layout. Example with airAttackDistanceX 3: 0, 3, 3,
                // 6, 6.
                airAttacks[i].Play(Mathf.Ceil(i / 2f) * airAttackDistanceX, airAttackDir);
            }
            
            airAttackDir *= -1;

            // Track 1 is cleared only after the antenna animation has finished playing.
            yield return new WaitUntil(() => t.IsComplete);

            skAnim.AnimationState.SetEmptyAnimation(1, 0);

            yield return airAttackWait.CooldownWait;

            fsm.ChangeState(EnemyStates.Jump);
        }

        void Dead_Enter()
        {
            // Hides the jump region, stops shooting, plays Dead on track 0 and clears tracks 1 to
            // 4.
            jump.HideRegion();

            gunTrigger.CancelShooting();

            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
            skAnim.AnimationState.SetEmptyAnimation(2, 0);
            skAnim.AnimationState.SetEmptyAnimation(3, 0);
            skAnim.AnimationState.SetEmptyAnimation(4, 0);

            for (int i = 0; i < 2; i++)
            {
                // Spawns two pieces: the first uses sprite 0 with a final argument of 2, and the
                // second uses sprite 1 or 2 with a final argument of 1.
                var blowObject = Instantiate(blowObjectPrefab, center.position, Quaternion.identity, transform.parent);

                var sprite = i == 0 ? blowSprites[0] : blowSprites[isMidBoss ? 2 : 1];

                blowObject.transform.localScale = skAnim.transform.localScale;
                blowObject.Blow(sprite, GetDamageDir(), i == 0 ? 2 : 1);
            }
        }

        /// <summary>
        /// Aims at the player's XZ position for player jumps, or at targetPos otherwise. A target
        /// closer than jumpMinDistance is replaced by a random direction scaled to jumpMinDistance
        /// around this enemy's XZ position.
        /// </summary>
        Vector3 GetJumpPos()
        {
            var pos = isToPlayerJump ? player.transform.GetXZPosition() : targetPos;

            if (Vector3.Distance(pos, transform.position) < jumpMinDistance)
                pos = transform.GetXZPosition() + Utils.GetInsideUnitCircle().normalized * jumpMinDistance;

            return pos;
        }

        void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "DeadBlow")
            {
                Controller.ImpactFalloff = deadImpactFallOff;
                Controller.Impact(GetDamageDir(), deadForce);
            }
            else if (e.Data.Name == "Jump")
            {
                // Both branches launch at jumpAngle. Player-targeted jumps also refresh facing and
                // clear isIrregularJump, which allows a later irregular replay.
                if (isToPlayerJump)
                {
                    isIrregularJump = false;
                    FaceToPlayer();

                    jump.StartJump(GetJumpPos(), jumpAngle);
                }
                else
                {
                    jump.StartJump(GetJumpPos(), jumpAngle);
                }
            }
            else if(e.Data.Name == "JumpEnd")
            {
                // Once the jump animation signals its end, Jumping is played without looping.
                skAnim.AnimationState.SetAnimation(0, "Jumping", false);
            }
        }

        public void OnAttack(EnemyGunTrigger trigger)
        {
            skAnim.AnimationState.SetAnimation(2, "Fire", false);
        }

        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
        }
    }
}
