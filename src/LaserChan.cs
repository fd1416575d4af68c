/*
 * Runs a flying enemy that moves along alternating X and Z axes toward the player and periodically
 * fires lasers from four triggers in the cross directions. The strong Lv2 version fires all four.
 * The weak version fires only the trigger at useIndex and turns its gun animation to match.
 * Move_Update drives the movement and starts the Laser coroutine. During a laser, Ray checks each
 * active beam every frame and cancels a beam when its blocker changes to something farther. Facing
 * is shown by playing Reverse and Back animations on their own tracks.
 */
using Alvimex;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Alvimex
{
    public class LaserChan : Enemy
    {
        /// <summary>
        /// Seconds waited after SetUseIndex so the gun's turn animation can play before firing.
        /// </summary>
        static readonly float waitRotateAnimDuration = 0.5f;

        /// <summary>
        /// Track layout: 0 for the body, 1 for Reverse, 2 for Back, 3 for the gun.
        /// </summary>
        static readonly int baseTrack = 0;

        static readonly int reverseTrackNo = 1;
        static readonly int backTrackNo = 2;
        static readonly int gunTrack = 3;

        [SerializeField] float moveSpeed = 0;
        /// <summary>
        /// Seconds of movement before a laser begins. tmpLaserTime counts toward it and is reset to
        /// 0 when each laser finishes.
        /// </summary>
        [SerializeField] float laserCooldown = 0;
        /// <summary>
        /// Upper limit, in seconds, for the firing loop in Laser. The loop also ends early once
        /// every trigger reports IsEnd.
        /// </summary>
        [SerializeField] float laserDutation = 0;

        [SerializeField] float dirChangeTime = 0;

        /// <summary>
        /// Indexed 0 to 3 to match Consts.crossDirs. The code always reads all four entries.
        /// </summary>
        [SerializeField] EnemyLaserTrigger[] laserTriggers = default;

        [SerializeField] AudioClip laserStartClip;
        [SerializeField] AudioClip laserStopClip;

        [SerializeField] bool isStrong = false;

        [SerializeField] GameObject laserLight = null;

        [SerializeField] BlownObject blowObject = null;
        [SerializeField] Sprite lv2LaderSprite = null;

        [SerializeField] DeadPart deadPart = null;

        /// <summary>
        /// Handle for the running Laser coroutine, so Dead_Enter can stop it.
        /// </summary>
        Coroutine coroutine;

        /// <summary>
        /// True while Laser runs, which stops Move_Update from starting another laser.
        /// </summary>
        bool laserEnabled;
        float tmpMoveTime;
        float tmpLaserTime;

        Vector3 dir;

        bool isHorizontal;
        /// <summary>
        /// The single laser the weak version fires. Init_Enter sets it to 2 along with the "Gun/S"
        /// pose.
        /// </summary>
        int useIndex;

        /// <summary>
        /// For each laser, rayHits holds the last hit object outside the player-hittable layer.
        /// rayDistances holds the latest hit distance, with 200 standing for no hit.
        /// </summary>
        GameObject[] rayHits = new GameObject[4];
        float[] rayDistances = new float[4];

        Spine.Animation reverseAnim;
        Spine.Animation backAnim;

        /// <summary>
        /// reverseTrack is non-null while Reverse is applied. backTrack holds the empty entry set
        /// on facing z = -1, and Back plays only when z later becomes 1 from that state.
        /// </summary>
        TrackEntry backTrack = null;
        TrackEntry reverseTrack = null;

        protected override void Start()
        {
            base.Start();

            // Looked up once so Face can pass Animation objects rather than names.
            reverseAnim = skAnim.skeleton.Data.FindAnimation("Reverse");
            backAnim = skAnim.skeleton.Data.FindAnimation("Back");
        }

        void Init_Enter()
        {
            SetAirEnemy();

            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isStrong ? "Lv2" : "Lv1"));

            if (!isStrong)
            {
                useIndex = 2;
                skAnim.AnimationState.SetAnimation(gunTrack, "Gun/S", false);
            }

            skAnim.AnimationState.SetAnimation(baseTrack, "Idle", true);

            // Every trigger gets a fixed forward along its cross direction and starts with its
            // light hidden.
            for (int i = 0; i < 4; i++)
            {
                laserTriggers[i].FixedForward = Consts.crossDirs[i];
                laserTriggers[i].Laser.startLight.gameObject.SetActive(false);
            }
            
            FacingMode = FacingMode.MoveDir;

            // isHorizontal starts false, so this first toggle makes the opening movement
            // horizontal.
            ChangeDir();
            fsm.ChangeState(EnemyStates.Move);
        }

        void Move_Enter()
        {
            // Random start values spread out timing. The first direction change can come before
            // dirChangeTime, and the first laser comes up to 0.5 seconds before laserCooldown.
            tmpMoveTime = Random.Range(0f, dirChangeTime);
            tmpLaserTime = Random.Range(0f, 0.5f);
        }

        void Move_Update()
        {
            tmpMoveTime += Time.deltaTime;
            tmpLaserTime += Time.deltaTime;

            FixYPosition();

            Controller.SetMovement(dir * moveSpeed);

            if (tmpMoveTime >= dirChangeTime)
            {
                tmpMoveTime = 0;
                ChangeDir();
            }

            if (!laserEnabled)
            {
                if (tmpLaserTime >= laserCooldown)
                {
                    laserEnabled = true;
                    coroutine = StartCoroutine(Laser());
                }
            }
        }

        /// <summary>
        /// Keeps the height within 0.1 of CharacterController.skinWidth by snapping back when
        /// outside. Example with a skinWidth of 0.08: y 0.25 is moved to 0.08, while y 0.15 stays.
        /// </summary>
        void FixYPosition()
        {
            var originY = CharacterController.skinWidth;
            var y = transform.position.y;
            if (y < originY - 0.1f || y > originY + 0.1f)
                Move(transform.GetXZPosition() + Vector3.up * originY);
        }

        /// <summary>
        /// x = -1 adds Reverse on track 1 and x = 1 removes it. Other values, such as 0, leave the
        /// tracks as they are.
        /// </summary>
        protected override void Face(int x, int z = 0)
        {
            if (x == 1 && reverseTrack != null)
            {
                skAnim.AnimationState.SetEmptyAnimation(reverseTrackNo, 0);
                reverseTrack = null;
            }
            else if (x == -1 && reverseTrack == null)
            {
                reverseTrack = skAnim.AnimationState.SetAnimation(reverseTrackNo, reverseAnim, false);
            }

            if (z == 1 && backTrack != null)
            {
                skAnim.AnimationState.SetAnimation(backTrackNo, backAnim, false);
                backTrack = null;
            }
            else if (z == -1 && backTrack == null)
            {
                backTrack = skAnim.AnimationState.SetEmptyAnimation(backTrackNo, 0);
            }
        }

        /// <summary>
        /// Alternates between axes on each call and points toward the player along the new axis. A
        /// tie goes to left or -z, because the comparisons are strict.
        /// </summary>
        void ChangeDir()
        {
            isHorizontal = !isHorizontal;

            if (isHorizontal)
            {
                dir = player.transform.position.x > transform.position.x ? Vector3.right : Vector3.left;
            }
            else
            {
                dir = player.transform.position.z > transform.position.z ? Vector3.forward : -Vector3.forward;
            }
        }

        /// <summary>
        /// For each active laser, a blocker that is remembered but now replaced by a different,
        /// farther hit cancels that laser. A missing hit counts as 200. Example: a wall remembered
        /// at 5 disappears and the next ray misses, so 200 &gt; 5 and the laser is cancelled.
        /// Otherwise the hit and distance are recorded, but hits in the player-hittable layer never
        /// become the remembered blocker.
        /// </summary>
        void Ray()
        {
            for (int i = 0; i < 4; i++)
            {
                if (isStrong || useIndex == i)
                {
                    var hit = laserTriggers[i].Ray();
                    var obj = hit.collider?.gameObject;
                    var dist = hit.collider == null ? 200 : hit.distance;

                    if (rayHits[i] != null
                        && rayHits[i] != obj
                        && rayDistances[i] < dist)
                    {
                        laserTriggers[i].CancelShooting();
                    }
                    else
                    {
                        if (hit.collider != null
                            && hit.collider.gameObject.layer != LayerMasks.playerHittablesLayer)
                        {
                            rayHits[i] = obj;
                        }
                        rayDistances[i] = dist;
                    }
                }
            }
        }

        /// <summary>
        /// For the weak version only, the beam is set perpendicular to the movement axis and toward
        /// the player. Horizontal movement picks 0 or 2 by z, and vertical movement picks 1 or 3 by
        /// x. The animation names pair 0, 1, 2, 3 with N, E, S, W. Example: going from 2 to 0 plays
        /// "Gun/Rotate_S_N". An unchanged index falls to the DirCross name.
        /// </summary>
        void SetUseIndex()
        {
            if (isStrong)
            {
                return;
            }

            var prevIndex = useIndex;

            if (isHorizontal)
            {
                if(player.transform.position.z > transform.position.z)
                {
                    useIndex = 0;
                }
                else
                {
                    useIndex = 2;
                }
            }
            else
            {
                if(player.transform.position.x > transform.position.x)
                {
                    useIndex = 1;
                }
                else
                {
                    useIndex = 3;
                }
            }

            var animation = string.Empty;
            if (prevIndex == 0 && useIndex == 1) animation = "Gun/E";
            else if (prevIndex == 0 && useIndex == 2) animation = "Gun/Rotate_E_S";
            else if (prevIndex == 0 && useIndex == 3) animation = "Gun/W";

            else if (prevIndex == 1 && useIndex == 0) animation = "Gun/N";
            else if (prevIndex == 1 && useIndex == 2) animation = "Gun/Rotate_E_S";
            else if (prevIndex == 1 && useIndex == 3) animation = "Gun/Rotate_E_W";

            else if (prevIndex == 2 && useIndex == 0) animation = "Gun/Rotate_S_N";
            else if (prevIndex == 2 && useIndex == 1) animation = "Gun/Rotate_S_E";
            else if (prevIndex == 2 && useIndex == 3) animation = "Gun/Rotate_S_W";

            else if (prevIndex == 3 && useIndex == 0) animation = "Gun/N";
            else if (prevIndex == 3 && useIndex == 1) animation = "Gun/Rotate_W_E";
            else if (prevIndex == 3 && useIndex == 2) animation = "Gun/Rotate_W_S";

            else
            {
                animation = "Gun/" + ((DirCross)useIndex).FastToString();
            }

            skAnim.AnimationState.SetAnimation(gunTrack, animation, false);

            // Moves the light to the gun muzzle: z 1.2 for index 0, x 0.5 for index 1, x -0.5 for
            // index 3, and the origin for index 2.
            laserLight.transform.SetLocalPositionZ(useIndex == 0 ? 1.2f : 0);
            laserLight.transform.SetLocalPositionX(useIndex == 0 || useIndex == 2 ? 0 : useIndex == 1 ? 0.5f : -0.5f);
        }

        /// <summary>
        /// Sequence: clear the blockers, aim, wait for the turn, start the active triggers, then
        /// wait trigger 0's laserDelay before showing the light. While firing, it rays every frame.
        /// Afterwards it cancels all triggers, waits the same delay again, and only then re-arms
        /// Move_Update.
        /// </summary>
        IEnumerator Laser()
        {
            for (int i = 0; i < rayHits.Length; i++)
                rayHits[i] = null;

            SetUseIndex();

            yield return new WaitForSeconds(waitRotateAnimDuration);

            for (int i = 0; i < laserTriggers.Length; i++)
            {
                if (isStrong || useIndex == i)
                    laserTriggers[i].StartShot();
            }

            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(laserStartClip);

            var wait = new WaitForSeconds(laserTriggers[0].laserDelay);
            yield return wait;

            laserLight.gameObject.SetActive(true);

            var tmpTime = 0f;
            while (tmpTime <= laserDutation && !IsLaserAllEnd())
            {
                Ray();

                tmpTime += Time.deltaTime;
                yield return null;

                // While time scale is 0, it holds without calling Ray.
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }

            laserLight.gameObject.SetActive(false);

            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(laserStopClip);

            foreach(var t in laserTriggers)
            {
                t.CancelShooting();
            }

            yield return wait;

            laserEnabled = false;         
            tmpLaserTime = 0;
        }

        /// <summary>
        /// True only when every trigger, used or not, reports IsEnd.
        /// </summary>
        bool IsLaserAllEnd()
        {
            foreach (var t in laserTriggers)
            {
                if (!t.IsEnd())
                    return false;
            }

            return true;
        }

        void Dead_Enter()
        {
            // Mirrors the skeleton when the last hit came from the +x side.
            if (LastHitInfo != null && LastHitInfo.pos.x > transform.position.x)
            {
                skAnim.skeleton.ScaleX = -1f;
            }

            Controller.SetMovement(Vector3.zero);
            this.StopCoroutineNullOK(coroutine);

            foreach (var t in laserTriggers)
            {
                t.CancelShooting();
            }

            skAnim.AnimationState.SetAnimation(baseTrack, "Dead", false);
            skAnim.AnimationState.SetEmptyAnimation(backTrackNo, 0);
            skAnim.AnimationState.SetEmptyAnimation(reverseTrackNo, 0);

            laserLight.gameObject.SetActive(false);

            if (isStrong)
            {
                // The strong version passes its Lv2 sprite to Blow.
                blowObject.Blow(lv2LaderSprite, GetDamageDir());
            }
            else
            {
                blowObject.Blow(GetDamageDir());
            }

            // Reparented beside this enemy after blowing, so it leaves this enemy's transform.
            blowObject.transform.parent = transform.parent;

            deadPart.Blow(GetDamageDir());
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Hides every laser's visuals whenever the enemy is disabled.
            foreach (var t in laserTriggers)
                t.Laser.HideLaser();
        }
    }
}
