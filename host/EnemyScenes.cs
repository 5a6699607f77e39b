// Level 2: the zones that hold the enemies beyond the plain ones (here) and the level pieces of PieceScenes.cs.
// Each zone is a checkpoint of its own off the plain level's path, 50 m or more from the next, so that nothing
// in one wakes what another holds; a game resumed at a zone's checkpoint starts there (PP_CurrentRespawn).
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// The zones of level 2 in the order of their checkpoints, which are respawn points 2, 3, ... after the
	/// plain level's two.
	/// </summary>
	public static readonly string[] Zones = { "Bomber", "Flamer", "Kamikaze", "Sentry", "SpawnHouse", "Raft", "Canyon", "Teleport", "Catcher", "FireArea", "Explosive", "Sandbags" };

	/// <summary>
	/// The respawn point (PP_CurrentRespawn) of a zone of level 2.
	/// </summary>
	public static int ZoneRespawn(string zone)
	{
		return 2 + Array.IndexOf(Zones, zone);
	}

	/// <summary>
	/// Level 2: the zones, three abreast at x -50, 0 and 50 (the follow camera keeps within x ±60) in rows at z
	/// -140, -80, 120 and 180, clear of the plain level's path and of where the player waits at z -200; each
	/// with its checkpoint at its origin. Then what they hold.
	/// </summary>
	static void BuildLevel2(Transform root)
	{
		float[] z = { -140f, -80f, 120f, 180f };
		for (int i = 0; i < Zones.Length; i++)
		{
			Checkpoint(At(Zones[i], root, 50f * (i % 3 - 1), 0f, z[i / 3]).transform, "Respawn" + Zones[i], 0f);
		}
		BuildEnemies(root);
		BuildPieces(root);
	}

	/// <summary>
	/// A point of a zone of level 2, relative to its checkpoint.
	/// </summary>
	static Vector3 InZone(Transform root, string zone, float x, float z)
	{
		return root.Find(zone).position + new Vector3(x, 0f, z);
	}

	/// <summary>
	/// A placed enemy named after its type, z m ahead of a zone's checkpoint and facing it.
	/// </summary>
	static T Ahead<T>(Transform root, string zone, float z, int networkID) where T : BaseEnemy
	{
		T enemy = Enemy<T>(root.Find(zone), typeof(T).Name, InZone(root, zone, 0f, z), networkID);
		enemy.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		return enemy;
	}

	/// <summary>
	/// A placed enemy of each kind ahead of its zone's checkpoint: the bomber, the flamer, the fast kamikaze, the
	/// sentry gun; and the spawn house (a damage receiver) that sends the survival kamikazes of the level's pool
	/// toward the checkpoint.
	/// </summary>
	static void BuildEnemies(Transform root)
	{
		Ahead<BomberEnemy>(root, "Bomber", 14f, 100);
		Ahead<FlamerEnemy>(root, "Flamer", 14f, 101);
		Ahead<KamikazeFast>(root, "Kamikaze", 14f, 102);

		Sentry(root, "Sentry", 10f, 103);

		GameObject house = At("SpawnHouse", root.Find("SpawnHouse"), 0f, 0f, 14f, typeof(AudioSource), typeof(BoxCollider));
		((BoxCollider)house.collider).size = new Vector3(4f, 3f, 4f);
		house.layer = Cnst.LAYER_DAMAGE_RECEIVER;
		AddFilled<SpawnHouse>(house, h =>
		{
			h.networkID = 104;
			h.spawnEnemyType = BaseDestructable.SpawnEnemyType.EnemyDemolition;
			h.spawnPosition = new Vector3(0f, 0f, -3f);
			h.spawnDirection = Vector3.back;
			h.childObjectWithMaterial = Obj("Model", house.transform, typeof(MeshRenderer)).transform;
			h.deadReplacement = Obj("Ruin", house.transform);
			h.deadReplacement.active = false;
		});
	}

	/// <summary>
	/// A single-barrelled sentry gun z m ahead of a zone's checkpoint.
	/// </summary>
	static SentryGun Sentry(Transform root, string zone, float z, int networkID)
	{
		SentryGun sentry = Ahead<SentryGun>(root, zone, z, networkID);
		Turret(sentry, sentry.particleBulletsEmitter);
		Object.DestroyImmediate(sentry.particleBulletsEmitter2.gameObject);
		return sentry;
	}

	/// <summary>
	/// A turret's renderer (it flashes when hit) and its bullet emitter, at the height of a player's chest, whose
	/// bullets hurt the player they hit.
	/// </summary>
	static void Turret(BaseEnemy turret, ParticleEmitter bullets)
	{
		Add<MeshRenderer>(turret.gameObject);
		bullets.transform.localPosition = new Vector3(0f, 1f, 0.6f);
		Add<BulletParticleHitPlayer>(bullets.gameObject);
	}
}
