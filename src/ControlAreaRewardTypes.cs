namespace Alvimex
{
	/// <summary>
	/// Rewards handed out over the control-area battle rooms.
	/// </summary>
	public enum ControlAreaRewardTypes
	{
		Gun,
		Hp,
		Money,
		Gear,
		Skill,
	}
}
