namespace Alvimex
{
    /// <summary>
    /// Values follow declaration order, from Weak at 0 to HyperDeft at 4.
    /// </summary>
    public enum GuardLevels
    {
        Weak,
        Enemy,
        Shield,
        NoPenetrate,
        HyperDeft,
    }
}
