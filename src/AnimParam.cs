/*
 * Plain data holder for one character's animation state, with facing directions, action flags,
 * speed values and movement vectors as public fields; nothing here reads or writes them, so other
 * components fill and consume them.
 */
using UnityEngine;
using Spine.Unity;
namespace Alvimex
{
    public class AnimParam : MonoBehaviour
    {
        public SkeletonAnimation skAnim;
        public Dir8 dir8;
        public Dir4 dir4;

        public bool idle;
        public bool walk;
        public bool dash;
        public bool melee;
        public bool meleeTurn;
        public bool fire;
        public bool damaged;
        public bool dead;
        public bool win;
        public bool enterPortal;
        public float meleeSpeed;
        public float walkSpeedMulti;
        public bool ejectFromPortal;
        public bool ejectFromPortalThrow;
        public bool recovery;
        public bool revive;
        public bool drink;
        public bool dropAndStartReady;
        public bool dropAndStart;
        // 実際の座標移動
        public Vector3 dir;
        /// <summary>
        /// Set independently of dir, so the two vectors can differ.
        /// </summary>
        public Vector3 walkDir;
    }
}
