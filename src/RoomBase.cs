/*
 * Describes a room as an axis-aligned rectangle on the XZ plane, between minCorner and maxCorner.
 * It gives random and clamped positions inside that rectangle, optionally snapped to the NavMesh
 * with y set to 0. It also tracks dropped items and an unopened-treasure flag, so callers can ask
 * whether anything is left to collect. By default enemy access returns null and killing does
 * nothing; subclasses that hold enemies override both.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Rendering;
using UnityEngine.AI;
using UnityEngine.Events;

namespace Alvimex
{
    public abstract class RoomBase : MonoBehaviour
    {
        protected static readonly float enterBackOffset = 3f;
        protected static readonly float enterForwardOffset = 0.5f;

        public TreasureType ExistTreasureType { get; set; }
        public bool IsExistNotOpenedTreasure { get; set; }

        [VectorXZ] public Vector3 minCorner;
        [VectorXZ] public Vector3 maxCorner;
        [VectorXZ] public Vector3 center;
        [SerializeField] protected VolumeProfile volumeProfile;
        protected Player player;
        /// <summary>
        /// AddItem creates this list when the first item arrives, so until then it is null and
        /// GetDropItems returns null.
        /// </summary>
        protected List<DropItem> dropItems;

        public virtual bool IsHideMinMaxCorner()
        {
            return false;
        }
        
        /// <summary>
        /// Camera bounds default to the room bounds, and subclasses can override the two
        /// separately.
        /// </summary>
        public virtual Vector3 CameraMinCorner => minCorner;
        public virtual Vector3 CameraMaxCorner => maxCorner;

        public UnityAction OnEndPlayerMoveCallBack { get; set; }

        protected virtual void Awake()
        {
            player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
        }

        public void AddItem(DropItem item)
        {
            if (dropItems == null)
            {
                dropItems = new List<DropItem>(3);
            }

            dropItems.Add(item);
        }

        public void RemoveItem(DropItem item)
        {
            dropItems.Remove(item);
        }

        /// <summary>
        /// 未回収アイテムの存在確認
        /// </summary>
        public bool IsRemainItem()
        {
            return IsExistNotOpenedTreasure || (dropItems != null && dropItems.Count > 0);
        }

        public List<DropItem> GetDropItems()
        {
            return dropItems;
        }

        public virtual List<Enemy> GetEnemies(bool excludeDead = false)
        {
            return null;
        }
        
        public virtual void KillEnemy()
        {
        }

        /// <summary>
        /// Makes up to 100 attempts, each snapping a random point to a NavMesh spot within 10
        /// units. If every attempt fails, it returns Vector3.zero.
        /// </summary>
        public virtual Vector3 GetRandomRoomPos(float offset = 0f)
        {
            for (int i = 0; i < 100; i++)
            {
                if (NavMesh.SamplePosition(GetRandomRoomPosNoSample(offset), out var hit, 10f,
                    NavMesh.AllAreas))
                {
                    return new Vector3(hit.position.x, 0f, hit.position.z);
                }
            }
            
            return Vector3.zero;
        }


        /// <summary>
        /// The offset shrinks every side: with minCorner (-10, 0, -8), maxCorner (10, 0, 8) and
        /// offset 2, x falls in -8..8 and z in -6..6.
        /// </summary>
        public virtual Vector3 GetRandomRoomPosNoSample(float offset = 0f)
        {
            return new Vector3(
                Random.Range(minCorner.x + offset, maxCorner.x - offset),
                0f,
                Random.Range(minCorner.z + offset, maxCorner.z - offset)
            );
        }

        /// <summary>
        /// If no NavMesh point lies within 10 units, the clamped position is returned with its
        /// original y.
        /// </summary>
        public Vector3 ClampRoomPos(Vector3 pos, float clampOffset = 0.5f)
        {
            pos = ClampRoomPosNoSample(pos, clampOffset);
            if (NavMesh.SamplePosition(pos, out var hit, 10f, NavMesh.AllAreas))
            {
                return new Vector3(hit.position.x, 0f, hit.position.z); ;
            }
            return pos;
        }

        /// <summary>
        /// With those corners and an offset of 0.5, the point (12, 1, -20) becomes (9.5, 1, -7.5);
        /// y is left as it was.
        /// </summary>
        public Vector3 ClampRoomPosNoSample(Vector3 pos, float clampOffset = 0.5f)
        {
            pos.x = Mathf.Clamp(pos.x, minCorner.x + clampOffset, maxCorner.x - clampOffset);
            pos.z = Mathf.Clamp(pos.z, minCorner.z + clampOffset, maxCorner.z - clampOffset);
            return pos;
        }
        public Vector3 ClampRoomPosNoSample(Vector3 pos, float clampOffsetX, float clampOffsetZ)
        {
            pos.x = Mathf.Clamp(pos.x, minCorner.x + clampOffsetX, maxCorner.x - clampOffsetX);
            pos.z = Mathf.Clamp(pos.z, minCorner.z + clampOffsetZ, maxCorner.z - clampOffsetZ);
            return pos;
        }
        
        /// <summary>
        /// A positive offset widens the bounds as a tolerance, and a negative one narrows them. A
        /// point exactly on an edge counts as inside.
        /// </summary>
        public bool IsOutsideRoom(Vector3 pos, float offset = 0f)
        {
            return pos.x > maxCorner.x + offset || pos.x < minCorner.x - offset || pos.z > maxCorner.z + offset ||
                   pos.z < minCorner.z - offset;
        }
    }
}
