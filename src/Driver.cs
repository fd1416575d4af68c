using MonsterLove.StateMachine;

namespace Alvimex
{
	/// <summary>
	/// Driver of the state machines: the owner calls Update.Invoke() from its own Update, which
	/// runs the current state's X_Update method.
	/// </summary>
	public class Driver
	{
		public StateEvent Update;
	}
}
