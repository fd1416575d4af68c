/*
 * Drives a floor spike trap, built on ContinuousDamageArea, with a per-frame state machine timed
 * by tmpTime. After bootDuration it cycles Down, Upping, Downing and back to Down. Collisions are
 * on only during part of each rise. A BattleRoomEnd event, received through KdSubject, moves it to
 * Finish, where the spikes sink and stay down. With isAlwaysOn the state machine is skipped and
 * the trap stays armed and lit.
 */
using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
    public class TogetogeTrap : ContinuousDamageArea, IObserver<SystemEventData>
    {
        /// <summary>
        /// Boot is the first member, so a new trap starts in Boot.
        /// </summary>
        private enum TogetogeState
        {
            Boot,
            Down,
            Downing,
            Upping,
            Finish
        }

        /// <summary>
        /// これを超えたら攻撃発生させちゃう
        /// </summary>
        [SerializeField] private float detectCollisionEnableTime = 0.1f;

        [SerializeField, Header("TOGETOGE")] private Transform upDownTransform;
        [SerializeField] private float upY = -0.1f;
        [SerializeField] private float downY = -1.18f;
        [SerializeField] private float upDowningDuration = 0.2f;
        [SerializeField] private float blinkDuration = 0.6f;
        [SerializeField] private float toBlackDuration = 0.2f;
        [SerializeField] private SpriteRenderer floorEmissionSr;
        [SerializeField] private AudioClip upClip;
        [SerializeField] private float bootDuration = 2f;
        [SerializeField] private bool isAlwaysOn;
        /// <summary>
        /// The lit emission colour, read from the material in Awake before SetDown darkens it; the
        /// fade and blink steps use it as the bright value.
        /// </summary>
        private Color emissionColor;

        private TogetogeState state;
        private float tmpTime = 0f;

        protected override void Awake()
        {
            base.Awake();

            emissionColor = floorEmissionSr.material.GetColor(Consts.emissionColorId);
            if (isAlwaysOn)
            {
                cooldown = 0.2f;
                rigidbody3d.detectCollisions = true;
                floorEmissionSr.material.SetColor(Consts.emissionColorId, emissionColor);
            }
            else
            {
                SetDown();
            }
        }

        protected override void Update()
        {
            base.Update();
            if (isAlwaysOn)
            {
                return;
            }

            tmpTime += Time.deltaTime;

            if (state == TogetogeState.Boot)
            {
                DoBootState();
            }
            else if (state == TogetogeState.Down)
            {
                DoDownState();
            }
            else if (state == TogetogeState.Downing)
            {
                DoDowningState();
            }
            else if (state == TogetogeState.Upping)
            {
                DoUppingState();
            }
            else if (state == TogetogeState.Finish)
            {
                DoFinishState();
            }
        }

        private void DoBootState()
        {
            if (tmpTime >= bootDuration)
            {
                state = TogetogeState.Down;
                tmpTime = 0f;
            }
        }

        /// <summary>
        /// Waits colOffDuration with the spikes down, then lights the floor and starts the rise.
        /// </summary>
        private void DoDownState()
        {
            Blink();

            if (tmpTime >= colOffDuration)
            {
                tmpTime = 0f;
                hittedGameObjects.Clear();
                state = TogetogeState.Upping;
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(upClip);
                floorEmissionSr.material.SetColor(Consts.emissionColorId, emissionColor);
            }
        }

        /// <summary>
        /// Eases the height from upY to downY, and z is set to -y so the spikes move diagonally.
        /// Color.Lerp clamps its factor, so the floor stays black after toBlackDuration, e.g.
        /// half-dark at 0.1 s with the default of 0.2.
        /// </summary>
        private void DoDowningState()
        {
            var y = DOVirtual.EasedValue(upY, downY, tmpTime / upDowningDuration, Ease.InCubic);
            upDownTransform.localPosition = new Vector3(upDownTransform.localPosition.x, y, -y);
            floorEmissionSr.material.SetColor(Consts.emissionColorId, Color.Lerp(emissionColor, Color.black, tmpTime / toBlackDuration));
            if (tmpTime >= upDowningDuration)
            {
                tmpTime = 0f;
                state = TogetogeState.Down;
            }
        }

        /// <summary>
        /// Collisions turn on once tmpTime reaches detectCollisionEnableTime and off when the rise
        /// completes. With the defaults of 0.1 and 0.2, the spikes can hit only between 0.1 s and
        /// 0.2 s into the rise.
        /// </summary>
        private void DoUppingState()
        {
            var y = DOVirtual.EasedValue(downY, upY, tmpTime / upDowningDuration, Ease.OutCubic);

            upDownTransform.localPosition = new Vector3(upDownTransform.localPosition.x, y, -y);

            if (!rigidbody3d.detectCollisions)
            {
                if (tmpTime >= detectCollisionEnableTime)
                {
                    rigidbody3d.detectCollisions = true;
                }
            }

            if (tmpTime >= upDowningDuration)
            {
                tmpTime = 0f;
                rigidbody3d.detectCollisions = false;
                state = TogetogeState.Downing;
            }
        }

        private void DoFinishState()
        {
            var y = upDownTransform.localPosition.y;
            y -= Time.deltaTime * 4f;
            if (y <= downY)
            {
                y = downY;
            }

            upDownTransform.localPosition = new Vector3(upDownTransform.localPosition.x, y, -y);
        }

        /// <summary>
        /// Acts only in the last blinkDuration of the down wait. At this rate PingPong repeats
        /// every 2/15 s, alternating black with a third of the lit colour.
        /// </summary>
        private void Blink()
        {
            if (tmpTime >= colOffDuration - blinkDuration)
            {
                var color = Mathf.PingPong(tmpTime * 15f, 1f) < 0.5f ? Color.black : emissionColor / 3f;
                floorEmissionSr.material.SetColor(Consts.emissionColorId, color);
            }
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType == SystemEventTypes.BattleRoomEnd)
            {
                ToDown();
            }
        }

        public void ToDown()
        {
            rigidbody3d.detectCollisions = false;
            floorEmissionSr.material.SetColor(Consts.emissionColorId, Color.black);
            tmpTime = 0f;
            state = TogetogeState.Finish;
        }

        private void SetDown()
        {
            floorEmissionSr.material.SetColor(Consts.emissionColorId, Color.black);
            upDownTransform.localPosition = new Vector3(upDownTransform.localPosition.x, downY, -downY);
            rigidbody3d.detectCollisions = false;
        }

        protected virtual void OnEnable()
        {
            KdSubject.AddListener(this);
        }

        /// <summary>
        /// Sets the spikes down with collisions off, but leaves state and tmpTime as they were.
        /// </summary>
        protected override void OnDisable()
        {
            KdSubject.RemoveListener(this);
            base.OnDisable();
            SetDown();
        }
    }
}
