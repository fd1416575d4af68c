/*
 * A flying enemy that crosses the XZ plane on a diagonal, bounces off whatever layerMask hits, and
 * fires all its gun triggers while it holds full speed. Init_Enter picks the skin, randomizes
 * acceleration and builds the first direction, then sends the strong variant to Idle and the
 * normal one to Move. The normal variant speeds up steadily toward moveSpeed, with chargeEffect
 * shown during the speed-up. The strong variant repeats a cycle: in Idle it drifts toward the
 * player while charging, then it dashes diagonally toward them at moveSpeed, slows after
 * movingDuration and goes back to Idle. Every frame, Update pulses the emission of a per-instance
 * material copy. Dead_Enter stops the effects and throws the parts off.
 */
using UnityEngine;

namespace Alvimex
{
    public class DashSpreader : Enemy
    {
        [SerializeField] private bool isStrong;
        [SerializeField] private float shotCoolTime;
        [SerializeField] private float moveSpeed;
        [SerializeField] private float rayDistance;
        [SerializeField] private float moveAngle;
        [SerializeField] private float acceleration;
        [SerializeField] private float accelerationRandomMulti;
        [SerializeField] private LayerMask layerMask;
        [SerializeField] private ParticleSystem chargeEffect;
        [SerializeField] private GameObject boosterLight;
        [SerializeField] private DeadPart deadPart;
        [SerializeField] private EnemyGunTrigger[] triggers;
        [SerializeField] private BlownObject[] blowObjects;

        [SerializeField, Header("Effect")] private float effectSpeed;
        [SerializeField] private Color[] effectColors;
        [SerializeField] private float[] effectPowers;
        [SerializeField] private ParticleSystem boosterParticle;

        [SerializeField, Header("Lv1")] private float chargeStartSpeed;

        [SerializeField, Header("Lv2")] private float slowMoveSpeed;
        [SerializeField] private float firstReadyDuration;
        [SerializeField] private float chargeStartTime;
        [SerializeField] private float readyDuration;
        [SerializeField] private float movingDuration;
        [SerializeField] private float deaccelation;
        [SerializeField] private Sprite[] lv2WingSprites;

        [SerializeField] private bool isDirSet;

        private Vector3 dir;
        private Material effectMaterial;
        private Spine.TrackEntry shotTrack;

        private float currentMoveSpeed, shotTime;
        private bool isShotReady;
        private bool isFirstReady;
        private bool isSlowDown;

        protected override void Awake()
        {
            base.Awake();
            chargeEffect.Stop();
        }

        private void Init_Enter()
        {
            // A fresh Material per instance lets the emission pulse in Update change this enemy's
            // "EffectWhite" slot without touching originalMaterial.
            effectMaterial = new Material(originalMaterial);
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isStrong ? "Lv2" : "Lv1"));
            skAnim.SetSlotMaterial("EffectWhite", effectMaterial);

            skAnim.AnimationState.SetAnimation(0, "Fly", true);
            skAnim.AnimationState.SetAnimation(2, "BoosterFrameAnimation", true);
            skAnim.AnimationState.SetAnimation(3, "BoosterAnimationNormal", true);

            SetAirEnemy();
            // Scales acceleration by a random factor, e.g. accelerationRandomMulti 0.2 gives a
            // factor between 0.8 and 1.2, so spawned copies reach full speed at different moments.
            acceleration *= UnityEngine.Random.Range(1f - accelerationRandomMulti, 1f + accelerationRandomMulti);
            FacingMode = FacingMode.MoveDir;
            if (isDirSet)
            {
                Face((int)skAnim.skeleton.ScaleX);
            }
            else
            {
                FaceToPlayer();
            }
            // Rotates the X axis by moveAngle around Y to get a unit vector on the XZ plane; x
            // then takes the sign of GetDir() and z a random sign.
            dir = Quaternion.AngleAxis(moveAngle, UnityEngine.Vector3.up) * UnityEngine.Vector3.right;
            dir.x *= GetDir();
            // The integer Random.Range(0, 2) returns 0 or 1, so each z direction has an even
            // chance.
            dir.z *= UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1;
            boosterParticle.Play();
            isFirstReady = true;
            if (isStrong)
            {
                fsm.ChangeState(EnemyStates.Idle);
            }
            else
            {
                fsm.ChangeState(EnemyStates.Move);
            }
        }

        #region Idle
        private void Idle_Enter()
        {
            skAnim.AnimationState.SetAnimation(3, "BoosterAnimationWeak", true);
        }

        private void Idle_Update()
        {
            // The normalized vector toward the player is scaled by slowMoveSpeed, so the enemy
            // drifts slowly at the player while the charge builds.
            Controller.SetMovement((player.transform.position - transform.position).normalized * slowMoveSpeed);
            fsm.tmpTime += UnityEngine.Time.deltaTime;
            // The first wait after Init uses firstReadyDuration and every later one uses
            // readyDuration, because isFirstReady is cleared when the first dash starts.
            if (fsm.tmpTime >= GetReadyDuration())
            {
                // Aims horizontally at the player, then tilts by moveAngle toward the player's z
                // side. Example: player to the right and at higher z gives dir (1,0,0), rotated by
                // -moveAngle; with 45 that is about (0.71, 0, 0.71).
                dir = player.transform.position.x > transform.position.x ? UnityEngine.Vector3.right : UnityEngine.Vector3.left;
                if (player.transform.position.z > transform.position.z)
                {
                    dir = Quaternion.AngleAxis(dir.x * -moveAngle, UnityEngine.Vector3.up) * dir;
                }
                else
                {
                    dir = Quaternion.AngleAxis(dir.x * moveAngle, UnityEngine.Vector3.up) * dir;
                }
                skAnim.AnimationState.SetAnimation(3, "BoosterAnimationStrong", true);
                chargeEffect.Stop();
                isFirstReady = false;

                fsm.ChangeState(EnemyStates.Move);
            }
            else if (fsm.tmpTime >= GetReadyDuration() - chargeStartTime && chargeEffect.isStopped)
            {
                chargeEffect.Play();
            }

            // The charge effect is moved to the first trigger's muzzle every frame so it follows
            // the enemy as it drifts.
            triggers[0].CalcShotVector();
            chargeEffect.transform.position = triggers[0].ShotPosition;
        }

        private float GetReadyDuration()
        {
            if (!isFirstReady)
            {
                return readyDuration;
            }

            return firstReadyDuration;
        }
        #endregion

        protected override void Update()
        {
            base.Update();

            if (IsDead())
                return;

            // PingPong makes a 0→1→0 triangle wave with a period of 2 / effectSpeed seconds (1
            // second for effectSpeed 2); it blends both the emission colour and the power between
            // index 0 and index 1.
            float emission = UnityEngine.Mathf.PingPong(Time.time * effectSpeed, 1.0f);
            effectMaterial.SetColor(Consts.emissionColorId, UnityEngine.Color.Lerp(effectColors[0], effectColors[1], emission));
            effectMaterial.SetFloat(Consts.emissionPowerId, UnityEngine.Mathf.Lerp(effectPowers[0], effectPowers[1], emission));
        }

        private void Move_Enter()
        {
            // When the strong variant enters Move it restarts at full speed, so shooting is
            // possible at once. The normal variant keeps currentMoveSpeed and keeps accelerating.
            shotTime = 0;
            if (isStrong)
            {
                currentMoveSpeed = moveSpeed;
                isSlowDown = false;
            }
        }

        protected void Move_Update()
        {
            // Two thin box casts look ahead along the sign of dir.x and dir.z. A hit flips only
            // that component, so the enemy bounces off walls like a ball. Mathf.Sign(0) is 1, so a
            // zero component probes the positive side.
            var pos = transform.position + UnityEngine.Vector3.up * Consts.defaultYPlane;
            var halfExtents = new UnityEngine.Vector3(0.1f, 0.5f, 0.5f);
            if (Physics.BoxCast(pos, halfExtents, UnityEngine.Mathf.Sign(dir.x) * UnityEngine.Vector3.right, UnityEngine.Quaternion.identity, rayDistance, layerMask))
            {
                dir.x *= -1;
            }

            halfExtents = new UnityEngine.Vector3(0.5f, 0.5f, 0.1f);
            if (Physics.BoxCast(pos, halfExtents, UnityEngine.Mathf.Sign(dir.z) * Vector3.forward, UnityEngine.Quaternion.identity, rayDistance, layerMask))
            {
                dir.z *= -1;
            }

            shotTime += UnityEngine.Time.deltaTime;
            // isShotReady still holds the value from the previous frame's move step. At full speed
            // the enemy fires once every shotCoolTime seconds.
            if (isShotReady && shotTime >= shotCoolTime)
            {
                shotTime = 0;
                Shot();
            }

            if (isStrong)
            {
                StrongMove();
            }
            else
            {
                NormalMove();
            }

            FixYPosition();
        }

        /// <summary>
        /// Keeps the height within 0.1 of the controller's skinWidth. For example, a skinWidth of
        /// 0.08 allows -0.02 to 0.18, and anything outside that range is moved back to exactly
        /// skinWidth.
        /// </summary>
        private void FixYPosition()
        {
            var skinWidth = CharacterController.skinWidth;
            var yPos = transform.position.y;
            if (yPos < skinWidth - 0.1f || yPos > skinWidth + 0.1f)
            {
                Move(transform.GetXZPosition() + UnityEngine.Vector3.up * skinWidth);
            }
        }

        private void NormalMove()
        {
            // Clamping to 0..moveSpeed stops the speed at the cap, so isShotReady turns true
            // exactly when the cap is reached and stays true.
            currentMoveSpeed = Mathf.Clamp(currentMoveSpeed + acceleration * UnityEngine.Time.deltaTime, 0, moveSpeed);
            // The charge effect plays only while the speed is between chargeStartSpeed and
            // moveSpeed. It stops once shooting is ready.
            if (chargeEffect.isStopped && currentMoveSpeed >= chargeStartSpeed && currentMoveSpeed < moveSpeed)
            {
                chargeEffect.Play();
            }
            if (isShotReady)
            {
                chargeEffect.Stop();
            }
            if (chargeEffect.isPlaying)
            {
                triggers[0].CalcShotVector();
                chargeEffect.transform.position = triggers[0].ShotPosition;
            }
            isShotReady = currentMoveSpeed >= moveSpeed;
            Controller.SetMovement(dir * currentMoveSpeed);
        }

        #region StrongMove
        private void StrongMove()
        {
            // The dash lasts for movingDuration, measured with fsm.tmpTime. After that the enemy
            // slows down by deaccelation per second until it is at or below slowMoveSpeed, and
            // then it returns to Idle.
            if (fsm.tmpTime >= movingDuration)
            {
                if (currentMoveSpeed <= slowMoveSpeed)
                {
                    fsm.ChangeState(EnemyStates.Idle);
                }
                else
                {
                    // isSlowDown makes the weak booster animation get set only once per slow-down,
                    // not every frame.
                    if (!isSlowDown)
                        skAnim.AnimationState.SetAnimation(3, "BoosterAnimationWeak", true);
                    isSlowDown = true;
                    currentMoveSpeed = Mathf.Clamp(currentMoveSpeed - deaccelation * UnityEngine.Time.deltaTime, 0, moveSpeed);
                }
            }
            // Shooting stops as soon as the slow-down drops the speed below moveSpeed.
            isShotReady = currentMoveSpeed >= moveSpeed;
            Controller.SetMovement(dir * currentMoveSpeed);
        }
        #endregion

        private void Shot()
        {
            // Only the first shot creates the "Shot" entry on track 1. Later shots rewind the
            // stored entry to time 0 and do not set a new animation.
            if (shotTrack == null)
                shotTrack = skAnim.AnimationState.SetAnimation(1, "Shot", false);
            shotTrack.TrackTime = 0;
            foreach (var item in triggers)
            {
                item.StartShot();
            }
        }

        #region ▣ Dead
        private void Dead_Enter()
        {
            // Stops the guns, movement, booster visuals and tracks 1–3 so that only the "Dead"
            // animation on track 0 is left.
            foreach (var item in triggers)
            {
                item.CancelShooting();
            }
            Controller.SetMovement(UnityEngine.Vector3.zero);
            chargeEffect.gameObject.SetActive(false);
            boosterLight.SetActive(false);
            boosterParticle.Stop();
            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
            skAnim.AnimationState.SetEmptyAnimation(2, 0);
            skAnim.AnimationState.SetEmptyAnimation(3, 0);
            // The strong variant passes lv2WingSprites[i], so that array needs at least as many
            // entries as blowObjects. Each part is moved to this enemy's parent so it is no longer
            // a child of the enemy.
            for (int i = 0; i < blowObjects.Length; i++)
            {
                if (isStrong)
                    blowObjects[i].Blow(lv2WingSprites[i], GetDamageDir(), 1);
                else
                    blowObjects[i].Blow(GetDamageDir());
                blowObjects[i].transform.parent = transform.parent;
            }
            deadPart.Blow(GetDamageDir());
        }
        #endregion
    }
}
