// Level 2's pick-ups and score pieces, built in code at the plain level's start: right of the start one pick-up
// of each weapon, medal, money and mini health type and a PowerUpHealth, 2 m apart on the line z 0; left of it
// the damage, defence and speed boosts; ahead on the path three kamikazes 41, 47 and 52 m out, which wake one by
// one as a player walks up (kills for the score multiplier).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The pick-up pieces of level 2 (see the top of this file).
	/// </summary>
	static void BuildPickups(Transform root)
	{
		Pickup.PickupType[] right = { Pickup.PickupType.MachineGun, Pickup.PickupType.RocketLauncher, Pickup.PickupType.FlameThrower,
			Pickup.PickupType.MedalBronze, Pickup.PickupType.MedalSilver, Pickup.PickupType.MedalGold, Pickup.PickupType.MoneyBag,
			Pickup.PickupType.MiniHealth, Pickup.PickupType.Damage, Pickup.PickupType.Defense, Pickup.PickupType.Speed };
		for (int i = 0; i < right.Length; i++)
		{
			float x = i < 8 ? 2f + 2f * i : 14f - 2f * i;
			PickupObject(At("Pickup" + right[i], root, x, 0f, 0f).transform, right[i], false);
		}
		GameObject health = Obj("Pickup", At("PowerUpHealth", root, 18f, 0f, 0f).transform, typeof(SphereCollider), typeof(AudioSource));
		health.collider.isTrigger = true;
		AddFilled<PowerUpHealth>(health);
		float[] squad = { 41f, 47f, 52f };
		for (int i = 0; i < squad.Length; i++)
		{
			Enemy<KamikazeEnemy>(root, "SquadKamikaze" + i, new Vector3(0f, 0f, squad[i]), 31 + i);
		}
	}
}
