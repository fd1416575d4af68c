using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// キャラクターの能力の基底。Initialization runs at Start; each frame HandleInput reads the
	/// input (player only) and ProcessAbility does the work.
	/// </summary>
	public class KdCharacterAbility : MonoBehaviour
	{
		[SerializeField] private bool abilityPermitted = true;

		protected KdCharacter character;
		protected TopDownController3D controller;
		protected InputManager inputManager;
		protected bool isInitialized;

		/// <summary>
		/// False blocks the ability (HandleInput still runs so a blocked press can be noticed).
		/// </summary>
		public bool AbilityPermitted
		{
			get => abilityPermitted;
			set => abilityPermitted = value;
		}

		protected KdStateMachine<KdSubStates> subState => character.SubState;

		protected virtual void Awake()
		{
			character = GetComponent<KdCharacter>();
			controller = GetComponent<TopDownController3D>();
		}

		protected virtual void Start()
		{
			Initialization();
		}

		protected virtual void Initialization()
		{
			if (character == null)
			{
				character = GetComponent<KdCharacter>();
			}
			if (controller == null)
			{
				controller = GetComponent<TopDownController3D>();
			}
			if (InputManager.Exist())
			{
				inputManager = SingletonMonoBehaviour<InputManager>.Inst;
			}
			isInitialized = true;
		}

		protected virtual void Update()
		{
			if (!isInitialized)
			{
				return;
			}
			if (character != null && character.IsPlayer && inputManager != null)
			{
				HandleInput();
			}
			ProcessAbility();
		}

		protected virtual void HandleInput()
		{
		}

		protected virtual void ProcessAbility()
		{
		}

		/// <summary>
		/// Back to the defaults; called from KdCharacter.ResetAbilities.
		/// </summary>
		public virtual void ResetAbility()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}
	}
}
