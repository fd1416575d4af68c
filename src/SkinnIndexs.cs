namespace Alvimex
{
	/// <summary>
	/// Spine track numbers of the crab boss's emission effects, above the body (0) and the
	/// gate/fire tracks (1, 2).
	/// </summary>
	public static class SkinnIndexs
	{
		public const int Effect0 = 3;
		public const int Effect1 = 4;
		public const int Effect2 = 5;
		public const int Effect3 = 6;
		public const int Effect4 = 7;
	}
}
