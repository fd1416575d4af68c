namespace Alvimex
{
	/// <summary>
	/// Emotes. Each name is also the name of the emotion's Spine animation.
	/// </summary>
	public enum Emos
	{
		Heart,
		Surprise,
		Sweat,
	}
}
