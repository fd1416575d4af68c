namespace Alvimex
{
    /// <summary>
    /// Values follow declaration order, from Weak at 0 to NoPenetrate at 3.
    /// </summary>
    public enum GuardLevels
    {
        Weak,
        Enemy,
        Shield,
        NoPenetrate,
    }
}
