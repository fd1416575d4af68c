using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// What an arena's monitor shows: a title, an explanation and icon images, and whether the
    /// arena is good or bad for the player.
    /// </summary>
    public class ArenaData
    {
        public Sprite[] sprites = new Sprite[0];
        public bool needTitle;
        public bool needExplain;
        public NegaPosiTypes negaPosiType;

        /// <summary>
        /// An arena with neither title nor explanation shows its images large.
        /// </summary>
        public bool IsImageOnly()
        {
            return !needTitle && !needExplain;
        }
    }
}
