using PathologicalGames;

namespace Alvimex
{
	/// <summary>
	/// The game's spawn pools by role. A pool that the scene does not hold yet is made on first
	/// use.
	/// </summary>
	public static class Pool
	{
		public static SpawnPool EnemyAttacks => Get("EnemyAttacks");
		public static SpawnPool PlayerAttacks => Get("PlayerAttacks");
		public static SpawnPool Effects => Get("Effects");
		public static SpawnPool Enemy => Get("Enemy");
		public static SpawnPool DropItem => Get("DropItem");

		/// <summary>
		/// Despawns everything spawned from every pool (attacks, effects, enemies and drops).
		/// </summary>
		public static void DespawnAll()
		{
			EnemyAttacks.DespawnAll();
			PlayerAttacks.DespawnAll();
			Effects.DespawnAll();
			Enemy.DespawnAll();
			DropItem.DespawnAll();
		}

		/// <summary>
		/// Like DespawnAll but leaves the dropped items (money) on the floor.
		/// </summary>
		public static void DespawnAllExceptItem()
		{
			EnemyAttacks.DespawnAll();
			PlayerAttacks.DespawnAll();
			Effects.DespawnAll();
			Enemy.DespawnAll();
		}

		private static SpawnPool Get(string poolName)
		{
			if (PoolManager.Pools.TryGetValue(poolName, out var pool))
			{
				return pool;
			}
			return PoolManager.Pools.Create(poolName);
		}
	}
}
