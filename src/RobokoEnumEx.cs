/*
 * Converts colour and attack type enums to the strings used in Spine skin and animation names,
 * such as "Equip/" + type, with a switch.
 */
namespace Alvimex
{
    static class RobokoEnumEx
    {
        public static string FastToString(this RobokoColors r)
        {
            switch (r)
            {
                // Blue is also the result for any value not listed.
                case RobokoColors.Blue:
                default:
                    return "Blue";

                case RobokoColors.Red:
                    return "Red";
            }
        }

        /// <summary>
        /// Values not listed, such as None, map to the string "None".
        /// </summary>
        public static string FastToString(this RobokoAttackTypes r)
        {
            switch (r)
            {
                case RobokoAttackTypes.Handgun:
                    return "Handgun";
                case RobokoAttackTypes.Shotgun:
                    return "Shotgun";
                case RobokoAttackTypes.Missile:
                    return "Missile";
                case RobokoAttackTypes.SniperRifle:
                    return "SniperRifle";
                case RobokoAttackTypes.AssaultRifle:
                    return "AssaultRifle";
                case RobokoAttackTypes.Shield:
                    return "Shield";
                case RobokoAttackTypes.Knife:
                    return "Knife";
                case RobokoAttackTypes.Spear:
                    return "Spear";
                case RobokoAttackTypes.FlameThrower:
                    return "FlameThrower";

                default:
                    return "None";
            }
        }
    }
}
