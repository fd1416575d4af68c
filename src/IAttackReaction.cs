/*
 * Declares two callbacks, one for an attack and one for its end, and each receives the
 * EnemyGunTrigger involved.
 */
namespace Alvimex
{
    public interface IAttackReaction
    {
        void OnAttack(EnemyGunTrigger trigger);
        void OnAttackEnd(EnemyGunTrigger trigger);
    }
}
