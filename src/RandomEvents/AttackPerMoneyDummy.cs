/*
 * Target in a random event that pays money for each hit. It takes 1 damage per hit and drops one
 * coin each time. The first hit starts a countdown; if the target is still alive after duration
 * seconds, it escapes. If it is killed first, it drops bonusMoney more coins and plays a death
 * sequence. Spine tracks 0, 1 and 2 carry the base pose, hit reactions and eye animation, and both
 * Escape and OnDead clear the hit track. OnDeadAction, OnDamageAction and OnEscapeAction are
 * invoked with no null check, so the owner must assign them before the target can be hit.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex.RandomEvents
{
	public class AttackPerMoneyDummy : TargetObject
	{
		public UnityAction OnDeadAction { get; set; }
		public UnityAction OnDamageAction { get; set; }
		public UnityAction OnEscapeAction { get; set; }

		[SerializeField]
		private float duration;
		[SerializeField]
		private AudioClip damageClip;
		[SerializeField]
		private EffectDefine escapeEffect;
		[SerializeField]
		private AudioSource tickAudio;
		[SerializeField]
		private SkeletonAnimation skAnim;
		[SerializeField]
		private Material material;
		[SerializeField]
		private float emissionPowerSpeed;
		[SerializeField]
		private float emissionPowerAdd;
		[SerializeField]
		private int bonusMoney;
		/// <summary>
		/// Becomes true on the first hit; until then the timer does not run and the target is
		/// ignored as a Bitkun target.
		/// </summary>
		private bool isStarted;
		/// <summary>
		/// Seconds counted since the first hit; escape fires once it reaches duration.
		/// </summary>
		private float tmpTime;
		private Material targetMaterial;

		private void Start()
		{
			IsIgnoreBitkunTarget = true;
			var atlasAsset = skAnim.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
			// The material is copied per instance, and the skeleton's atlas material is overridden
			// with the copy. The emission changes in Update then affect only this target.
			targetMaterial = new Material(material);
			skAnim.CustomMaterialOverride[atlasAsset] = targetMaterial;
			skAnim.AnimationState.SetAnimation(0, "Idle", true);
			skAnim.AnimationState.SetAnimation(2, "BouEye", false);
			skAnim.AnimationState.Event += OnEvent;
		}

		protected override void Update()
		{
			base.Update();

			// Emission pulses between 0.6 and 0.6 + emissionPowerAdd. With emissionPowerAdd 0.4,
			// it swings from 0.6 to 1.0 at a rate set by emissionPowerSpeed.
			targetMaterial.SetFloat(Consts.emissionPowerId, 0.6f + Mathf.PingPong(Time.time * emissionPowerSpeed, emissionPowerAdd));
			if(isStarted && !IsDead())
			{
				tmpTime += Time.deltaTime;
				if (tmpTime >= duration)
				{
					Escape();
				}
			}
		}

		protected override int CalcDamage(HitInfo hitInfo)
		{
			// Every hit counts as exactly 1 damage, whatever its source, so the number of coins
			// dropped equals the number of hits.
			return 1;
		}
		protected override void OnDamage(HitInfo hitInfo, int damage)
		{
			base.OnDamage(hitInfo, damage);

			if(!isStarted)
			{
				tickAudio.Play();
				isStarted = true;
				IsIgnoreBitkunTarget = false;
			}

			SoundManager.Inst.PlaySE(damageClip);
			DropMoney(1);

			// The hit animation name is built from the source ("KnifeHit" for knife damage,
			// otherwise "Hit") and the side ("_R" when the damage direction's x is positive,
			// otherwise "_L").
			var x = GetDamageDir().x > 0 ? "_R" : "_L";
			var hit = "Hit";
			if (HasDamageSourceFlag(DamageSourceFlags.Knife))
				hit = "KnifeHit";
			skAnim.AnimationState.SetAnimation(1, hit + x, false);
			OnDamageAction();
		}

		private void Escape()
		{
			// Setting Hp to 0 and disabling the hitter stops further hits once escaping. The
			// remaining dropped money is then pulled toward the player.
			Hp = 0;
			tickAudio.Stop();
			ToggleHitter(false);
			DropItemSpawner.Inst.StartChaseMoney(1f);
			skAnim.AnimationState.SetAnimation(0, "Escape", false);
			skAnim.AnimationState.SetEmptyAnimation(1, 0);
			OnEscapeAction();
		}

		private void DropMoney(int num)
		{
			for (int i = 0; i < num; i++)
			{
				DropItemSpawner.Inst.DropMoney(transform.position);
			}
		}

		protected override void OnDead()
		{
			base.OnDead();
			OnDeadAction();
			tickAudio.Stop();
			DropMoney(bonusMoney);
			ToggleHitter(false);
			AssetManager.GetEffects().enemyDestroyEffect.Play(transform.position, Vector3.forward);
			DropItemSpawner.Inst.StartChaseMoney(1f);
			// The skeleton faces the player: ScaleX is 1 when the player is to the right and -1
			// otherwise. Tracks 1 and 2 are emptied so only the Dead animation plays.
			skAnim.skeleton.ScaleX = player.transform.position.x > transform.position.x ? 1 : -1;
			skAnim.AnimationState.SetAnimation(0, "Dead", false);
			skAnim.AnimationState.SetEmptyAnimation(1, 0);
			skAnim.AnimationState.SetEmptyAnimation(2, 0);
			// SetLink ties the tween to this GameObject, so the tween is killed if the object is
			// destroyed mid-move.
			skAnim.transform.DOMoveZ(7f, 0.6f).SetEase(Ease.OutSine).SetLink(gameObject);
		}


		private void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
			// The escape effect is timed by an "Escape" event placed inside the Spine animation,
			// not by the code that starts it.
			if (e.Data.Name == "Escape")
			{
				escapeEffect.Play(transform.position, Vector3.forward);
			}
		}
	}
}
