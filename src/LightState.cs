namespace Alvimex
{
	/// <summary>
	/// Setting indices passed to LightEffect.ManualStart: State for the last boss portal's lights,
	/// the constants for the windmill light.
	/// </summary>
	public static class LightState
	{
		public enum State
		{
			on,
			off,
			offSoon,
		}

		public const int Idle = 0;
		public const int PlaneUp = 1;
	}
}
