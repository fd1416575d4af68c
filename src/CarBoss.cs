/*
 * A boss car carrying three riders, a driver and two gun units, whose behaviour runs as coroutines
 * named after the fsm states. Leave lifts the car and drives it off to spawnX. Charge then makes
 * two drive-by shooting passes in random gatling or non-gatling order, followed by a stop at the
 * centre. That stop fills a list of four attacks, which NextFsm pops at random until it is empty,
 * and then Leave comes round again. A mine hit during Leave or Charge doubles damage and forces
 * Stun, which cancels the drive, pulls the car back toward x = 0 and refills the attack list.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
    public class CarBoss : Boss
    {
        private enum DriveShotState
        {
            Ready, Shot, End
        }

        [Header("Roboko")]
        [SerializeField] private DriverRoboko driverPrefab;
        [SerializeField] private CarGunRoboko gunRobokoPrefab;

        [SerializeField] private Transform[] robokoPoints_R;
        [SerializeField] private Transform[] robokoPoints_L;

        [Header("Strong or Normal")]
        [SerializeField] private ParticleSystem[] driveEffects;
        [SerializeField] private GameObject[] lights;
        [SerializeField] private Material[] emissionMaterials;
        [Header("Drive")]
        [SerializeField] private Transform liftPoint;
        [SerializeField] private float driveDuration;
        [SerializeField] private float driveCooldown;
        [SerializeField] private float driveEffectStartTime;
        [SerializeField] private float spawnX;
        [SerializeField] private float shotX;
        [SerializeField] private float driveMinZ;
        [SerializeField] private float driveMaxZ;
        [SerializeField] private AudioClip driveStopClip;
        [SerializeField] private AudioClip driveStartClip;
        [SerializeField] private AudioSource drivingAudioSource;
        [SerializeField] private float stunFixPosTimeMulti = 4;
        [SerializeField] private float stunNeedFixPosX = 8;

        [Header("Stun")]
        [SerializeField] private float mineDamageDuration;
        [SerializeField] private EffectDefine stunEffect;
        [SerializeField] private float mineStunY;

        [Header("Round")]
        [SerializeField] private float roundSpeed;
        [SerializeField] private WaitPair roundWait;
        [SerializeField] private float roundDuration;

        [Header("Random")]
        [SerializeField] private float randomShotDuration;
        [SerializeField] private WaitPair randomShotWait;

        [Header("Gatling")]
        [SerializeField] private float gatlingAimShotDuration;
        [SerializeField] private WaitPair gatlingAimWait;
        [Header("Missile")]
        [SerializeField] private WaitPair missileWait;

        private Tweener tweener;
        private Coroutine driveCoroutine;

        /// <summary>
        /// Holds the driver and both gun units in one array, so per-rider calls (stun, ready, dead)
        /// reach all three.
        /// </summary>
        private CarRoboko[] carRobokos;
        private DriverRoboko driver;
        private CarGunRoboko[] gunRobokos = new CarGunRoboko[2];
        private CarBossSideGlow[] sideGlows;
        private Spine.Unity.SkeletonRenderSeparator separator;
        /// <summary>
        /// Set to 1 for strong and 0 for normal, and used to index lights, emissionMaterials and
        /// driveEffects, so each of those needs at least two entries.
        /// </summary>
        private int index;

        protected override void Awake()
        {
            base.Awake();

            // Outside-range kill is switched off for this boss.
            enableOutRangeKill = false; // 本体以外でじゃマーク立てるとバグる

            // All riders are parented under the skeleton's first child so they move with the car
            // body.
            var transform = skAnim.transform.GetChild(0);

            driver = Instantiate(driverPrefab, transform);
            gunRobokos[0] = Instantiate(gunRobokoPrefab, transform);
            // With int arguments the upper bound is exclusive, so the front gun gets a z death
            // velocity of -3 to -1 and the back gun gets 0 to 2.
            gunRobokos[0].deadVelocity.z = Random.Range(-3, 0);
            gunRobokos[1] = Instantiate(gunRobokoPrefab, transform);
            gunRobokos[1].deadVelocity.z = Random.Range(0, 3);
            gunRobokos[1].IsBack = true;
            carRobokos = new CarRoboko[] { driver, gunRobokos[0], gunRobokos[1] };

            foreach (var carRoboko in carRobokos) carRoboko.SetCarBoss(this, IsStrong);
            // Facing right here also moves the riders onto robokoPoints_R.
            Face(1);
            SetStrongNormal();
        }

        private void SetStrongNormal()
        {
            index = IsStrong ? 1 : 0;
            lights[index].SetActive(true);
            skAnim.SetSlotMaterial("CarBodyBack_Emission", emissionMaterials[index]);
            skAnim.SetSlotMaterial("CarBodyFront_Emission", emissionMaterials[index]);
            skAnim.SetSlotMaterial("Hover_Emission", emissionMaterials[index]);
        }

        protected override void Start()
        {
            base.Start();

            sideGlows = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetComponents<CarBossSideGlow>();

            // わざと描画順を逆転させるために、スケルトンを分割しています
            separator = Spine.Unity.SkeletonRenderSeparator.AddToSkeletonRenderer(skAnim, 0, 0, 5, 0, true);
            separator.partsRenderers[0].transform.AddLocalPositionZ(0.1f);
            separator.partsRenderers[0].gameObject.layer = LayerMasks.enemyLayer;
            separator.partsRenderers[0].MeshRenderer.renderingLayerMask = 3;
            separator.partsRenderers[1].gameObject.layer = LayerMasks.enemyLayer;
            separator.partsRenderers[1].MeshRenderer.renderingLayerMask = 3;
            skAnim.LateUpdate();
        }

        /// <summary>
        /// Easy difficulty waits 2 seconds after a gatling aim volley; strong waits 1.
        /// </summary>
        protected override void SetEasy() => gatlingAimWait.cooldown = 2;
        protected override void SetStrong() => gatlingAimWait.cooldown = 1;

        private IEnumerator Init_Enter()
        {
            skAnim.AnimationState.SetAnimation(0, "Idle", false);


            // When the intro is not skipped, it waits for the camera move, lets normal-difficulty
            // riders play their entry, then waits the 0.2 s stay.
            if (!IsSkipInit())
            {
                yield return new WaitForSeconds(GetInitCameraMoveDelay());
                if (!IsStrong)
                {
                    foreach (var carRoboko in carRobokos) carRoboko.OnInitEnter();
                }

                yield return new WaitForSeconds(GetInitCameraStayDuration());
            }

            IsDisabledEnemyMark = false;

            // Repeat mode skips the drive-off and goes straight to the centre stop, which reaches
            // Repeat through NextFsm.
            if (isRepeatState) StartCoroutine(ChargeCenter());
            else fsm.ChangeState(EnemyStates.Leave);
        }

        private void InitStateList()
        {
            // The list is refilled after every centre stop and every stun, so each attack runs
            // once per cycle before NextFsm falls back to Leave.
            nextStateList = new List<EnemyStates>() {
                EnemyStates.RoundShot,
                EnemyStates.RandomShot,
                EnemyStates.AimShot,
                EnemyStates.Missile
            };
        }

        protected override void Face(int x, int z = 0)
        {
            base.Face(x, z);

            // x of 1 uses the right-side seat points; any other value uses the left ones, and
            // indices 0 to 2 map to driver, front gun and back gun.
            var pointSrc = (x == 1) ? robokoPoints_R : robokoPoints_L;

            // 位置調整
            driver.transform.position = pointSrc[0].position;
            gunRobokos[0].transform.position = pointSrc[1].position;
            gunRobokos[1].transform.position = pointSrc[2].position;

            foreach (var carRoboko in carRobokos) carRoboko.Face(x);
        }

        private IEnumerator AimShot_Enter()
        {
            yield return gatlingAimWait.DelayWait;
            // Both gun units fire together; the coroutine waits the shot duration itself rather
            // than waiting on the guns.
            foreach (var guns in gunRobokos) guns.AimShot(gatlingAimShotDuration);

            yield return new WaitForSeconds(gatlingAimShotDuration);
            yield return gatlingAimWait.CooldownWait;
            NextFsm();
        }

        private void ShowGlow()
        {
            foreach (var sideGlow in sideGlows)
            {
                // Lights the glows flagged isLeft when facing 1 and the others when facing -1,
                // which is the side the charge starts from at -GetDir() * spawnX.
                if (sideGlow.isLeft && GetDir() == 1) sideGlow.ShowGlow();
                else if (!sideGlow.isLeft && GetDir() == -1) sideGlow.ShowGlow();
            }
        }

        private IEnumerator Charge_Enter()
        {
            // Pops 0 and 1 once each, so the two side passes use gatling once and the other shot
            // once, in random order.
            var list = new List<int>() { 0, 1 };
            for (int i = 0; i < 3; i++)
            {
                // Each pass flips the facing, so consecutive passes cross the arena in opposite
                // directions.
                Face(-GetDir());
                SetDriveEffect();
                ShowGlow();
                transform.SetPositionX(-GetDir() * spawnX);
                // Each pass lines up with the player's current z, kept within the drive lane.
                transform.SetPositionZ(Mathf.Clamp(player.transform.position.z, driveMinZ, driveMaxZ));
                IsDisabledEnemyMark = false;
                if (i == 2)
                {
                    // 真ん中
                    yield return driveCoroutine = StartCoroutine(ChargeCenter());
                }
                else
                {
                    yield return driveCoroutine = StartCoroutine(DriveShot(list.PopRandom() == 0));
                }


                // Between passes the car can't be targeted or hit, and the player's lock is
                // dropped while it is off screen.
                IsDisabledEnemyMark = true;
                ToggleHitter(false);
                player.Aim.ResetTarget(); // ターゲット解除
                yield return new WaitForSeconds(driveCooldown);
                ToggleHitter(true);
            }
        }

        private IEnumerator DriveShot(bool isGatling)
        {
            // Drives linearly from the entry side to GetDir() * spawnX over driveDuration; the
            // loop below only watches the x position.
            tweener = transform.DOMove(new Vector3(GetDir() * spawnX, 0, transform.position.z), driveDuration).SetEase(Ease.Linear).SetLink(gameObject);

            var shotState = DriveShotState.Ready;

            while (true)
            {
                // Shooting runs only across the middle band: for dir 1 it starts once x >= -shotX
                // and stops at x >= shotX, and the state enum keeps each edge firing once.
                if (IsReachX(-shotX) && shotState == DriveShotState.Ready)
                {
                    drivingAudioSource.Play();
                    shotState = DriveShotState.Shot;
                    foreach (var guns in gunRobokos) guns.StartDriveShot(isGatling, GetDir());
                }

                // The exit check comes before the stop check, so the pass ends as soon as x
                // reaches spawnX.
                if (IsReachX(spawnX))
                {
                    break;
                }

                if (IsReachX(shotX) && shotState == DriveShotState.Shot)
                {
                    shotState = DriveShotState.End;
                    foreach (var guns in gunRobokos) guns.StopDriveShot();
                }

                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) yield return null;
            }
        }

        private void SetDriveEffect()
        {
            // Mirrors the active drive effect behind the car for the current facing.
            driveEffects[index].transform.SetLocalPositionX(-12.95f * GetDir());
            driveEffects[index].transform.SetEulerAnglesY(90 * GetDir());
        }

        /// <summary>
        /// ドライブ移動時と戦闘中の見た目を戻す
        /// </summary>
        private void StopDrive()
        {
            skAnim.AnimationState.SetAnimation(0, "Idle", false);

            // Lowers the hover lift back to ground over one second.
            liftPoint.DOMoveY(0, 1).SetLink(gameObject);
            drivingAudioSource.Stop();
            driveEffects[index].Stop();

            // Ends any running drive pass, so calling this from a stun or death halts the movement
            // loop too.
            this.StopCoroutineNullOK(driveCoroutine);
            driveCoroutine = null;
        }

        private IEnumerator ChargeCenter()
        {
            foreach (var gun in gunRobokos) gun.Face(GetDir());
            // z is snapped to 0 first, so the eased move to the origin only travels along x.
            transform.SetPositionZ(0); // 座標補正
            tweener = transform.DOMove(new Vector3(0, 0, 0), driveDuration / 2.0f).SetEase(Ease.OutSine).SetLink(gameObject);

            yield return new WaitForSeconds(driveDuration / 2.0f);

            StopDrive();

            driver.Stand(GetDir());
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(driveStopClip);

            // Stopping at the centre refills the attack list before the first attack is chosen.
            InitStateList();

            NextFsm();
        }

        private IEnumerator Leave_Enter()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(driveStartClip);

            // On strong difficulty the guns are readied and fire homing lasers while the car pulls
            // away.
            if (IsStrong)
            {
                foreach (var roboko in carRobokos) roboko.ReadyGun();
                driver.Sit(GetDir());
                foreach (var guns in gunRobokos) guns.HomingLaserShot();
            }

            skAnim.AnimationState.SetAnimation(0, "Drive", true);

            // The car first rises to 0.5 over one second before it starts moving.
            yield return liftPoint.DOMoveY(0.5f, 1).SetLink(gameObject).WaitForCompletion();

            // Eases in toward the exit side over half the drive duration.
            tweener = transform.DOMove(new Vector3(GetDir() * spawnX, 0, transform.position.z), driveDuration / 2.0f).SetEase(Ease.InSine).SetLink(gameObject);

            bool isDriveEffectStarted = false;

            while (true)
            {
                // The engine sound and trail start once, after driveEffectStartTime has passed in
                // this state.
                if (!isDriveEffectStarted && fsm.tmpTime >= driveEffectStartTime && !drivingAudioSource.isPlaying)
                {
                    isDriveEffectStarted = true;
                    drivingAudioSource.Play();
                    driveEffects[index].Play();

                    SetDriveEffect();


                }

                if (IsReachX(spawnX))
                {
                    break;
                }

                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) yield return null;
            }

            foreach (var roboko in carRobokos) roboko.ReadyGun();

            player.Aim.ResetTarget(); // ターゲット解除

            // The car is unhittable while off screen, then Charge begins.
            ToggleHitter(false);
            yield return new WaitForSeconds(driveCooldown);
            ToggleHitter(true);

            fsm.ChangeState(EnemyStates.Charge);
        }

        private IEnumerator Missile_Enter()
        {
            yield return missileWait.DelayWait;

            // ミサイル発射
            for (int i = 0; i < gunRobokos.Length; i++)
            {
                // Each gun gets its own index so the two launches can differ.
                gunRobokos[i].MissileShot(i);
            }

            // ミサイル終わるの待ち
            yield return new WaitUntil(() => gunRobokos[0].IsOnAttackEndCalled && gunRobokos[1].IsOnAttackEndCalled);

            yield return missileWait.CooldownWait;
            NextFsm();

        }

        private IEnumerator RoundShot_Enter()
        {
            // The driver's throw runs from before the delay until the round shot ends.
            driver.StartThrow();
            yield return roundWait.DelayWait;

            foreach (var guns in gunRobokos) guns.RoundShot(roundDuration, roundSpeed);

            yield return new WaitForSeconds(roundDuration);
            driver.StopThrow();

            yield return roundWait.CooldownWait;

            NextFsm();
        }

        private IEnumerator RandomShot_Enter()
        {
            driver.StartThrow();
            yield return randomShotWait.DelayWait;
            foreach (var guns in gunRobokos) guns.RandomShot(randomShotDuration);
            yield return new WaitForSeconds(randomShotDuration);
            driver.StopThrow();

            yield return randomShotWait.CooldownWait;

            NextFsm();
        }

        private IEnumerator Stun_Enter()
        {
            // Stun can interrupt any state, so drive, tweens and shooting are cancelled first.
            CancelAll();
            skAnim.AnimationState.SetAnimation(0, "Stun", false);
            stunEffect.Play();
            foreach (var carRoboko in carRobokos) carRoboko.StartStun();

            yield return new WaitForSeconds(mineDamageDuration);
            foreach (var carRoboko in carRobokos) carRoboko.EndStun();
            stunEffect.Stop();

            // 戻る
            var targetPos = new Vector3(0, 0, transform.position.z);
            var distance = Vector3.Distance(transform.position, targetPos);
            if (distance > stunNeedFixPosX)
            {
                // Uses the drive speed, 2 * spawnX per driveDuration, slowed by
                // stunFixPosTimeMulti. For example, spawnX 10 and driveDuration 4 give a speed of
                // 5, so a distance of 12 takes 2.4 × 4 = 9.6 s. Distances up to stunNeedFixPosX
                // (default 8) don't move the car at all.
                var time = distance / (2.0f * spawnX / driveDuration) * stunFixPosTimeMulti;
                tweener = transform.DOMove(targetPos, time).SetEase(Ease.InOutSine).SetLink(gameObject);
                yield return new WaitForSeconds(time);
            }

            // 立たせる
            driver.Stand(GetDir());
            foreach (var carRoboko in carRobokos) carRoboko.ReadyGun();
            InitStateList();
            skAnim.AnimationState.SetAnimation(0, "Idle", false);
            NextFsm();
        }

        private bool IsReachX(float targetX)
        {
            // targetX is mirrored by direction: for dir -1, IsReachX(spawnX) is true once x <=
            // -spawnX.
            if (GetDir() > 0 && transform.position.x >= targetX) return true;
            if (GetDir() < 0 && transform.position.x <= -targetX) return true;
            return false;
        }

        protected override void NextFsm()
        {
            // Repeat mode goes through the Repeat state, which waits repeatDelay and re-enters
            // repeatState.
            if (isRepeatState)
            {
                fsm.ChangeState(EnemyStates.Repeat);
                return;
            }

            EnemyStates nextState = EnemyStates.Leave;
            // An empty list sends the car to Leave, starting a new drive cycle.
            if (nextStateList.Count > 0) nextState = nextStateList.PopRandom();
            fsm.ChangeState(nextState);
        }

        protected override int CalcDamage(HitInfo hitInfo)
        {
            var val = base.CalcDamage(hitInfo);
            // A qualifying mine hit doubles damage, for example 30 to 60, and makes the damage
            // display blink.
            if (IsDrivingHitMine())
            {
                val *= 2;
                damageInfo.isBlink = true;
            }

            return val;
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);

            // The same mine check forces Stun after the damage is applied.
            if (IsDrivingHitMine()) fsm.ChangeState(EnemyStates.Stun);
        }

        private bool IsDrivingHitMine()
        {
            // Counts only mine damage from a source at or below mineStunY, taken while driving
            // (Leave or Charge) and while still alive.
            return HasDamageSourceFlag(DamageSourceFlags.Mine) && LastHitInfo != null && LastHitInfo.source.transform.position.y <= mineStunY
                    && (fsm.State == EnemyStates.Leave || fsm.State == EnemyStates.Charge) && !IsDead();
        }

        /// <summary>
        /// 強制停止処理
        /// </summary>
        private void CancelAll()
        {
            // 気絶上書き
            stunEffect.Stop(); //　攻撃コルーチンかぶるので止める
            foreach (var carRoboko in carRobokos) carRoboko.EndStun();
            // The tween is killed before StopDrive so the car stays where the cancel caught it.
            tweener?.Kill();
            foreach (var gun in gunRobokos) gun.CancelShooting();
            StopDrive();
        }

        // Deadのみガンロボに攻撃させない
        private void Dead_Enter()
        {
            CancelAll();
            foreach (var carRoboko in carRobokos) carRoboko.OnDead();
            lights[index].SetActive(false);

            // Moving both split renderers off the enemy layer at death undoes the layer set in
            // Start.
            separator.partsRenderers[0].gameObject.layer = LayerMasks.defaultLayer;
            separator.partsRenderers[1].gameObject.layer = LayerMasks.defaultLayer;
        }

        public override void PlayLastExplosion()
        {
            base.PlayLastExplosion();
            foreach (var carRoboko in carRobokos) carRoboko.OnDeadLastExplosion();
        }

        protected IEnumerator Repeat_Enter()
        {
            yield return new WaitForSeconds(repeatDelay);
            fsm.ChangeState(repeatState);
        }


        public override float GetInitCameraStayDuration()
        {
            // The boss holds the intro camera for only 0.2 s.
            return 0.2f;
        }
    }
}
