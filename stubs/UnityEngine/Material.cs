// Stand-in for UnityEngine (rendering): Shader and Material. Materials keep the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out int id))
				{
					id = ids.Count + 1;
					ids.Add(name, id);
				}
				return id;
			}
		}

		/// <summary>
		/// This stub returns a new Shader for any name, unlike Unity, which returns null when no
		/// shader of that name is found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		static readonly int colorId = Shader.PropertyToID("_Color");
		static readonly int mainTexId = Shader.PropertyToID("_MainTex");

		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		readonly Dictionary<int, Vector2> textureOffsets = new Dictionary<int, Vector2>();
		readonly Dictionary<int, Vector2> textureScales = new Dictionary<int, Vector2>();
		readonly HashSet<string> keywords = new HashSet<string>();

		internal Material() { }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
			foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
			foreach (var kv in source.ints) ints[kv.Key] = kv.Value;
			foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
			foreach (var kv in source.textureOffsets) textureOffsets[kv.Key] = kv.Value;
			foreach (var kv in source.textureScales) textureScales[kv.Key] = kv.Value;
			foreach (var k in source.keywords) keywords.Add(k);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;

		public Vector2 mainTextureOffset { get { return GetTextureOffset(mainTexId); } set { SetTextureOffset(mainTexId, value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale(mainTexId); } set { SetTextureScale(mainTexId, value); } }

		public void SetColor(int nameID, Color value) { colors[nameID] = value; }
		public Color GetColor(int nameID) { return colors.TryGetValue(nameID, out Color c) ? c : (nameID == colorId ? Color.white : Color.clear); }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out float f) ? f : 0f; }

		public void SetTextureOffset(int nameID, Vector2 value) { textureOffsets[nameID] = value; }
		public Vector2 GetTextureOffset(int nameID) { return textureOffsets.TryGetValue(nameID, out Vector2 v) ? v : Vector2.zero; }

		public void SetTextureScale(int nameID, Vector2 value) { textureScales[nameID] = value; }
		public Vector2 GetTextureScale(int nameID) { return textureScales.TryGetValue(nameID, out Vector2 v) ? v : Vector2.one; }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
	}
}
