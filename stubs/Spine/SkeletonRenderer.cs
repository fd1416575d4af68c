// Stand-in for spine-unity (namespace Spine.Unity): SkeletonDataAsset, AtlasAssetBase, SkeletonRenderer and SkeletonAnimation; tracks advance in Update, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	public class AtlasAssetBase : ScriptableObject
	{
		[SerializeField] private Material primaryMaterial;

		public virtual Material PrimaryMaterial
		{
			get
			{
				if (primaryMaterial == null) primaryMaterial = new Material();
				return primaryMaterial;
			}
			set { primaryMaterial = value; }
		}
	}

	public class SkeletonDataAsset : ScriptableObject
	{
		public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
		[NonSerialized] private SkeletonData skeletonData;

		/// <summary>
		/// Ignores quiet and parses nothing: gives an empty SkeletonData named after the asset,
		/// where spine-unity loads the skeleton file and may return null.
		/// </summary>
		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData == null) skeletonData = new SkeletonData { Name = name };
			return skeletonData;
		}

		// A blank data asset with one atlas holding a blank material, for components given none.
		internal static SkeletonDataAsset CreateBlank()
		{
			var asset = CreateInstance<SkeletonDataAsset>();
			asset.atlasAssets = new[] { CreateInstance<AtlasAssetBase>() };
			return asset;
		}
	}

	// Skeleton, animation state and material overrides of one component, made on first use and
	// kept outside its fields, so a copy made by Instantiate starts with its own.
	internal sealed class SkeletonRuntime
	{
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, SkeletonRuntime> table =
			new System.Runtime.CompilerServices.ConditionalWeakTable<object, SkeletonRuntime>();

		public SkeletonDataAsset Asset;
		public Skeleton Skeleton;
		public AnimationState State;
		public readonly Dictionary<Material, Material> CustomMaterialOverride = new Dictionary<Material, Material>();
		public readonly Dictionary<Slot, Material> CustomSlotMaterials = new Dictionary<Slot, Material>();

		public static SkeletonRuntime Get(object owner, SkeletonDataAsset asset)
		{
			var r = table.GetValue(owner, _ => new SkeletonRuntime());
			if (r.Skeleton == null || !ReferenceEquals(r.Asset, asset))
			{
				r.Asset = asset;
				var data = asset.GetSkeletonData(true);
				r.Skeleton = new Skeleton(data);
				r.State = new AnimationState(data);
			}
			return r;
		}

	}

	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public List<Slot> separatorSlots = new List<Slot>();

		public SkeletonDataAsset SkeletonDataAsset
		{
			get
			{
				// A missing asset becomes a blank one here, so a skeleton always exists; in
				// spine-unity the skeleton stays null without an asset.
				if (skeletonDataAsset == null) skeletonDataAsset = SkeletonDataAsset.CreateBlank();
				return skeletonDataAsset;
			}
			set { skeletonDataAsset = value; }
		}

		public Dictionary<Material, Material> CustomMaterialOverride
		{
			get { return Runtime.CustomMaterialOverride; }
		}

		public Dictionary<Slot, Material> CustomSlotMaterials
		{
			get { return Runtime.CustomSlotMaterials; }
		}

		public Skeleton skeleton
		{
			get { return Runtime.Skeleton; }
		}

		public Skeleton Skeleton
		{
			get { return Runtime.Skeleton; }
		}

		internal SkeletonRuntime Runtime
		{
			get { return SkeletonRuntime.Get(this, SkeletonDataAsset); }
		}

		public virtual void ClearState()
		{
			Skeleton.SetToSetupPose();
		}

		/// <summary>
		/// Empty in this stub; spine-unity builds and assigns the mesh here.
		/// </summary>
		public virtual void LateUpdate()
		{
		}

		public virtual void LateUpdateMesh()
		{
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public float timeScale = 1f;

		public AnimationState AnimationState
		{
			get { return Runtime.State; }
		}

		public AnimationState state
		{
			get { return Runtime.State; }
		}

		public override void ClearState()
		{
			base.ClearState();
			AnimationState.ClearTracks();
		}

		public virtual void Update()
		{
			Update(Time.deltaTime);
		}

		public virtual void Update(float deltaTime)
		{
			deltaTime *= timeScale;
			AnimationState.Update(deltaTime);
			AnimationState.Apply(Skeleton);
		}
	}
}
