/*
 * Twelve skin ids numbered 0 to 11, with None as 0; the last two use non-Latin identifiers, which
 * C# allows, and hold 10 and 11.
 */
namespace Alvimex
{
    public enum RobokoSkinIds
    {
        None,
        Lv1Blue,
        Lv1Red,
        Lv2Blue,
        Lv2Red,
        Lv3Blue,
        Lv3Red,
        Debug,
        FormerWhite,
        FormerPink,
        ペプシ,
        スプライト
    }
}
