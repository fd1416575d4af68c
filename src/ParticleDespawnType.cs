/*
 * Three ways to remove a particle, numbered 0 to 2, with Despawn as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum ParticleDespawnType
    {
        Despawn,
        Disable,
        Destroy,
    }
}
