/*
 * Damage amounts per weapon as constants, with _L1 to _L3 suffixes for weapon levels and no suffix
 * where a weapon has one value. Values don't always rise with level (shotgun L1 35 and L2 25;
 * grenade launcher L1 150 and L2 100), so code using them should not assume an ordering.
 */
using UnityEngine;

public class DamageTable {
	
	public const float DAMAGE_MACHINEGUN_L1 = 25;
	public const float DAMAGE_MACHINEGUN_L2 = 30;
	public const float DAMAGE_CHAINGUN = 40;
	public const float DAMAGE_ROCKET_LAUNCHER_L1 = 150;
	public const float DAMAGE_ROCKET_LAUNCHER_L2 = 175;
	public const float DAMAGE_ROCKET_LAUNCHER_L3 = 200;
	public const float DAMAGE_FLAME_THROWER_L1 = 10;
	public const float DAMAGE_FLAME_THROWER_L2 = 16.8f;
	public const float DAMAGE_FLAME_THROWER_L3 = 14;
	public const float DAMAGE_BASEBALL_BAT_L1 = 10;
	public const float DAMAGE_BASEBALL_BAT_L2 = 11;
	public const float DAMAGE_BOMB_L1 = 150;
	public const float DAMAGE_BOMB_L2 = 250;
	public const float DAMAGE_MOLOTOV = 40;
	public const float DAMAGE_CHAINSAW_L1 = 15;
	public const float DAMAGE_CHAINSAW_L2 = 16;
	public const float DAMAGE_SHOTGUN_L1 = 35;
	public const float DAMAGE_SHOTGUN_L2 = 25;
	public const float DAMAGE_GRENADE_LAUNCHER_L1 = 150;
	public const float DAMAGE_GRENADE_LAUNCHER_L2 = 100;
	public const float DAMAGE_UZIS_L1 = 30;
	public const float DAMAGE_UZIS_L2 = 30;
	public const float DAMAGE_STICKY_BOW_L1 = 200;
	public const float DAMAGE_STICKY_BOW_L2 = 250;
	
}
