/*
 * Event payload types. Each struct pairs an event type enum with an untyped data object that
 * defaults to null. PlayerAttackEventTypes lists attack-related event kinds, starting with All.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Alvimex
{
    public enum PlayerAttackEventTypes
    {
        All,
        SetIsBrakePenetrate,
        StopAutoAim,
        UnLock,
        DustAttack,
        ReloadDustAttack,
        DisableMove,
        DisableRolling,
    }

    public struct SystemEventData
    {
        public SystemEventTypes eventType;
        /// <summary>
        /// Receivers must cast data to whatever type the event type implies.
        /// </summary>
        public object data;

        public SystemEventData(SystemEventTypes eventType,
            object data = null)
        {
            this.eventType = eventType;
            this.data = data;
        }
    }

    public struct TargetEventData
    {
        public TargetEventTypes eventType;
        public object data;

        public TargetEventData(TargetEventTypes eventType,
            object data = null)
        {
            this.eventType = eventType;
            this.data = data;
        }
    }

    public struct PlayerEventData
    {
        public PlayerEventTypes eventType;
        public object data;

        public PlayerEventData(PlayerEventTypes eventType,
            object data = null)
        {
            this.eventType = eventType;
            this.data = data;
        }

        /// <summary>
        /// Overwrites both fields so one instance can be reused. Because this is a struct, calling
        /// Set on a copy leaves the original unchanged.
        /// </summary>
        public void Set(PlayerEventTypes eventType,
            object data = null)
        {
            this.eventType = eventType;
            this.data = data;
        }
    }
}
