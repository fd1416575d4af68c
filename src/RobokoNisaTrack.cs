namespace Alvimex
{
	/// <summary>
	/// Spine track numbers of the gun Roboko; the fire animation plays over the body on its own
	/// track.
	/// </summary>
	public enum RobokoNisaTrack
	{
		Fire = 1,
	}
}
