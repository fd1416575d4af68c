// Stand-in for TMPro (TMP_Asset, TMP_FontAsset): a font asset holding its material.
using UnityEngine;

namespace TMPro {
	public abstract class TMP_Asset : ScriptableObject {
		public Material material;
	}

	public class TMP_FontAsset : TMP_Asset { }
}
