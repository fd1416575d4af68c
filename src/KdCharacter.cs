/*
 * Keeps a character's three state machines (condition, movement, sub-state), its animation
 * parameters and its model, and lets the other components on the object reach them. Awake tells
 * player from non-player by the presence of a Player component, finds an AnimParam in the children
 * if none is assigned, and records the model's resting local position. ResetAbilities calls
 * ResetAbility on every KdCharacterAbility on the object. Shake jitters the model sideways around
 * that resting position, in a coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// キャラクターの中心。状態(Condition/Movement/Sub)、アニメーションパラメータ、モデル、
	/// and the abilities on the same object.
	/// </summary>
	public class KdCharacter : MonoBehaviour
	{
		[SerializeField] private GameObject characterModel;
		public AnimParam animParam;
		[SerializeField, Header("Shake")] private float shakeDuration = 0.15f;
		[SerializeField] private float shakeForceScale = 0.01f;
		[SerializeField] private float maxShakeAmount = 0.2f;

		private KdStateMachine<KdCharacterConditions> conditionState;
		private KdStateMachine<KdMovementStates> movementState;
		private KdStateMachine<KdSubStates> subState;
		private Coroutine shakeCoroutine;
		private Vector3 modelDefaultLocalPos;

		public GameObject CharacterModel => characterModel;

		/// <summary>
		/// Each state machine is created on first access, so a component that reads one before this
		/// Awake runs still gets the same instance.
		/// </summary>
		public KdStateMachine<KdCharacterConditions> ConditionState => conditionState ??= new KdStateMachine<KdCharacterConditions>();
		public KdStateMachine<KdMovementStates> MovementState => movementState ??= new KdStateMachine<KdMovementStates>();
		public KdStateMachine<KdSubStates> SubState => subState ??= new KdStateMachine<KdSubStates>();

		public bool IsPlayer { get; private set; }

		protected virtual void Awake()
		{
			IsPlayer = GetComponent<Player>() != null;
			if (animParam == null)
			{
				animParam = GetComponentInChildren<AnimParam>();
			}
			if (characterModel != null)
			{
				modelDefaultLocalPos = characterModel.transform.localPosition;
			}
			MovementState.ChangeState(KdMovementStates.Idle);
		}

		/// <summary>
		/// Puts every ability back to its defaults (skills are applied again after this).
		/// </summary>
		public void ResetAbilities()
		{
			foreach (var ability in GetComponents<KdCharacterAbility>())
			{
				ability.ResetAbility();
			}
		}

		/// <summary>
		/// Shakes the model sideways for a moment; a stronger force shakes wider.
		/// </summary>
		public void Shake(float force)
		{
			// A coroutine cannot be started on an inactive object, so the shake is skipped there.
			if (characterModel == null || !gameObject.activeInHierarchy)
			{
				return;
			}
			if (shakeCoroutine != null)
			{
				StopCoroutine(shakeCoroutine);
				// A stopped coroutine never reaches its own reset at the end, so the model is put
				// back to rest here.
				characterModel.transform.localPosition = modelDefaultLocalPos;
			}
			// For example, force 10 with scale 0.01 gives 0.1, and force 30 gives 0.3, which is
			// capped to 0.2.
			shakeCoroutine = StartCoroutine(ShakeCoroutine(Mathf.Min(force * shakeForceScale, maxShakeAmount)));
		}

		private IEnumerator ShakeCoroutine(float amount)
		{
			float tmpTime = 0;
			int sign = 1;
			while (tmpTime < shakeDuration)
			{
				// Swings left and right, fading out over the duration.
				float rate = 1f - tmpTime / shakeDuration;
				// The sign flips every frame and the width falls linearly: with amount 0.1 at
				// 0.075 s of 0.15 s, the offset is ±0.05.
				characterModel.transform.localPosition = modelDefaultLocalPos + Vector3.right * (amount * rate * sign);
				sign = -sign;
				tmpTime += Time.deltaTime;
				yield return null;
			}
			characterModel.transform.localPosition = modelDefaultLocalPos;
			shakeCoroutine = null;
		}
	}
}
