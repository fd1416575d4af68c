namespace Alvimex
{
	/// <summary>
	/// Eight facings. The east side and north/south come first, then the west side, so that
	/// NW, W and SW minus 4 give their east mirrors NE, E and SE (PlayerBaseAnim relies on it).
	/// </summary>
	public enum Dir8
	{
		N,
		NE,
		E,
		SE,
		S,
		NW,
		W,
		SW,
	}
}
