// Stand-in for UnitySpriteCutter: cutting leaves the object as the first side and makes a copy of it (Instantiate) as the second.
using System;

namespace UnitySpriteCutter
{
	public class SpriteCutterInput
	{
		public enum GameObjectCreationMode
		{
			CUT_INTO_TWO
		}

		public UnityEngine.Vector2 lineStart;
		public UnityEngine.Vector2 lineEnd;
		public UnityEngine.GameObject gameObject;
		public GameObjectCreationMode gameObjectCreationMode;
		public bool dontCutColliders;
	}

	public class SpriteCutterOutput
	{
		public UnityEngine.GameObject firstSideGameObject;
		public UnityEngine.GameObject secondSideGameObject;
	}

	public static class SpriteCutter
	{
		// Null when there is no object to cut.
		public static SpriteCutterOutput Cut(SpriteCutterInput input)
		{
			if (input == null || input.gameObject == null) return null;
			var original = input.gameObject;
			var copy = UnityEngine.Object.Instantiate(original, original.transform.position, original.transform.rotation, original.transform.parent);
			copy.name = original.name;
			return new SpriteCutterOutput
			{
				firstSideGameObject = original,
				secondSideGameObject = copy
			};
		}
	}
}
