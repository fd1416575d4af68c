/*
 * Each frame, while the ability is permitted, this finds the closest PlayerEvent within radius
 * that needs interaction and can execute. It calls OnUnHit and OnHit only when that target
 * changes. An Interact press executes the tracked target. Disabling releases the target with
 * OnUnHit.
 */
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// 調べる。The nearest PlayerEvent in reach that needs an interaction is told OnHit (and
	/// OnUnHit when it leaves); the Interact button executes it.
	/// </summary>
	public class PlayerInteract : KdCharacterAbility
	{
		[SerializeField] private float radius = 1.5f;

		/// <summary>
		/// The sphere query fills at most these ten slots, so overlaps past the tenth are not seen.
		/// </summary>
		private readonly Collider[] cols = new Collider[10];
		private PlayerEvent current;

		protected override void HandleInput()
		{
			base.HandleInput();
			if (current != null && AbilityPermitted && inputManager.Interact.WasPressedThisFrameAndEnabled() && current.CanExecute())
			{
				current.Execute();
			}
		}

		protected override void ProcessAbility()
		{
			base.ProcessAbility();
			// When the ability is not permitted, the target becomes null, so the previous target
			// gets OnUnHit.
			var nearest = AbilityPermitted ? FindNearest() : null;
			if (nearest == current)
			{
				return;
			}
			if (current != null)
			{
				current.OnUnHit();
			}
			current = nearest;
			if (current != null)
			{
				current.OnHit();
			}
		}

		private PlayerEvent FindNearest()
		{
			int count = Physics.OverlapSphereNonAlloc(transform.position, radius, cols, ~0);
			PlayerEvent nearest = null;
			float min = float.MaxValue;
			for (int i = 0; i < count; i++)
			{
				var e = cols[i].GetComponentInParent<PlayerEvent>();
				if (e == null || !e.needInteract || !e.isActiveAndEnabled || !e.CanExecute())
				{
					continue;
				}
				// Distance is measured to the event's own transform, not to the collider that was
				// hit.
				float d = Vector3.Distance(transform.position, e.transform.position);
				if (d < min)
				{
					min = d;
					nearest = e;
				}
			}
			return nearest;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (current != null)
			{
				current.OnUnHit();
				current = null;
			}
		}
	}
}
