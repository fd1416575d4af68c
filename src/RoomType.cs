/*
 * Eight room kinds numbered 0 to 7 in order, with Battle as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum RoomType
    {
        Battle,
        Start,
        Shop,
        Skill,
        Gun,
        Event,
        PreBoss,
        Boss,
    }
}
