/*
 * Base class for event content placed as a child of the host. Awake hooks the parent target's
 * damage and death callbacks, and FinishRobokoEvent hands control back to the parent's
 * EventRoboko.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex.RandomEvents
{
    public abstract class EventRobokoContentBase : MonoBehaviour
    {
        protected EventRobokoTarget target;
        protected bool isDead;

        protected virtual void Awake()
        {
            target = transform.parent.GetComponent<EventRobokoTarget>();
            target.DeadCallback += OnDead;
            target.DamageCallback += OnDamage;
        }

        protected virtual void FinishRobokoEvent()
        {
            transform.parent.GetComponent<EventRoboko>().FinishRobokoEvent();
        }

        protected virtual void OnDamage()
        {
        }

        protected virtual void OnDead()
        {
            isDead = true;
        }
    }
}
