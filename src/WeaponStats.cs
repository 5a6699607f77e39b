/// <summary>
/// One row of the weapons shop, by weapon id. A struct, so the shop's array holds its rows without
/// creating them. weaponUpgradeIndex is the id of the next tier, 0 when there is none; speed, power
/// and range are the 1-7 ratings shown as circles.
/// </summary>
public struct WeaponStats
{
	public string weaponName;
	public int weaponCost;
	public bool weaponPurchased;
	public int weaponUpgradeIndex;
	public int weaponSpeed;
	public int weaponPower;
	public int weaponRange;
	public bool weaponEquiped;
}
