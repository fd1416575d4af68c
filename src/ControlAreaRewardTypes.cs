namespace Alvimex
{
	/// <summary>
	/// Rewards handed out over the control-area battle rooms. Gear is the skill reward: the
	/// controller deals Gear and the room drops a skill chest for Skill, one value under two names.
	/// </summary>
	public enum ControlAreaRewardTypes
	{
		Gun,
		Hp,
		Money,
		Gear,
		Skill = Gear,
	}
}
