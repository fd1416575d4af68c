namespace Alvimex
{
	/// <summary>
	/// Saved as an int in the clear records, so the order is fixed.
	/// </summary>
	public enum Difficulty
	{
		Easy,
		Normal,
		Hard,
	}
}
