// The football field of level 8, built in code: the pieces that FootballManager, FootballTrigger and the football
// parts of BossJohnGore find, placed in the plain level environment.
//
// The field lies across the level's start: the player starts at x = -3.2 (MainController's fixed start), John
// Gore stands at x = 6 facing him. The player's net ("PlayerNet", where John scores) is at x = -12, John's net
// ("JohnNet", where the player scores) at x = 12, the out lines at z = -7 and z = 7; each is a FootballTrigger.
// Walls 20 m high close the field (x = -14 and 14, z = -9 and 9), so that John and the heads stay on it. Beside
// each net's mouth (|z| > 3.5) a block fills the field from the goal line to the end wall, so that the net is a
// pocket that keeps a head once it is in, and the field's end outside it is flat, with no corner to hold a head.
// A head that dies is a ball: a sphere with a Rigidbody, John's ("JohnGore_DeadHead") waiting hidden in the
// field, the player's cloned by FootballManager from DeadHead_* and kept off the field at x = -100.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// "FootballController" (FootballManager, its AudioSource, the score board "FootballScore", the hidden
	/// arrow "arrowGUI", the dead body and head templates), John Gore as the enemy with his hidden dead head,
	/// the two nets, the two out lines and the walls.
	/// </summary>
	static void BuildFootballField(Transform root)
	{
		FootballTrigger playerNet = FootballLine(root, "PlayerNet", -12f, 0f, new Vector3(1f, 20f, 6f), false, true);
		FootballTrigger johnNet = FootballLine(root, "JohnNet", 12f, 0f, new Vector3(1f, 20f, 6f), false, false);
		Transform johnHead = FootballHead(At("JohnGore_DeadHead", root, 6f, 0f, 0f));
		johnHead.gameObject.active = false;

		BossJohnGore boss = Boss<BossJohnGore>(root, "JohnGore", new Vector3(6f, 0f, 0f), 30, 150f, b =>
		{
			b.enemyNetGoal = playerNet.transform;
			b.playerNetGoal = johnNet.transform;
			b.deadHead = johnHead;
			b.deadBodyPrefab = Add<MeshRenderer>(Engine.Prefab("JohnGore_DeadBody")).transform;
			b.head1st = Obj("head1st", b.transform, typeof(MeshRenderer));
			b.head2nd = Obj("head2nd", b.transform, typeof(MeshRenderer));
			b.head3rd = Obj("head3rd", b.transform, typeof(MeshRenderer));
			b.particleBulletsEmitter = Gun(b.transform, "Bullets", 4f);
			b.particleBulletsEmitter2 = Gun(b.transform, "Bullets2", 4f);
		});
		boss.transform.rotation = Quaternion.LookRotation(Vector3.left);
		foreach (GameObject later in new[] { boss.head2nd, boss.head3rd, boss.body2nd, boss.body3rd, boss.beastMesh, boss.machinegun2 })
		{
			later.active = false;
		}

		GameObject controller = Obj("FootballController", root, typeof(AudioSource));
		FootballManager manager = AddFilled<FootballManager>(controller, f =>
		{
			f.audioSource = controller.audio;
			f.Score = Text("FootballScore", At("ScoreBoard", root, 0f, 4f, 8f).transform, "");
			f.arrowGUI = Text("arrowGUI", controller.transform, "->").gameObject;
			f.arrowGUI.active = false;
			f.DeadBody_Bob = f.DeadBody_Scottish = f.DeadBody_Santa = Add<MeshRenderer>(Engine.Prefab("DeadPlayerBody")).transform;
			f.DeadHead_Bob = f.DeadHead_Scottish = f.DeadHead_Santa = FootballHead(Engine.Prefab("DeadPlayerHead"));
			f.DeadHead_JohnGore = johnHead;
			f.footballEnemyJohnGore = boss;
		});
		// Respawn0's invisible wall, 3 m behind the start, would cross the field: it stands behind the bottom wall.
		root.Find("Respawn0").GetChild(0).localPosition = new Vector3(0f, 1f, -10f);
		foreach (Vector3 wall in new[] { new Vector3(0f, 0f, 9f), new Vector3(0f, 0f, -9f), new Vector3(14f, 0f, 0f), new Vector3(-14f, 0f, 0f),
			new Vector3(12.75f, 0f, 6f), new Vector3(12.75f, 0f, -6f), new Vector3(-12.75f, 0f, 6f), new Vector3(-12.75f, 0f, -6f) })
		{
			BoxCollider box = Add<BoxCollider>(At("FieldWall", root, wall.x, 0f, wall.z));
			box.size = wall.z == 0f ? new Vector3(1f, 20f, 20f) : wall.x == 0f ? new Vector3(30f, 20f, 1f) : new Vector3(2.5f, 20f, 5f);
			box.center = new Vector3(0f, 10f, 0f);
		}
		foreach (FootballTrigger t in new[] { playerNet, johnNet, FootballLine(root, "OutTop", 0f, 7f, new Vector3(26f, 20f, 1f), true, false),
			FootballLine(root, "OutBottom", 0f, -7f, new Vector3(26f, 20f, 1f), true, false) })
		{
			t.footballManager = manager;
		}
	}

	/// <summary>
	/// A net or an out line: a trigger box at (x, 0, z) with a FootballTrigger (its manager set afterwards).
	/// </summary>
	static FootballTrigger FootballLine(Transform root, string name, float x, float z, Vector3 size, bool outTrigger, bool playerNet)
	{
		GameObject go = At(name, root, x, 0f, z);
		BoxCollider box = Add<BoxCollider>(go);
		box.isTrigger = true;
		box.size = size;
		box.center = new Vector3(0f, size.y / 2f, 0f);
		FootballTrigger trigger = Add<FootballTrigger>(go);
		trigger.outTrigger = outTrigger;
		trigger.playerNet = playerNet;
		return trigger;
	}

	/// <summary>
	/// A head to kick: a ball of radius 0.3 resting on its base, with a Rigidbody.
	/// </summary>
	static Transform FootballHead(GameObject go)
	{
		SphereCollider ball = Add<SphereCollider>(go);
		ball.radius = 0.3f;
		ball.center = new Vector3(0f, 0.3f, 0f);
		Add<Rigidbody>(go);
		Add<MeshRenderer>(go);
		return go.transform;
	}
}
