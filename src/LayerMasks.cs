using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// The project's physics layers (indices as set in the layer table) and the masks built from
	/// them. *Layer members are compared with or assigned to gameObject.layer; *Mask members are
	/// passed to Physics queries.
	/// </summary>
	public static class LayerMasks
	{
		#region Layers
		public const int defaultLayer = 0;
		/// <summary>"Player": the player's body.</summary>
		public const int playerLayer = 8;
		/// <summary>"Enemies"</summary>
		public const int enemyLayer = 9;
		/// <summary>"Ground": floors.</summary>
		public const int groundLayer = 10;
		/// <summary>"Obstacles": walls and blocks that stop bullets and sight.</summary>
		public const int obstacleLayer = 11;
		/// <summary>"PlatformWall": the walls around a room.</summary>
		public const int platformLayer = 12;
		/// <summary>"LowObject": low objects that block walking but not bullets.</summary>
		public const int lowObjectLayer = 13;
		/// <summary>"PlayerShield": shields that stop enemy attacks.</summary>
		public const int playerShieldLayer = 14;
		/// <summary>"PlayerHittables": colliders that enemy attacks hit on the player side.</summary>
		public const int playerHittablesLayer = 15;
		/// <summary>"EnemyHittable": colliders that player attacks hit on the enemy side.</summary>
		public const int enemyHittableLayer = 16;
		/// <summary>"EnemyAttack": enemy attacks that can be parried.</summary>
		public const int enemyAttackLayer = 17;
		/// <summary>"PlayerEnemyAttack": attacks that hit both the player and enemies.</summary>
		public const int playerEnemyAttackLayer = 18;
		/// <summary>"DeadEnemy": enemies that died and are no longer hit.</summary>
		public const int deadEnemyLayer = 19;
		#endregion

		#region Masks
		public static readonly LayerMask enemyMask = 1 << enemyLayer;
		public static readonly LayerMask groundMask = 1 << groundLayer;
		public static readonly LayerMask lowObjectMask = 1 << lowObjectLayer;
		public static readonly LayerMask groundOrLowObjectMask = (1 << groundLayer) | (1 << lowObjectLayer);
		/// <summary>
		/// Obstacles and room walls: what blocks sight and bullets. (Spelled obstable.)
		/// </summary>
		public static readonly LayerMask obstableMask = (1 << obstacleLayer) | (1 << platformLayer);
		public static readonly LayerMask playerHittableMask = 1 << playerHittablesLayer;

		/// <summary>
		/// What player bullets hit: enemies and their hittables, and obstacles.
		/// </summary>
		public static readonly LayerMask playerProjectileMask = (1 << enemyLayer) | (1 << enemyHittableLayer) | (int)obstableMask;
		public static readonly LayerMask playerProjectileMaskAddGround = (int)playerProjectileMask | (1 << groundLayer);

		/// <summary>
		/// What enemy bullets hit: the player, the player's hittables and shields, and obstacles.
		/// </summary>
		public static readonly LayerMask enemyProjectileMask = (1 << playerLayer) | (1 << playerHittablesLayer) | (1 << playerShieldLayer) | (int)obstableMask;
		public static readonly LayerMask enemyProjectileMaskAddGround = (int)enemyProjectileMask | (1 << groundLayer);
		public static readonly LayerMask enemyProjectileMaskIgnoreObstacleMask = (int)enemyProjectileMask & ~(int)obstableMask;

		/// <summary>
		/// What enemy rays (lasers, sniper sights) stop at: the player side and obstacles.
		/// </summary>
		public static readonly LayerMask enemyRayMask = (1 << playerHittablesLayer) | (1 << playerShieldLayer) | (int)obstableMask;

		/// <summary>
		/// What an enemy's sensor sees: the player, unless an obstacle is in the way.
		/// </summary>
		public static readonly LayerMask sensorMask = (1 << playerLayer) | (int)obstableMask;

		/// <summary>
		/// Enemy attacks the player's knife can parry.
		/// </summary>
		public static readonly LayerMask parriableMask = (1 << enemyAttackLayer) | (1 << playerEnemyAttackLayer);

		/// <summary>
		/// Where a mine can be set: the ground and low objects.
		/// </summary>
		public static readonly LayerMask forMineMask = (1 << groundLayer) | (1 << lowObjectLayer);
		#endregion

		/// <summary>
		/// True for the player's body and the player's hittable colliders.
		/// </summary>
		public static bool IsPlayerLayer(this int layer)
		{
			return layer == playerLayer || layer == playerHittablesLayer;
		}
	}
}
