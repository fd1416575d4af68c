namespace Alvimex
{
	/// <summary>
	/// Result of ShopData.CanBuy.
	/// </summary>
	public enum CanBuyTypes
	{
		Can,
		NoMoney,
		/// <summary>Affordable, but the player has no use for it now (full HP, no gun).</summary>
		Enough,
	}
}
