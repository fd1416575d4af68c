/*
 * Records a hit's position, surface normal, hitter and damage source. HasDamageFlag tests the
 * source's flags.
 */
using UnityEngine;

namespace Alvimex
{
    public class HitInfo
    {
        public Vector3 pos;
        public Vector3 normal;
        public AttackHitter hitter;
        public DamageSource source;

        public HitInfo(Vector3 pos, Vector3 normal, AttackHitter hitter, DamageSource source)
        {
            this.pos = pos;
            this.normal = normal;
            this.hitter = hitter;
            this.source = source;
        }

        /// <summary>
        /// Returns false when no damage source is attached, instead of reading its flags.
        /// </summary>
        public bool HasDamageFlag(DamageSourceFlags flag)
        { return source != null && (source.damageSourceFlag).HasFlag(flag); }
    }
}
