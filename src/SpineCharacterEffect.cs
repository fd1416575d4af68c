/*
 * Drives a Spine model's colour effects through its MeshRenderer's material. Update flips the
 * renderer on and off for blinking and fades the orange damage emission back down, while the
 * power-up and dark calls set the glow or base colour directly. The orange flash wins over the
 * power-up glow: while orangeFlashTime is above zero, power-up changes only record isPowerUp, and
 * the end of the flash restores whichever glow isPowerUp then asks for. Without a renderer the
 * colour and blink calls change nothing on screen.
 */
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Spineモデルの色演出: blinking, the silhouette shown behind walls, darkening after death, the
	/// orange flash on damage and the power-up glow.
	/// </summary>
	public class SpineCharacterEffect : MonoBehaviour
	{
		[SerializeField] private MeshRenderer meshRenderer;
		[SerializeField] private GameObject silhouette;
		[SerializeField] private float blinkInterval = 0.05f;
		[SerializeField] private Color darkColor = new Color(0.35f, 0.35f, 0.35f, 1f);
		[SerializeField] private Color orangeColor = new Color(1f, 0.45f, 0f, 1f);
		[SerializeField] private float orangeFlashDuration = 0.15f;
		[SerializeField] private Color powerUpColor = new Color(1f, 0.2f, 0.2f, 1f);
		[SerializeField] private GameObject powerUpEffect;

		private bool isBlink;
		private float blinkTime;
		private float orangeFlashTime;
		private bool isPowerUp;

		protected virtual void Awake()
		{
			if (meshRenderer == null)
			{
				meshRenderer = GetComponent<MeshRenderer>();
			}
		}

		public void ToggleBlink(bool toggle)
		{
			isBlink = toggle;
			blinkTime = 0;
			// Switching the blink off turns the renderer back on, since the blink may have stopped
			// while the model was hidden.
			if (!toggle && meshRenderer != null)
			{
				meshRenderer.enabled = true;
			}
		}

		public void ToggleSilhouette(bool toggle)
		{
			if (silhouette != null)
			{
				silhouette.SetActive(toggle);
			}
		}

		public void SetDarken()
		{
			SetBaseColor(darkColor);
		}

		public void ClearDark()
		{
			SetBaseColor(Color.white);
		}

		public void DamageOrangeFlash()
		{
			// Each hit restarts the full flash, e.g. 0.15 s with the default duration.
			orangeFlashTime = orangeFlashDuration;
			SetEmission(orangeColor);
		}

		public void ResetOrangeFlash()
		{
			orangeFlashTime = 0;
			SetEmission(isPowerUp ? powerUpColor : Color.black);
		}

		public void EnablePowerUp()
		{
			isPowerUp = true;
			if (powerUpEffect != null)
			{
				powerUpEffect.SetActive(true);
			}
			if (orangeFlashTime <= 0)
			{
				SetEmission(powerUpColor);
			}
		}

		public void DisablePowerUp()
		{
			isPowerUp = false;
			if (powerUpEffect != null)
			{
				powerUpEffect.SetActive(false);
			}
			if (orangeFlashTime <= 0)
			{
				SetEmission(Color.black);
			}
		}

		protected virtual void Update()
		{
			if (isBlink && meshRenderer != null)
			{
				blinkTime += Time.deltaTime;
				// The leftover time is dropped, so each on or off phase lasts at least
				// blinkInterval, rounded up to a whole frame.
				if (blinkTime >= blinkInterval)
				{
					blinkTime = 0;
					meshRenderer.enabled = !meshRenderer.enabled;
				}
			}

			if (orangeFlashTime > 0)
			{
				orangeFlashTime -= Time.deltaTime;
				if (orangeFlashTime <= 0)
				{
					ResetOrangeFlash();
				}
				else
				{
					// Fades from orange back to the normal glow.
					var to = isPowerUp ? powerUpColor : Color.black;
					// With the 0.15 s default and 0.075 s left, the colour lies halfway between
					// the normal glow and orange.
					SetEmission(Color.Lerp(to, orangeColor, orangeFlashTime / orangeFlashDuration));
				}
			}
		}

		private void SetBaseColor(Color color)
		{
			if (meshRenderer != null)
			{
				meshRenderer.material.SetColor(Consts.baseColorId, color);
			}
		}

		private void SetEmission(Color color)
		{
			if (meshRenderer != null)
			{
				meshRenderer.material.SetColor(Consts.emissionColorId, color);
			}
		}
	}
}
