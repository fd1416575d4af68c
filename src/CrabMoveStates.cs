/*
 * Declares three states, Stop, Move and Dead, with the values 0, 1 and 2 in that order.
 */
namespace Alvimex
{
	public enum CrabMoveStates
	{
		Stop,
		Move,
		Dead,
	}
}
