/*
 * Builds one toggle button for each nonzero GunIds value, which gives or removes that gun on the
 * player. Giving a gun also equips it, removes it from GunLoader's private randomGunIds list by
 * reflection, and hides dropped guns that are already in the player's history. Refresh relabels
 * every button after a change and colors owned guns red. Some buttons are followed by empty
 * RectTransform objects.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex.KdDebug{
	public class GunDebugMenu : MonoBehaviour{
		[SerializeField] private Button buttonPrefab = default;
		[SerializeField] private GameObject dummyPrefab = default;
		[SerializeField] private Transform menuContent = default;
		/// <summary>
		/// Label for each gun id, filled in Awake and read by Refresh, which expects every nonzero
		/// id to have one.
		/// </summary>
		private Dictionary<int, Text> buttonTexts = new Dictionary<int, Text>();
		protected void Awake(){
			// Captured once, so every click acts on this instance even if PlayerStatus.Current
			// changes later.
			var ps = PlayerStatus.Current;
			foreach (var id in Enum.GetValues(typeof(GunIds))){
				if((int)id == 0)
					continue;
				var b = Instantiate(buttonPrefab, menuContent);
				buttonTexts[(int)id] = b.GetComponentInChildren<Text>();
				GunIds tmpId = (GunIds)id;
				b.onClick.AddListener(()=>{
					if(!ps.HasGun(tmpId)){
						ps.GainGun(tmpId, 1);
						ps.ChangeGun(tmpId, 0);
						List<GunIds> gunIds = (List<GunIds>)typeof(GunLoader).GetField("randomGunIds",BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
						gunIds.Remove(tmpId);
						HideDropGun();
					}else
						ps.RemoveGun(tmpId);
					Refresh();
				});
				SkeletonGraphic sg = b.GetComponentInChildren<SkeletonGraphic>();
				// Plays the animation named after the gun id, then fits the graphic's rect to its
				// mesh bounds.
				sg.AnimationState.SetAnimation(0, id.ToString(), false);
				sg.SetRectByMeshBounds();
				AddDummy(tmpId);
			}
			Refresh();
		}
		private void AddDummy(GunIds gid){
			int n = 0;
			// Spacer count: Magnum, Vulcan and AntiMaterialRifle 1, RocketLauncher 2, FireBall 3,
			// ArrowGun and GumGun 4, any other gun 0.
			switch(gid){
			case GunIds.Magnum:
			case GunIds.Vulcan:
			case GunIds.AntiMaterialRifle:
				n = 1; break;
			}
			if(gid == GunIds.LaserShotgun)
				n = 0;
			if(gid == GunIds.RocketLauncher)
				n = 2;
			if(gid == GunIds.FireBall)
				n = 3;
			if(gid == GunIds.ArrowGun)
				n = 4;
			if(gid == GunIds.GumGun)
				n = 4;
			for(int i = 0; i < n; i ++){
				var go = new GameObject();
				go.AddComponent<RectTransform>();
				go.transform.SetParent(menuContent);
			}
		}
		private void Refresh(){
			foreach(var id in Enum.GetValues(typeof(GunIds))){
				if((int)id == 0)
					continue;
				if(PlayerStatus.Current.HasGun((GunIds)id))
					buttonTexts[(int)id].color = Color.red;
				else
					buttonTexts[(int)id].color = Color.black;
				buttonTexts[(int)id].text = LangManager.Inst.GetWord(id.ToString());
			}
		}
		public void GetAllGun(){
			// Skips id 0, then hides dropped guns now in the history and calls
			// GunLoader.ResetRandom.
			foreach(GunIds id in Enum.GetValues(typeof(GunIds))){
				if((int)id == 0)
					continue;
				if(!PlayerStatus.Current.HasGun(id))
					PlayerStatus.Current.GainGun(id, 1);
			}
			Refresh();
			HideDropGun();
			GunLoader.ResetRandom();
		}
		public void RemoveAllGun(){
			// Unlike GetAllGun, also checks the value 0.
			foreach(GunIds id in Enum.GetValues(typeof(GunIds))){
				if(PlayerStatus.Current.HasGun(id))
					PlayerStatus.Current.RemoveGun(id);
			}
			Refresh();
		}
		public void HideDropGun(){
			// Includes inactive objects; only guns found in the player's history are hidden.
			foreach(DropGun dg in FindObjectsByType<DropGun>(FindObjectsInactive.Include, FindObjectsSortMode.None)){
				if(PlayerStatus.Current.ContainsGunHistory(dg.Id))
					dg.gameObject.SetActive(false);
			}
		}
	}
}
