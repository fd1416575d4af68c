// Stand-in for spine-unity (namespace Spine.Unity): SkeletonGraphic, the UI skeleton; tracks advance in Update unless frozen, meshes stay empty.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public float timeScale = 1f;
		public bool freeze;
		public bool allowMultipleCanvasRenderers;
		public List<CanvasRenderer> canvasRenderers = new List<CanvasRenderer>();

		public SkeletonDataAsset SkeletonDataAsset
		{
			get
			{
				if (skeletonDataAsset == null) skeletonDataAsset = SkeletonDataAsset.CreateBlank();
				return skeletonDataAsset;
			}
			set { skeletonDataAsset = value; }
		}

		internal SkeletonRuntime Runtime
		{
			get { return SkeletonRuntime.Get(this, SkeletonDataAsset); }
		}

		public Skeleton Skeleton
		{
			get { return Runtime.Skeleton; }
		}

		public AnimationState AnimationState
		{
			get { return Runtime.State; }
		}

		// One (empty) mesh per canvas renderer.
		public ExposedList<Mesh> MeshesMultipleCanvasRenderers
		{
			get
			{
				var list = new ExposedList<Mesh>(canvasRenderers.Count);
				for (int i = 0; i < canvasRenderers.Count; i++) list.Add(MeshFor(i));
				return list;
			}
		}

		/// <summary>
		/// Gives an empty mesh here, not the last mesh spine-unity built.
		/// </summary>
		public Mesh GetLastMesh()
		{
			return MeshFor(-1);
		}

		/// <summary>
		/// Does nothing in this stub; spine-unity rebuilds the mesh from the skeleton pose here.
		/// </summary>
		public void UpdateMesh()
		{
		}

		public virtual void Update()
		{
			if (freeze) return;
			Update(Time.deltaTime);
		}

		public virtual void Update(float deltaTime)
		{
			deltaTime *= timeScale;
			AnimationState.Update(deltaTime);
			AnimationState.Apply(Skeleton);
		}

		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<SkeletonGraphic, Dictionary<int, Mesh>> meshes =
			new System.Runtime.CompilerServices.ConditionalWeakTable<SkeletonGraphic, Dictionary<int, Mesh>>();

		Mesh MeshFor(int index)
		{
			var dict = meshes.GetValue(this, _ => new Dictionary<int, Mesh>());
			if (!dict.TryGetValue(index, out var mesh) || mesh == null)
			{
				mesh = new Mesh();
				dict[index] = mesh;
			}
			return mesh;
		}
	}
}
