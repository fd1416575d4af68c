/*
 * Drives a continuous laser: Awake creates the laser and an optional charge visual as children,
 * and Shot plays the start sound and charge animation, waits laserDelay, then turns the beams and
 * loop sound on. While laserEnable is set, Update re-aims the laser at the computed shot vector
 * and casts its ray each frame. The beam keeps firing until CancelShooting starts ShotEnd, which
 * turns it off, plays the end sound and a shrink animation over a quarter of laserDelay, and only
 * then stops the tracking. IsEnd reports whether that end sequence has begun.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyLaserTrigger : EnemyGunTrigger
    {
        public Laser Laser { get; private set; }

        //レーザーの見た目
        public Laser laserPrefab;

        //レーザーチャージ中の見た目
        public GameObject laserChargePrefab;

        //レーザーの太さ
        public float laserWidth;

        //開始前からレーザーの予測線表示するまでの時間
        public float laserDelay;

        //レーザーエフェクトの大きさ
        public Vector3 effectScale;

        //レーザー発射前の音
        public AudioClip startClip;

        //出力終了時の音
        public AudioClip endClip;

        //射撃時のループサウンド
        public AudioSource loopSource;

        //レイの始点用の位置
        public Transform rayOffsetCenter;

        //射撃中フラグを管理する
        bool laserEnable;

        //チャージ中のエフェクトオブジェクト
        GameObject laserCharge;

        bool isEndCalled;

        WaitForSeconds startWait;
        WaitForSeconds endWait;

        protected override void Awake()
        {
            base.Awake();
            // Starting true means a cancel before any shot does not run ShotEnd.
            isEndCalled = true;

            Laser = Instantiate(laserPrefab, transform);
            Laser.RayOffsetCenter = rayOffsetCenter;
            Laser.LaserWidth = laserWidth;
            Laser.SetScale(effectScale);

            if (laserChargePrefab != null)
            {
                laserCharge = Instantiate(laserChargePrefab, transform);
                laserCharge.SetActive(false);
            }
        }

        public override void CreateWait()
        {
            base.CreateWait();
            // Unlike the base waits, these are always built; for example, laserDelay 2 gives a 2
            // second charge and a 0.5 second end.
            startWait = new WaitForSeconds(laserDelay);
            endWait = new WaitForSeconds(laserDelay / 4);
        }

        protected override void Update()
        {
            base.Update();
            if (!laserEnable) return;
            CalcShotVector();
            Laser.transform.position = ShotPosition;
            Laser.transform.forward = ShotForward;
            Laser.Ray();
        }

        protected override IEnumerator Shot()
        {
            isEndCalled = false;
            // Setting laserEnable here makes Update aim and cast the beam during the charge as
            // well.
            laserEnable = true;

            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(startClip);

            CalcShotVector();
            Laser.StartLaserAnim(true, laserDelay);

            if (laserCharge != null)
            {
                laserCharge.SetActive(true);
                laserCharge.transform.position = ShotPosition;
            }

            if (startWait != null) yield return startWait;

            laserCharge?.SetActive(false);
            Laser.ToggleLasers(true);

            if (loopSource != null) loopSource.Play();
        }

        IEnumerator ShotEnd()
        {
            // Set first so a second CancelShooting during the end animation does not start it
            // again.
            isEndCalled = true;
            Laser.ToggleLasers(false);
            laserCharge?.SetActive(false);

            if (loopSource != null) loopSource?.Stop();
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(endClip);
            Laser.StartLaserAnim(false, laserDelay / 4);
            if (endWait != null) yield return endWait;
            // Tracking stops only after the end wait, so the beam keeps following the muzzle while
            // it shrinks.
            laserEnable = false;
        }

        public RaycastHit Ray()
        {
            return Laser.Ray();
        }

        public bool IsEnd()
        {
            return isEndCalled;
        }

        public override void CancelShooting()
        {
            base.CancelShooting();
            // base.CancelShooting has already stopped Shot, so ShotEnd runs as a separate
            // coroutine.
            if (!isEndCalled) StartCoroutine(ShotEnd());
        }
    }
}
