/*
 * Asset holding the gun table that GunLoader loads by the name GunScriptableObject.
 */
using UnityEngine;

namespace Alvimex
{
    public class GunScriptableObject : ScriptableObject
    {
        public GunData[] gunData;
    }
}
