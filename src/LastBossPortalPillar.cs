/*
 * Fades one pillar's left, front and top materials between configured on and off emission, fog
 * colour and fog start values. Only a pillar with isMain set responds to ToggleSoon, Toggle and
 * OnDisable. The changes go through sharedMaterial, so every renderer that uses those materials
 * changes with it. For that reason OnDisable writes the on values back.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex{
	public class LastBossPortalPillar : MonoBehaviour{
		[SerializeField] SpriteRenderer left = default;
		[SerializeField] SpriteRenderer right = default;
		[SerializeField] SpriteRenderer front = default;
		[SerializeField] SpriteRenderer top = default;

		[SerializeField,ColorUsage(true,true)] Color sideOnColor = default;
		[SerializeField,ColorUsage(true,true)] Color frontOnColor = default;
		[SerializeField,ColorUsage(true,true)] Color sideOnFogColor = default;
		[SerializeField,ColorUsage(true,true)] Color frontOnFogColor = default;
		
		[SerializeField,ColorUsage(true,true)] Color sideOffColor = default;
		[SerializeField,ColorUsage(true,true)] Color frontOffColor = default;
		[SerializeField,ColorUsage(true,true)] Color sideOffFogColor = default;
		[SerializeField,ColorUsage(true,true)] Color frontOffFogColor = default;

		[SerializeField] bool isMain = default;

		[SerializeField] float topOnFogStart = default;
		[SerializeField] float topOffFogStart = default;

		/// <summary>
		/// Shader property id for the top material's fog start, resolved once for every instance.
		/// </summary>
		static int fogStartId = Shader.PropertyToID("_FogStart");
		
		/// <summary>
		/// Hides the side that faces the origin. A pillar left of x=0 loses its left face, and one
		/// to the right loses its right face. A pillar exactly at x=0 keeps both.
		/// </summary>
		void Awake(){
			if(transform.position.x < 0f){
				left.gameObject.SetActive(false);
			}
			if(transform.position.x > 0f){
				right.gameObject.SetActive(false);
			}
		}

		public void ToggleSoon(bool toggle){
			if(!isMain)return;
			// Stops any running Fade first, because a Fade left running would overwrite these
			// instant values on its next frame.
			StopAllCoroutines();

			SetColor(left, toggle? sideOnFogColor : sideOffFogColor,toggle?  sideOnColor : sideOffColor);
			SetColor(front, toggle? frontOnFogColor : frontOffFogColor, toggle? frontOnColor : frontOffColor);
			top.sharedMaterial.SetFloat(fogStartId,toggle? topOnFogStart : topOffFogStart);
		}

		public void Toggle(bool toggle,float duration){
			if(!isMain)return;
			StartCoroutine(Fade(toggle,duration));
		}
		/// <summary>
		/// The start values depend only on toggle and are not read from the materials. A fade
		/// therefore always begins at the full opposite state, and one started mid-fade jumps to
		/// that state first. Color.Lerp and Mathf.Lerp clamp a to 1, so an overshooting last frame
		/// ends on the target.
		/// </summary>
		IEnumerator Fade(bool toggle,float duration){
			float tmpTime = 0;

			Color sideColorStart = toggle? sideOffColor : sideOnColor;
			Color sideColorFogStart =  toggle? sideOffFogColor : sideOnFogColor;
			Color frontColorStart = toggle? frontOffColor : frontOnColor;
			Color frontColorFogStart = toggle? frontOffFogColor : frontOnFogColor;

			Color sideColorEnd = toggle? sideOnColor : sideOffColor;
			Color sideColorFogEnd = toggle? sideOnFogColor : sideOffFogColor;
			Color frontColorEnd = toggle? frontOnColor : frontOffColor;
			Color frontColorFogEnd = toggle? frontOnFogColor : frontOffFogColor;

			float topFogStart = toggle? topOffFogStart : topOnFogStart;
			float topFogEnd = toggle? topOnFogStart : topOffFogStart;

			while(tmpTime < duration){
				tmpTime += Time.deltaTime;
				float a = tmpTime/duration;
				
				left.sharedMaterial.SetColor(Consts.emissionColorId,Color.Lerp(sideColorStart,sideColorEnd,a));
				left.sharedMaterial.SetColor(Consts.fogColorId,Color.Lerp(sideColorFogStart,sideColorFogEnd,a));
				front.sharedMaterial.SetColor(Consts.emissionColorId,Color.Lerp(frontColorStart,frontColorEnd,a));
				front.sharedMaterial.SetColor(Consts.fogColorId,Color.Lerp(frontColorFogStart,frontColorFogEnd,a));

				top.sharedMaterial.SetFloat(fogStartId,Mathf.Lerp(topFogStart,topFogEnd,a));

				yield return null;
				while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()){
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// Takes the fog colour before the emission colour, which is the reverse of the usual
		/// emission-then-fog order used elsewhere.
		/// </summary>
		void SetColor(Renderer r,Color fogColor,Color emissionColor){
			r.sharedMaterial.SetColor(Consts.fogColorId,fogColor);
			r.sharedMaterial.SetColor(Consts.emissionColorId,emissionColor);
		}

		/// <summary>
		/// Puts the lit values back into the shared materials, so the next use of those materials
		/// starts lit.
		/// </summary>
		void OnDisable(){
			if(!isMain)return;
			SetColor(left,sideOnFogColor,sideOnColor);
			SetColor(front,frontOnFogColor,frontOnColor);
			top.sharedMaterial.SetFloat(fogStartId,topOnFogStart);

		}
	}
}
