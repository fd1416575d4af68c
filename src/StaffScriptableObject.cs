/*
 * Holds staff credit entries (job, names, names_ja) in a ScriptableObject asset.
 */
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class Staff
    {
        public string job;
        public string names;
        public string names_ja;
    }
    public class StaffScriptableObject : ScriptableObject
    {
        public Staff[] staffs;
    }
}
