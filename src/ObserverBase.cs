namespace Alvimex
{
	/// <summary>
	/// Non-generic base of every IObserver&lt;T&gt;, so KdSubject can keep subscribers of any event
	/// type in one list.
	/// </summary>
	public interface ObserverBase
	{
	}
}
