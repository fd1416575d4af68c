/*
 * Per-dungeon asset holding the room prefabs, the entrance, sign prefabs, BGM, a post-processing
 * volume profile and an optional extra asset. GetRoomPrefab maps a room type to one of the
 * single-room prefab fields. EntranceAsset instantiates the sign prefabs from here.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

namespace Alvimex
{
    public class DungeonScriptableObject : ScriptableObject
    {
        public int enterDir = -1;
        // ゲーム開始前にインスタンシングされる
        public StageRoom[] battleRooms;
        public StageRoom gearRoom;
        public StageRoom gunRoom;
        public StageRoom shopRoom;
        public StageRoom eventRoom;
        public StageRoom startRoom;
        public StageRoom preBossRoom;
        public Entrance entrance;
        
        public SignStand shopSign;
        public SignStand randomEventSign;
        public Transform itemSign;

        // dungeon用
        public AudioClip bgm;
        public VolumeProfile volumeProfile;
        // エクストラアセット
        public GameObject extraAsset;
        public ScriptableObject extraScriptableObject;

        /// <summary>
        /// Returns null for any type not listed, so the battleRooms array is never reached through
        /// this method.
        /// </summary>
        public StageRoom GetRoomPrefab(RoomType type)
        {
            StageRoom result=null;

            if (type == RoomType.PreBoss)
            {
                result = preBossRoom;
            }
            else if (type == RoomType.Shop)
            {
                result = shopRoom;
            }
            else if (type == RoomType.Start)
            {
                result = startRoom;
            }
            else if (type == RoomType.Skill)
            {
                // Skill rooms are served by the gearRoom prefab.
                result = gearRoom;
            }
            else if (type == RoomType.Gun)
            {
                result = gunRoom;
            }
            else if (type == RoomType.Event)
            {
                result = eventRoom;
            }

            return result;
        }
    }
}
