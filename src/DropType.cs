namespace Alvimex
{
	/// <summary>
	/// Where a skill or gun drop comes from, which decides the pool it is drawn from.
	/// </summary>
	public enum DropType
	{
		Stage,
		Boss,
	}
}
