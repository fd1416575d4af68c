/*
 * Adds nothing to PlayerGunBulletExplosion and uses its explode-on-hit behavior as it is.
 */
namespace Alvimex
{
    public class MineGunBullet : PlayerGunBulletExplosion
    {
    }
}
