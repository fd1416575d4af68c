/*
 * Shows the overlay material until this object leaves a band around the position of the room's
 * first enemy when the object was enabled. The band is ±x along x and from initPos.z to initPos.z
 * + z along z. It then switches to the normal material once, until the next enable.
 */
namespace Alvimex
{
	using UnityEngine;
	public class OverlayBulletMaterialChanger : MonoBehaviour
	{
		[SerializeField] private Material overlayMaterial;
		[SerializeField] private Material normalMaterial;
		[SerializeField] private Renderer targetRenderer;
		[SerializeField] private float x;
		[SerializeField] private float z;
		Vector3 initPos;
		bool isSet;

		void OnEnable()
		{
			// Each enable resets the reference point and the material, so a reused object starts
			// over.
			var kakukaku = (SingletonMonoBehaviour<PlayingManager>.Inst.Room as BossRoom).Enemies[0];
			initPos = kakukaku.transform.position;
			targetRenderer.material = overlayMaterial;
			isSet = false;
		}

		void Update()
		{
			if(isSet)
			{
				return;
			}

			if(transform.position.x > initPos.x + x || transform.position.x < initPos.x - x ||
				transform.position.z > initPos.z + z || transform.position.z < initPos.z)
			{
				targetRenderer.material = normalMaterial;
				isSet = true;
			}
		}
	}
}
