namespace Alvimex
{
	/// <summary>
	/// The four axis directions, clockwise from north as in Consts.crossDirs. Entrances and room
	/// neighbours use the same numbering (0 = N, 1 = E, 2 = S, 3 = W).
	/// </summary>
	public enum DirCross
	{
		N,
		E,
		S,
		W,
	}
}
