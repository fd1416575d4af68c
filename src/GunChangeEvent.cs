/*
 * Pairs an owned gun with an integer direction as one gun-change event.
 */
namespace Alvimex
{
    public class GunChangeEvent
    {
        public OwnedGun ownedGun;
        public int dir;

        public GunChangeEvent(OwnedGun ownedGun, int dir)
        {
            this.ownedGun = ownedGun;
            this.dir = dir;
        }
    }
}
