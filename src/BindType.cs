namespace Alvimex
{
	/// <summary>
	/// Which bindings the key config edits: keyboard and mouse, or controller.
	/// </summary>
	public enum BindType
	{
		Key,
		Controller,
	}
}
