// Level 2's pieces, each in its zone (EnemyScenes.cs): the raft ride past a river turret, the canyon chase, a
// teleport, a projectile catcher before a wall, an explosive barrel by a turret, the sandbag challenge; and a
// kamikaze that runs through the fire a molotov leaves.
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// The pieces, in the zones of level 2 named after them.
	/// </summary>
	static void BuildPieces(Transform root)
	{
		BuildRaft(root.Find("Raft"));
		BuildCanyon(root.Find("Canyon"));

		GameObject teleport = Box("TeleportTrigger", root.Find("Teleport"), 0f, 5f, new Vector3(6f, 4f, 2f), true);
		At("Destination", teleport.transform, 0f, 0f, 10f);
		AddFilled<TeleportPlayerTrigger>(teleport);

		AddFilled<ProjectileCatcherTrigger>(Box("ProjectileCatcher", root.Find("Catcher"), 0f, 6f, new Vector3(6f, 4f, 2f), true));
		Box("Wall", root.Find("Catcher"), 0f, 8f, new Vector3(6f, 4f, 0.5f), false).layer = Cnst.LAYER_ENVIRONMENT;

		Ahead<KamikazeFast>(root, "FireArea", 16f, 110);

		GameObject barrel = Box("ExplosiveObject", root.Find("Explosive"), 0f, 8f, new Vector3(1f, 1.5f, 1f), false);
		barrel.layer = Cnst.LAYER_DAMAGE_RECEIVER;
		Add<MeshRenderer>(barrel);
		AddFilled<ExplosiveObject>(barrel, e => e.networkID = 111);
		SentryGun turret = Sentry(root, "Explosive", 9f, 112);
		turret.transform.position += Vector3.right * 1.5f;
		turret.originalFullHitPoints = 60f;

		BuildSandbags(root.Find("Sandbags"));
	}

	/// <summary>
	/// A box collider standing on the ground at (x, z) of a zone; a trigger or solid.
	/// </summary>
	static GameObject Box(string name, Transform zone, float x, float z, Vector3 size, bool trigger)
	{
		BoxCollider box = Add<BoxCollider>(At(name, zone, x, 0f, z));
		box.size = size;
		box.center = new Vector3(0f, size.y / 2f, 0f);
		box.isTrigger = trigger;
		return box.gameObject;
	}

	/// <summary>
	/// The river: the raft at the zone's checkpoint with the trigger across it 3 m ahead, its waypoints 12 and
	/// 24 m ahead, the collider at its back (off until the ride starts) and the bridge at the end, which opens
	/// when the raft arrives; the river turret 16 m ahead by the bank, aiming by the raft's heading.
	/// </summary>
	static void BuildRaft(Transform zone)
	{
		GameObject raft = At("Raft", zone, 0f, 0f, 0f);
		GameObject back = Box("RaftColliderBack", raft.transform, 0f, -2f, new Vector3(4f, 2f, 0.5f), false);
		back.active = false;
		GameObject bridge = Box("BridgeEnd", zone, 0f, 30f, new Vector3(6f, 2f, 0.5f), false);
		RaftWater water = AddFilled<RaftWater>(raft, w =>
		{
			w.speed = 4f;
			w.raftColliderBack = back;
			w.bridgeEndCollider = bridge;
			w.waypoints = new[] { At("RaftWaypoint0", zone, 0f, 0f, 12f).transform, At("RaftWaypoint1", zone, 0f, 0f, 24f).transform };
		});
		water.enabled = false;
		GameObject trigger = Box("RaftTrigger", zone, 0f, 3f, new Vector3(4f, 4f, 1f), true);
		AddFilled<RaftTrigger>(trigger, t =>
		{
			t.raft = raft.transform;
			t.raftColliderBack = back;
		});

		SentryGunRiver turret = Enemy<SentryGunRiver>(zone, "SentryGunRiver", zone.position + new Vector3(4f, 0f, 16f), 105);
		Object.DestroyImmediate(turret.Raft.gameObject);
		turret.Raft = water;
		Turret(turret, turret.particleBulletsEmitter);
	}

	/// <summary>
	/// The canyon: the trigger before it 4 m ahead of the checkpoint (whose invisible wall the excavator goes
	/// through), with its cut scene camera; the excavator 25 m behind the checkpoint, asleep until the trigger
	/// fires: it drives to the canyon's mouth by its own waypoints, then straight through the canyon (it does
	/// not steer for its last waypoint, which so lies straight ahead) to a stop 25 m ahead of the checkpoint, its
	/// cup before it sweeping away the debris (layer 16) on its way; and a rock a player can smash, 3 m ahead of
	/// the trigger.
	/// </summary>
	static void BuildCanyon(Transform zone)
	{
		GameObject excavator = At("Excavator", zone, 0f, 0f, -25f, typeof(AudioSource));
		CharacterController body = Add<CharacterController>(excavator);
		body.radius = 1f;
		body.center = new Vector3(0f, 1f, 0f);
		Transform cup = At("ExcavatorCup", excavator.transform, 0f, 0f, 2.5f).transform;
		ExcavatorCanyon canyon = AddFilled<ExcavatorCanyon>(excavator, c =>
		{
			c.networkID = 106;
			c.excavatorTracks = Obj("Tracks", excavator.transform, typeof(MeshRenderer)).transform;
			c.invisibleWallBeforeCanyon = zone.Find("RespawnCanyon").GetChild(0).collider;
			c.waypoints = new[] { At("CanyonWaypoint0", zone, 0f, 0f, 10f).transform, At("CanyonWaypoint1", zone, 0f, 0f, 20f).transform, At("CanyonWaypoint2", zone, 0f, 0f, 25f).transform };
		});
		canyon.enabled = false;
		AddFilled<ExcavatorWaypoints>(excavator, w =>
		{
			w.excavatorCanyonBehaviour = canyon;
			w.waypoints = new[] { At("ExcavatorWaypoint0", zone, 0f, 0f, -20f).transform };
		});
		AddFilled<ExcavatorCup>(excavator);
		excavator.SetActiveRecursively(false);
		Box("Debris", zone, 0f, -14f, Vector3.one, false).layer = 16;
		Box("Rock", zone, 0f, 7f, new Vector3(2f, 2f, 1f), false).tag = "Destroyable";

		GameObject cutSceneCamera = Obj("CutSceneCamera", zone, typeof(Camera), typeof(AudioListener));
		GameObject before = Box("BeforeCanyon", zone, 0f, 4f, new Vector3(6f, 4f, 1f), true);
		Add<AudioSource>(before);
		AddFilled<ChangeCameraAngle>(before, c =>
		{
			c.MainCamera = (SimpleFollowCamera)Object.FindObjectOfType(typeof(SimpleFollowCamera));
			c.triggerType = ChangeCameraAngle.CanyonTriggerType.BeforeCanyon;
			c.CutSceneCamera = cutSceneCamera;
			c.excavator = excavator;
			c.excavatorCup = cup;
		});
	}

	/// <summary>
	/// The sandbag challenge: three sandbags (layer 15) 10 m ahead, each passing its hits to the centre behind
	/// them, whose destruction stops the challenge timer (a GUIText).
	/// </summary>
	static void BuildSandbags(Transform zone)
	{
		GameObject timer = Obj("ChallengeTimer", zone, typeof(GUIText));
		GameObject center = At("SandbagCenter", zone, 0f, 0f, 11f, typeof(AudioSource));
		SandbagCenter sandbagCenter = AddFilled<SandbagCenter>(center, c =>
		{
			c.hitPoints = 300f;
			c.timerGUI = AddFilled<Timer>(timer);
		});
		for (int i = 0; i < 3; i++)
		{
			GameObject bag = Box("Sandbag" + i, zone, 2f * i - 2f, 10f, new Vector3(2f, 1.2f, 1f), false);
			bag.layer = Cnst.LAYER_SANDBAGS;
			AddFilled<SandbagDamage>(bag, s =>
			{
				s.sandbagCenter = sandbagCenter;
				s.sandbagMeshRenderer = Add<MeshRenderer>(bag);
			});
		}
	}
}
