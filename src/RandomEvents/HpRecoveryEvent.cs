/*
 * An event that offers an HP recovery device. A greeting is shown one frame after each enable
 * until the device is used. The device callback marks it used, shows the use message for 3 s and
 * finishes the event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex.RandomEvents
{
	public class HpRecoveryEvent : EventRobokoContentBase
	{
        [SerializeField]
        protected string greeting;
        [SerializeField]
        protected string useMessage;
        [SerializeField]
        private HpRecoveryDevice device;
        [SerializeField]
        private FukidashiPoint fukidashiPoint;
        bool isUsed;

        protected override void Awake()
        {
            base.Awake();
            // Offsets the parent by minus this object's world x.
            transform.parent.AddPositionX(-transform.position.x);
            device.CallBack = () => {
                isUsed = true;
                fukidashiPoint.ShowParallel(useMessage, 3f);
                FinishRobokoEvent();
            };
        }

        protected virtual void OnEnable()
        {
            if (isUsed)
                return;
            this.InvokeDelayFrame(1, () => fukidashiPoint.ShowParallel(greeting));
        }
    }
}
