namespace Alvimex
{
	/// <summary>
	/// The four diagonal facings of a character, in the order of Consts.xDirs
	/// (NE, SE, SW, NW). Normalize folds the west ones onto NE and SE.
	/// </summary>
	public enum Dir4
	{
		NE,
		SE,
		SW,
		NW,
	}
}
