/*
 * Declares the enemy behaviour states with no explicit values, so each member's number is its
 * position in the list, counting from Dead as 0.
 */
namespace Alvimex
{
    public enum EnemyStates
    {
        Dead,
        Repeat,
        Init,
        Idle,
        Move,
        Shot,
        Jump,
        Dash,
        Charge,
        Stun,
        SpecialJump,
        Teleport,
        Melee,
        Guard,
        Ready,
        Run,
        BackDash,
        Anger,
        Call,
        Revive,
        MachineGun,
        NWayGun,
        Bubble,
        MiniCrab,
        DoubleGun,
        RoundShot,
        RandomShot,
        AimShot,
        Leave,
        Missile,
        Shout,
        VerticalMissile,
        TailStamp,
        TailShot,
        MoveStop,
        SequenceJump,
        ReflectThunder,
        GroundLaser,
        TopThunder,
        ThunderBall,
        SentryGun,
        Laser,
        Wave,
        Sniper,
        PortalGun,
        Throw,
        Grenade,
        Chakram,
        LaunchLightningRod,
        Barrier,                      
        /// <summary>
        /// None is declared last, so it holds 50 rather than 0; a zero-initialised field of this
        /// type reads as Dead, not None.
        /// </summary>
        None,
    }
}
