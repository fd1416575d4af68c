/*
 * Per-language asset bundling TextMeshPro font assets, three material arrays and that language's
 * word table.
 */
using UnityEngine;

namespace Alvimex
{
    public class FontSetScriptableObject : ScriptableObject
    {
        public Languages id;
        public TMPro.TMP_FontAsset[] fontAssets;
        public Material[] bMaterials;
        public Material[] ebMaterials;
        public Material[] rgMaterials;
        public WordScriptableObject words;
    }
}
