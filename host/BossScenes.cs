// The boss fights, built in code into the level environments (GameScenes.cs BuildLevel) by LevelPieces, each on the
// level's straight way (x = 0) ahead of the start: level 3 the chainsaw boss (and, on a lane of its own at x = 30,
// the fort with its two bombers), level 4 the rocket boss, level 5 the machine gun boss, level 6 the excavator with
// the rocket boss riding it, level 7 the mini Gore with his clover field. The bosses that walk stand at z 36 and
// wake when a player comes within 25 m (LevelStatus); the excavator and the mini Gore come in with their cut
// scenes. Inspector values (hit points, damage) are set for a fight a player wins with the starting weapons.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// A boss (or a bomber) on layer 11 under parent at position, facing the start: AudioSource,
	/// CharacterController, Animation, the renderer child "Model", a dead model template, and the script T with
	/// setup's references; the rest are filled.
	/// </summary>
	static T Boss<T>(Transform parent, string name, Vector3 position, int networkID, float hitPoints, Action<T> setup = null) where T : BaseEnemy
	{
		GameObject go = Obj(name, parent, typeof(AudioSource), typeof(CharacterController), typeof(Animation));
		go.transform.position = position;
		go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		go.layer = Cnst.LAYER_ENEMIES;
		CharacterController body = (CharacterController)go.collider;
		body.center = new Vector3(0f, 1f, 0f);
		body.radius = 0.8f;
		GameObject model = Obj("Model", go.transform, typeof(MeshRenderer));
		return AddFilled<T>(go, b =>
		{
			b.networkID = networkID;
			b.childRootWithMaterial = model.transform;
			b.originalFullHitPoints = b.maxFullHitPoints = hitPoints;
			b.activateDistance = 25f;
			BaseBoss boss = b as BaseBoss;
			if (boss)
			{
				boss.scorePoints = 1000;
				boss.deadModelPrefab = Engine.Prefab(name + "Dead").transform;
			}
			if (setup != null)
			{
				setup(b);
			}
		});
	}

	/// <summary>
	/// A child emitter of the boss at chest height, aiming along its forward, whose bullets hurt the player.
	/// </summary>
	static ParticleEmitter Gun(Transform boss, string name, float damage)
	{
		GameObject go = At(name, boss, 0f, 1f, 1f, typeof(ParticleEmitter));
		Add<BulletParticleHitPlayer>(go).hitPoints = damage;
		return go.particleEmitter;
	}

	/// <summary>
	/// Level 3, the butcher's hideout: the chainsaw boss, the level's end boss; and the fort.
	/// </summary>
	static void BuildChainSawBoss(Transform root)
	{
		Boss<BossChainSaw>(root, "BossChainSaw", new Vector3(0f, 0f, 36f), 101, 1000f, b => b.levelEndBoss = true);
		BuildFort(root);
	}

	/// <summary>
	/// The fort at (30, 0, 24), 3 m high, with a bomber at each end of its top (awake within 20 m, bombs of 40 at
	/// most); its walls "FortWalls" go and its ruin "FortRuins" shows when it falls.
	/// </summary>
	static void BuildFort(Transform root)
	{
		GameObject fort = At("Fort", root, 30f, 0f, 24f, typeof(MeshRenderer), typeof(AudioSource));
		BoxCollider box = Add<BoxCollider>(fort);
		box.size = new Vector3(6f, 3f, 3f);
		box.center = new Vector3(0f, 1.5f, 0f);
		GameObject ruins = At("FortRuins", root, 30f, 0f, 24f);
		ruins.active = false;
		Func<int, BomberEnemyFort> bomber = i => Boss<BomberEnemyFort>(root, "FortBomber" + i, new Vector3(25.5f + 3f * i, 3f, 24f), 104 + i, 100f, b =>
		{
			Add<Rigidbody>(b.gameObject).useGravity = false;
			b.activateDistance = 20f;
			b.bombExplosionDamage = 40f;
			b.bombAO = At("bombAO", b.transform, 0.3f, 1.5f, 0f, typeof(MeshRenderer)).transform;
			Obj("Bomb", b.bombAO, typeof(MeshRenderer));
		});
		AddFilled<FortDestructable>(fort, f =>
		{
			f.networkID = 103;
			f.hitPoints = 400f;
			f.FortWalls = At("FortWalls", root, 30f, 0f, 23f).transform;
			f.explosion = Engine.Prefab("FortExplosion").transform;
			f.deadReplacement = ruins.transform;
			f.EnemyBomber1 = bomber(1).rigidbody;
			f.EnemyBomber2 = bomber(2).rigidbody;
		});
	}

	/// <summary>
	/// Level 4, the great gun of pain: the rocket boss, the level's end boss.
	/// </summary>
	static void BuildRocketBoss(Transform root)
	{
		RocketBoss(root, new Vector3(0f, 0f, 36f), 120);
	}

	/// <summary>
	/// The rocket boss with its pool of five rockets (kept apart from it, off until fired), which blow up on what
	/// they hit and hurt the player by 40 at most.
	/// </summary>
	static BossRocket RocketBoss(Transform root, Vector3 position, int networkID)
	{
		Transform rockets = Obj("Rockets", root).transform;
		for (int i = 0; i < 5; i++)
		{
			GameObject rocket = Obj("Rocket" + i, rockets, typeof(SphereCollider), typeof(AudioSource));
			Add<Rigidbody>(rocket).useGravity = false;
			((SphereCollider)rocket.collider).radius = 0.2f;
			AddFilled<RocketEnemyReact>(rocket, r => r.explosionDamage = 40f);
			rocket.active = false;
		}
		return Boss<BossRocket>(root, "BossRocket", position, networkID, 800f, b =>
		{
			b.levelEndBoss = true;
			b.rocketPoolParent = rockets;
			b.rocketEmitOffset = new Vector3(0.5f, 1.2f, 0.6f);
		});
	}

	/// <summary>
	/// Level 5, Bob's night out: the machine gun boss, a key enemy, firing bursts of bullets of 10.
	/// </summary>
	static void BuildMachineGunBoss(Transform root)
	{
		Boss<BossMachineGun>(root, "BossMachineGun", new Vector3(0f, 0f, 36f), 130, 600f, b => b.particleBulletsEmitter = Gun(b.transform, "Bullets", 10f));
	}

	/// <summary>
	/// Level 6, Rupert's valley: the end-boss camera trigger at z 10 brings in the excavator, which drives from
	/// z 44 to z 20 (ExcavatorBossCutScene) and then fights: it burns a player beside it, hits one in front with
	/// its cup, and takes hits only from behind and the sides. When it blows up, the rocket boss it carries jumps
	/// down and fights to the level's end.
	/// </summary>
	static void BuildExcavatorBoss(Transform root)
	{
		BossRocket rupert = RocketBoss(root, new Vector3(0f, 3f, 44f), 141);
		rupert.jumpOffExcavator = true;
		Add<DroppableMover>(rupert.gameObject);
		rupert.gameObject.active = false;

		ExcavatorBoss excavator = Boss<ExcavatorBoss>(root, "ExcavatorBoss", new Vector3(0f, 0f, 44f), 140, 300f, e =>
		{
			CharacterController body = (CharacterController)e.collider;
			body.radius = 1.5f;
			body.center = new Vector3(0f, 1.5f, 0f);
			e.excavatorTracks = Obj("Tracks", e.transform, typeof(MeshRenderer)).transform;
			e.explosionPrefab = Engine.Prefab("ExcavatorExplosion").transform;
			e.bossRocket = (DroppableMover)rupert.GetComponent(typeof(DroppableMover));
			foreach (float side in new[] { -90f, 90f })
			{
				GameObject flames = At("Flames" + side, e.transform, side / 60f, 1f, 0f, typeof(ParticleEmitter));
				flames.transform.localRotation = Quaternion.Euler(0f, side, 0f);
				AddFilled<FireParticle>(flames, f => f.hitPoints = 5f);
				if (side < 0f)
				{
					e.flamesLeft = flames.particleEmitter;
				}
				else
				{
					e.flamesRight = flames.particleEmitter;
				}
			}
		});
		excavator.enabled = false;
		AddFilled<ExcavatorBossCutScene>(excavator.gameObject, c =>
		{
			c.excavatorTracks = excavator.excavatorTracks;
			c.excavatorBossBehaviour = excavator;
			c.waypoints = new[] { At("ExcavatorWay0", root, 0f, 0f, 32f).transform, At("ExcavatorWay1", root, 0f, 0f, 20f).transform };
		});
		excavator.gameObject.active = false;
		AddFilled<ChangeCameraAngle>(CameraTrigger("ExcavatorBossTrigger", root, 0f, 10f, typeof(AudioSource)), c =>
		{
			c.triggerType = ChangeCameraAngle.CanyonTriggerType.EndBoss;
			c.MainCamera = (SimpleFollowCamera)GameObject.Find("/Main Camera").GetComponent(typeof(SimpleFollowCamera));
			c.CutSceneCamera = CutSceneCamera("ExcavatorCutSceneCamera", root, 0f);
			c.excavator = excavator.gameObject;
		});
	}

	/// <summary>
	/// Level 7, the painful truth: the cut-scene trigger at z 8 brings in the mini Gore at z 30 and starts his
	/// clover field, whose clovers come one at a time at (0, 0, 12). Three clovers to the player open 8 s in which
	/// Gore takes full damage (else a tenth); three to Gore make him a beast. His HUD head and the clover icons
	/// are texts. When he falls, a kick to his head "JohnGore_DeadHead" wins the level.
	/// </summary>
	static void BuildJohnGoreBoss(Transform root)
	{
		UIClovers ui = AddFilled<UIClovers>(Obj("UIClovers", root), u =>
		{
			u.GUI_SinglePlayerMiniGoreHead = Text("GUI_SinglePlayerMiniGoreHead", u.transform, "Mini Gore").gameObject;
			u.SinglePlayerCloverGore1 = Text("SinglePlayerCloverGore1", u.transform, "Gore clover").gameObject;
			u.SinglePlayerCloverGore2 = Text("SinglePlayerCloverGore2", u.transform, "Gore clover").gameObject;
			u.SinglePlayerCloverGore3 = Text("SinglePlayerCloverGore3", u.transform, "Gore clover").gameObject;
			u.SinglePlayerCloverPlayerOne1 = Text("SinglePlayerCloverPlayerOne1", u.transform, "Bob clover").gameObject;
			u.SinglePlayerCloverPlayerOne2 = Text("SinglePlayerCloverPlayerOne2", u.transform, "Bob clover").gameObject;
			u.SinglePlayerCloverPlayerOne3 = Text("SinglePlayerCloverPlayerOne3", u.transform, "Bob clover").gameObject;
		});
		foreach (Transform icon in ui.transform)
		{
			icon.gameObject.active = false;
		}

		GameObject head = At("JohnGore_DeadHead", root, 0f, 1f, 30f, typeof(SphereCollider), typeof(Rigidbody));
		((SphereCollider)head.collider).radius = 0.3f;
		head.active = false;
		BossJohnGore gore = Boss<BossJohnGore>(root, "JohnGore", new Vector3(0f, 0f, 30f), 150, 300f, g =>
		{
			g.uiClovers = ui;
			g.deadHead = head.transform;
			g.deadBodyPrefab = Engine.Prefab("JohnGoreDeadBody").transform;
			g.head1st = Obj("head1st", g.transform, typeof(MeshRenderer));
			g.head2nd = Obj("head2nd", g.transform, typeof(MeshRenderer));
			g.head3rd = Obj("head3rd", g.transform, typeof(MeshRenderer));
			g.particleBulletsEmitter = Gun(g.transform, "Bullets", 2f);
			g.particleBulletsEmitter2 = Gun(g.transform, "Bullets2", 2f);
		});
		gore.enemyNetGoal = gore.playerNetGoal = null;
		Add<NetworkView>(gore.gameObject);
		gore.gameObject.active = false;

		GameObject clover = Engine.Prefab("Clover");
		Add<AudioSource>(clover);
		SphereCollider reach = Add<SphereCollider>(clover);
		reach.isTrigger = true;
		reach.center = new Vector3(0f, 0.5f, 0f);
		// Left unset, as each clover finds the boss in its Start.
		Clover picked = AddFilled<Clover>(clover);
		Object.DestroyImmediate(picked.johnMainController.gameObject);
		picked.johnMainController = null;
		CloverField field = AddFilled<CloverField>(Obj("BossCloverField", root, typeof(AudioSource), typeof(NetworkView)), f =>
		{
			f.CloverSpawnPositions = new[] { At("CloverSpawn", root, 0f, 0f, 12f).transform };
			f.CloverPrefab = clover.transform;
			f.JohnGore = gore;
			f.spawnRadius = 0f;
			f.spawnTime = 2f;
		});
		field.enabled = false;

		CameraCutSceneMiniGore cut = AddFilled<CameraCutSceneMiniGore>(CameraTrigger("JohnGoreTrigger", root, 0f, 8f, typeof(AudioSource)), c =>
		{
			c.CutSceneCamera = CutSceneCamera("JohnGoreCutSceneCamera", root, 0f);
			c.zoomPosition = new Vector3(0f, 6f, 6f);
			c.JohnGore = gore.gameObject;
			c.JohnGoreHead = gore.head1st.transform;
			c.BH_CloverField = field;
			c.uiClovers = ui;
		});
		// No title card, and so no freeze while it shows.
		cut.CutsceneGUITexture = null;
		// On the way to the plain level's end (z 80): played as John Gore (character 1), it wins the level and
		// unlocks the football level.
		AddFilled<TriggerWinLevel>(Box("TriggerWinLevel", root, 0f, 76f, new Vector3(20f, 4f, 2f), true));
	}
}
