using UnityEngine;
using Rcon;
using System.Collections;

/// <summary>
/// One player character, on the player object (tag "Player", layer 12, with a CharacterController).
/// It registers with MainController, moves and turns by the directions MainController gives it,
/// fires the weapon of its current slot through the weapon scripts, and keeps its health, lives,
/// power-ups and, in co-op, the crawl, revive and death.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// A slot number (None = no weapon, GunA to GunC = slots 1 to 3) or, from currentWeaponMode,
	/// the kind of weapon held.
	/// </summary>
	public enum WeaponMode
	{
		None, GunA, GunB, GunC, Melee, Ranged
	}

	/// <summary>
	/// Character ids as saved in PP_Character; each Dead value names that character's dead head
	/// icon.
	/// </summary>
	public enum PlayerCharacter
	{
		CharacterBob = Cnst.CHARACTER_BOB,
		CharacterJohnGore = Cnst.CHARACTER_GORE,
		CharacterScottish = Cnst.CHARACTER_SCOTSMAN,
		CharacterBobDead = Cnst.CHARACTER_BOB_DEAD,
		CharacterJohnGoreDead = Cnst.CHARACTER_GORE_DEAD,
		CharacterScottishDead = Cnst.CHARACTER_SCOTSMAN_DEAD,
		CharacterSanta = Cnst.CHARACTER_SANTA,
		CharacterSantaDead = Cnst.CHARACTER_SANTA_DEAD
	}

	private const float MOVE_SPEED = 6.0f;
	private const float CRAWL_FACTOR = 0.3f;
	private const float SPEED_BOOST = 1.5f;
	private const float DEFENSE_FACTOR = 0.5f;
	private const float DAMAGE_BOOST = 2.0f;
	private const float POWERUP_TIME = 15.0f;
	private const float POWERUP_BLINK_TIME = 3.0f;
	private const float BONUS_LABEL_TIME = 2.0f;
	/// <summary>
	/// Seconds of firing that fill a slot's overheat gauge, and seconds of rest that empty it
	/// again; a full gauge blocks that slot until it is empty.
	/// </summary>
	private const float OVERHEAT_TIME = 8.0f;
	private const float COOL_TIME = 3.0f;
	private const float MELEE_REACH = 1.5f;
	private const float THROW_SPEED = 8.0f;
	private const float SHOOT_SPEED = 18.0f;
	private const float PROJECTILE_LIFETIME = 10.0f;
	private const float SHOVE_TIME = 0.3f;
	private const float DEATH_TIME = 2.0f;
	private const float REVIVE_HEALTH = 0.5f;
	private const float AUTO_AIM_CHECK_TIME = 0.2f;

	/// <summary>
	/// Seconds between two shots of each weapon id (Cnst.W_*).
	/// </summary>
	private static readonly float[] FIRE_INTERVAL = { 0f, 0.15f, 0.12f, 0.06f, 1.2f, 1.0f, 0.8f, 0.1f, 0.1f, 0.08f,
		0.4f, 0.35f, 1.2f, 1.0f, 1.2f, 0.15f, 0.12f, 0.6f, 0.45f, 1.0f, 0.8f, 0.1f, 0.08f, 0.9f, 0.8f };

	/// <summary>
	/// Template kept out of the scene, as a prefab (Rigidbody, Collider, AudioSource), cloned for
	/// rockets, grenades, bombs and molotovs.
	/// </summary>
	public GrenadeReact grenadePrefab;
	/// <summary>
	/// Template kept out of the scene, as a prefab (Rigidbody, Collider, AudioSource), cloned for
	/// the sticky bow's arrows.
	/// </summary>
	public ArrowReact arrowPrefab;
	public GameObject CircleBlue;
	public GameObject CircleGreen;
	public ParticleEmitter flamesBeastParticles;

	/// <summary>
	/// True on the copy of the other device's player in a network game.
	/// </summary>
	public bool isRemote;
	public bool ShootStickMode;
	public bool FootBallField;
	public int CharacterType;
	public int TimesDied;
	public int FoundPowerUps;
	[HideInInspector]
	public Transform DeadPlayerBody;
	[HideInInspector]
	public Transform DeadPlayerHead;
	[HideInInspector]
	public BossJohnGore FootballEnemyCharacter;

	private MainController mainController;
	private CharacterController controller;
	private PlayerUI playerUI;
	private Vector2 movementDirection = Vector2.zero;
	private Vector2 lookingDirection = Vector2.up;
	private Transform autoAimTarget;
	private bool controllable = true;
	private bool shooting;
	private bool crawling;
	private bool dead;
	private bool reviveInReach;
	private float health;
	private float maxHealth;
	private int lives;
	/// <summary>
	/// Weapon ids of slots 1 to 3 (index 0 unused), and each slot's overheat.
	/// </summary>
	private int[] slots = new int[4];
	private float[] heat = new float[4];
	private bool[] overheated = new bool[4];
	private int currentWeapon;
	private float nextShotTime;
	/// <summary>
	/// Time.time at which each PlayerUI.PowerUpType label (and boost) ends.
	/// </summary>
	private float[] powerUpEnd = new float[6];

	public Vector2 MovementDirection
	{
		get{return movementDirection;}
		set{movementDirection=value;}
	}

	public Vector2 LookingDirection
	{
		get{return lookingDirection;}
		set{lookingDirection=value;}
	}

	public Vector3 Position
	{
		get{return transform.position;}
		set{transform.position=value;}
	}

	public bool IsControllable
	{
		get{return controllable && !dead;}
	}

	public int CurrentWeapon
	{
		get{return currentWeapon;}
	}

	public int WeaponA
	{
		get{return slots[1];}
	}

	public int WeaponB
	{
		get{return slots[2];}
	}

	public int WeaponC
	{
		get{return slots[3];}
	}

	public bool WeaponEquiped
	{
		get{return currentWeapon!=0;}
	}

	public bool Shooting
	{
		get{return shooting;}
	}

	public float Health
	{
		get{return health;}
	}

	public float MaxHealth
	{
		get{return maxHealth;}
	}

	public int Lives
	{
		get{return lives;}
	}

	public bool Crawling
	{
		get{return crawling;}
	}

	public bool Dead
	{
		get{return dead;}
	}

	/// <summary>
	/// The HUD of this player; it shows the current health and lives at once.
	/// </summary>
	public PlayerUI PlayerUI
	{
		set
		{
			playerUI=value;
			UpdateHealthBar();
			playerUI.UpdatePlayerLives(lives);
		}
	}

	/// <summary>
	/// Health and lives come from the saved keys of the mode: survival has its own health and no
	/// spare life.
	/// </summary>
	private void Awake()
	{
		controller=(CharacterController)GetComponent(typeof(CharacterController));
		mainController=(MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		isRemote=Utils.IsNetworkGame && networkView && !networkView.isMine;
		
		if (AManager.instance.SurvivalMode)
		{
			maxHealth=Cnst.SURVIVAL_MAX_HEALTH;
			health=EPP.GetFloat(Cnst.SURVIVAL_HEALTH, maxHealth);
		}
		else
		{
			maxHealth=EPP.GetFloat(Cnst.MAX_HEALTH, 600.0f);
			health=EPP.GetFloat(Cnst.HEALTH, maxHealth);
			lives=EPP.GetInt(Cnst.LIVES, 0);
		}
	}

	private void Start()
	{
		ReviveTrigger reviveTrigger=(ReviveTrigger)GetComponentInChildren(typeof(ReviveTrigger));
		
		if (reviveTrigger)
		{
			reviveTrigger.ThisPlayerController=this;
		}
		
		mainController.InitPlayer(this);
	}

	/// <summary>
	/// A player under control moves, turns and animates; the weapons heat, cool and fire in any
	/// case.
	/// </summary>
	private void Update()
	{
		UpdateWeapons();
		
		if (!IsControllable)
		{
			return;
		}
		
		if (movementDirection!=Vector2.zero)
		{
			float speed=MOVE_SPEED*(crawling ? CRAWL_FACTOR : 1.0f)*(PowerUpActive(PlayerUI.PowerUpType.Speed) ? SPEED_BOOST : 1.0f);
			controller.Move(new Vector3(movementDirection.x, 0, movementDirection.y)*speed*Time.deltaTime);
		}
		
		// Auto-aim faces the chosen enemy while armed, otherwise the way the player walks.
		if (!ShootStickMode)
		{
			if (autoAimTarget && WeaponEquiped && !crawling)
			{
				Vector3 toTarget=autoAimTarget.position-transform.position;
				lookingDirection=new Vector2(toTarget.x, toTarget.z);
			}
			else if (movementDirection!=Vector2.zero)
			{
				lookingDirection=movementDirection;
			}
		}
		
		if (lookingDirection!=Vector2.zero)
		{
			transform.rotation=Quaternion.LookRotation(new Vector3(lookingDirection.x, 0, lookingDirection.y));
		}
		
		Animate(crawling ? "crawl" : (movementDirection!=Vector2.zero ? "run" : "idle"));
	}

	/// <summary>
	/// Heats the ranged slot being fired and cools the others, and fires the current weapon at its
	/// rate.
	/// </summary>
	private void UpdateWeapons()
	{
		for (int i=1; i<4; i++)
		{
			bool firing=shooting && i==currentWeapon && !overheated[i] && currentWeaponMode()==WeaponMode.Ranged;
			float oldHeat=heat[i];
			heat[i]=Mathf.Clamp01(heat[i]+(firing ? Time.deltaTime/OVERHEAT_TIME : -Time.deltaTime/COOL_TIME));
			
			if (heat[i]>=1.0f)
			{
				overheated[i]=true;
			}
			else if (heat[i]<=0.0f)
			{
				overheated[i]=false;
			}
			
			if (heat[i]!=oldHeat && playerUI)
			{
				playerUI.UpdateOverheatSlot(i, heat[i]);
			}
		}
		
		if (shooting && WeaponEquiped && !overheated[currentWeapon] && Time.time>=nextShotTime)
		{
			nextShotTime=Time.time+FIRE_INTERVAL[slots[currentWeapon]];
			Fire(slots[currentWeapon]);
		}
	}

	/// <summary>
	/// One shot: bullets and flames are particles of the child emitters, explosives and arrows are
	/// thrown clones, melee hits what is in reach. The damage power-up doubles the particles or the
	/// damage.
	/// </summary>
	private void Fire(int weapon)
	{
		float damageFactor=PowerUpActive(PlayerUI.PowerUpType.Damage) ? DAMAGE_BOOST : 1.0f;
		int particles=(int)damageFactor;
		
		switch (weapon)
		{
			case Cnst.W_MACHINEGUN_L1:
				EmitBullets(BulletParticle.BulletType.MachineGunL1, particles);
				break;
			case Cnst.W_MACHINEGUN_L2:
				EmitBullets(BulletParticle.BulletType.MachineGunL2, particles);
				break;
			case Cnst.W_CHAINGUN:
				EmitBullets(BulletParticle.BulletType.ChainGun, particles);
				break;
			case Cnst.W_SHOTGUN_L1:
				EmitBullets(BulletParticle.BulletType.ShotGunL1, 3*particles);
				break;
			case Cnst.W_SHOTGUN_L2:
				EmitBullets(BulletParticle.BulletType.ShotGunL2, 5*particles);
				break;
			case Cnst.W_UZIS_L1:
			case Cnst.W_UZIS_L2:
				EmitBullets(BulletParticle.BulletType.UziL1, 2*particles);
				break;
			case Cnst.W_FLAME_THROWER_L1:
				EmitFlames(FireParticle.FireParticleType.FlameThrowerL1, particles);
				break;
			case Cnst.W_FLAME_THROWER_L2:
				EmitFlames(FireParticle.FireParticleType.FlameThrowerL2, particles);
				break;
			case Cnst.W_FLAME_THROWER_L3:
				EmitFlames(FireParticle.FireParticleType.FlameThrowerL3, particles);
				break;
			case Cnst.W_ROCKET_LAUNCHER_L1:
				Throw(GrenadeReact.GrenadeType.RocketL1, DamageTable.DAMAGE_ROCKET_LAUNCHER_L1*damageFactor, SHOOT_SPEED);
				break;
			case Cnst.W_ROCKET_LAUNCHER_L2:
				Throw(GrenadeReact.GrenadeType.RocketL2, DamageTable.DAMAGE_ROCKET_LAUNCHER_L2*damageFactor, SHOOT_SPEED);
				break;
			case Cnst.W_ROCKET_LAUNCHER_L3:
				Throw(GrenadeReact.GrenadeType.RocketL3, DamageTable.DAMAGE_ROCKET_LAUNCHER_L3*damageFactor, SHOOT_SPEED);
				break;
			case Cnst.W_BOMB_L1:
				Throw(GrenadeReact.GrenadeType.BombL1, DamageTable.DAMAGE_BOMB_L1*damageFactor, THROW_SPEED);
				break;
			case Cnst.W_BOMB_L2:
				Throw(GrenadeReact.GrenadeType.BombL2, DamageTable.DAMAGE_BOMB_L2*damageFactor, THROW_SPEED);
				break;
			case Cnst.W_MOLOTOV:
				Throw(GrenadeReact.GrenadeType.Molotov, DamageTable.DAMAGE_MOLOTOV*damageFactor, THROW_SPEED);
				break;
			case Cnst.W_GRENADE_LAUNCHER_L1:
				Throw(GrenadeReact.GrenadeType.Grenade, DamageTable.DAMAGE_GRENADE_LAUNCHER_L1*damageFactor, THROW_SPEED);
				break;
			case Cnst.W_GRENADE_LAUNCHER_L2:
				Throw(GrenadeReact.GrenadeType.Grenade, DamageTable.DAMAGE_GRENADE_LAUNCHER_L2*damageFactor, THROW_SPEED);
				break;
			case Cnst.W_STICKY_BOW_L1:
				ShootArrow(GrenadeReact.GrenadeType.ArrowL1, DamageTable.DAMAGE_STICKY_BOW_L1*damageFactor);
				break;
			case Cnst.W_STICKY_BOW_L2:
				ShootArrow(GrenadeReact.GrenadeType.ArrowL2, DamageTable.DAMAGE_STICKY_BOW_L2*damageFactor);
				break;
			case Cnst.W_BASEBALL_BAT_L1:
				Melee(DamageTable.DAMAGE_BASEBALL_BAT_L1*damageFactor);
				break;
			case Cnst.W_BASEBALL_BAT_L2:
				Melee(DamageTable.DAMAGE_BASEBALL_BAT_L2*damageFactor);
				break;
			case Cnst.W_CHAINSAW_L1:
				Melee(DamageTable.DAMAGE_CHAINSAW_L1*damageFactor);
				break;
			case Cnst.W_CHAINSAW_L2:
				Melee(DamageTable.DAMAGE_CHAINSAW_L2*damageFactor);
				break;
		}
	}

	/// <summary>
	/// Child emitters carry BulletParticle or FireParticle, which send the damage of their type to
	/// what they hit.
	/// </summary>
	private void EmitBullets(BulletParticle.BulletType type, int count)
	{
		foreach (BulletParticle bullets in GetComponentsInChildren(typeof(BulletParticle)))
		{
			if (bullets.bulletType==type)
			{
				bullets.particleEmitter.Emit(count);
			}
		}
	}

	private void EmitFlames(FireParticle.FireParticleType type, int count)
	{
		foreach (FireParticle flames in GetComponentsInChildren(typeof(FireParticle)))
		{
			if (flames.fireParticleType==type)
			{
				flames.particleEmitter.Emit(count);
			}
		}
	}

	/// <summary>
	/// The template's type and shooter are set before cloning, since GrenadeReact reads them in
	/// Awake.
	/// </summary>
	private void Throw(GrenadeReact.GrenadeType type, float damage, float speed)
	{
		grenadePrefab.grenadeType=type;
		grenadePrefab.bulletShooter=transform;
		((GrenadeReact)Launch(grenadePrefab, speed)).explosionDamage=damage;
	}

	private void ShootArrow(GrenadeReact.GrenadeType type, float damage)
	{
		arrowPrefab.arrowType=type;
		ArrowReact arrow=(ArrowReact)Launch(arrowPrefab, SHOOT_SPEED);
		arrow.arrowShooter=transform;
		arrow.explosionDamage=damage;
	}

	/// <summary>
	/// Clones a projectile template in front of the player at chest height, turns it on and sends
	/// it forward and a little up, so that gravity brings it down at about its range; the clone is
	/// destroyed after a while, since the projectile scripts only deactivate themselves.
	/// </summary>
	private Component Launch(Component template, float speed)
	{
		Component projectile=(Component)Instantiate(template, transform.position+transform.forward+Vector3.up, transform.rotation);
		projectile.gameObject.SetActiveRecursively(true);
		Physics.IgnoreCollision(projectile.collider, collider);
		projectile.rigidbody.velocity=(transform.forward+Vector3.up*0.2f)*speed;
		Destroy(projectile.gameObject, PROJECTILE_LIFETIME);
		return projectile;
	}

	private void Melee(float damage)
	{
		foreach (Collider hit in Physics.OverlapSphere(transform.position+transform.forward, MELEE_REACH))
		{
			if (!hit.isTrigger && hit.gameObject.layer!=Cnst.LAYER_PLAYER)
			{
				hit.SendMessage("ApplyDamage", new AttackerInfo(transform, damage), SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public WeaponMode currentWeaponMode()
	{
		switch (slots[currentWeapon])
		{
			case Cnst.W_NOT_EQUIPPED:
				return WeaponMode.None;
			case Cnst.W_BASEBALL_BAT_L1:
			case Cnst.W_BASEBALL_BAT_L2:
			case Cnst.W_CHAINSAW_L1:
			case Cnst.W_CHAINSAW_L2:
				return WeaponMode.Melee;
			default:
				return WeaponMode.Ranged;
		}
	}

	/// <summary>
	/// Fills the slots with weapon ids (0 = empty) and takes startWeapon as the current slot, or
	/// the first filled one when that slot is empty.
	/// </summary>
	public void InitWeaponSlots(int weaponA, int weaponB, int weaponC, int startWeapon)
	{
		slots=new int[] { 0, weaponA, weaponB, weaponC };
		heat=new float[4];
		overheated=new bool[4];
		
		if (startWeapon>=1 && startWeapon<=3 && slots[startWeapon]>0)
		{
			currentWeapon=startWeapon;
		}
		else
		{
			currentWeapon=weaponA>0 ? 1 : (weaponB>0 ? 2 : (weaponC>0 ? 3 : 0));
		}
		
		if (playerUI)
		{
			for (int i=1; i<4; i++)
			{
				playerUI.UpdateWeaponTexture(i, slots[i]);
			}
			
			playerUI.InitWeaponSlots();
			playerUI.ShowWeaponSlots();
		}
	}

	public void SwitchWeapon(int slot)
	{
		currentWeapon=slot;
	}

	public void StartShooting()
	{
		if (!shooting && !crawling && !dead)
		{
			shooting=true;
			
			// Now and then the character comments on the gun it fires.
			if (Random.value<0.1f)
			{
				if (slots[currentWeapon]>=Cnst.W_MACHINEGUN_L1 && slots[currentWeapon]<=Cnst.W_CHAINGUN)
				{
					VoiceManager.instance.PlayRandomMG(CharacterType);
				}
				else if (slots[currentWeapon]>=Cnst.W_FLAME_THROWER_L1 && slots[currentWeapon]<=Cnst.W_FLAME_THROWER_L3)
				{
					VoiceManager.instance.PlayRandomFT(CharacterType);
				}
			}
		}
	}

	public void StopShooting()
	{
		shooting=false;
	}

	/// <summary>
	/// A picked-up gun is upgraded for the partner too, through MainController.
	/// </summary>
	public void UpgradeMachineGun()
	{
		UpgradeMachineGunLocal();
		mainController.UpgradeMachineGun(this);
	}

	public void UpgradeRocketLauncher()
	{
		UpgradeRocketLauncherLocal();
		mainController.UpgradeRocketLauncher(this);
	}

	public void UpgradeFlameThrower()
	{
		UpgradeFlameThrowerLocal();
		mainController.UpgradeFlameThrower(this);
	}

	public void UpgradeMachineGunLocal()
	{
		UpgradeSlot(1, Cnst.W_MACHINEGUN_L1, Cnst.W_CHAINGUN);
	}

	public void UpgradeRocketLauncherLocal()
	{
		UpgradeSlot(2, Cnst.W_ROCKET_LAUNCHER_L1, Cnst.W_ROCKET_LAUNCHER_L3);
	}

	public void UpgradeFlameThrowerLocal()
	{
		UpgradeSlot(3, Cnst.W_FLAME_THROWER_L1, Cnst.W_FLAME_THROWER_L3);
	}

	/// <summary>
	/// Each weapon family has its slot: a weapon of the family goes up one level (up to lastLevel),
	/// anything else is replaced by the family's first level. An unarmed player takes it in hand.
	/// </summary>
	private void UpgradeSlot(int slot, int firstLevel, int lastLevel)
	{
		slots[slot]=slots[slot]>=firstLevel && slots[slot]<=lastLevel ? Mathf.Min(slots[slot]+1, lastLevel) : firstLevel;
		
		if (currentWeapon==0)
		{
			currentWeapon=slot;
		}
		
		if (playerUI)
		{
			playerUI.UpdateWeaponTexture(slot, slots[slot]);
			playerUI.ShowWeaponSlots();
			playerUI.UpdateWeaponTextureAtlas();
		}
	}

	/// <summary>
	/// Damage from any source; fire from the partner's own weapons is ignored, and the defence
	/// power-up halves it. At no health the player goes down.
	/// </summary>
	public void ApplyDamage(AttackerInfo attackerInfo)
	{
		Transform attacker=attackerInfo.Transform;
		
		if (dead || crawling || (attacker && attacker!=transform && attacker.gameObject.layer==Cnst.LAYER_PLAYER))
		{
			return;
		}
		
		health-=attackerInfo.Damage*(PowerUpActive(PlayerUI.PowerUpType.Armor) ? DEFENSE_FACTOR : 1.0f);
		AManager.instance.ResetScoreMultiplier();
		
		if (health<=0.0f)
		{
			health=0.0f;
			GoDown();
		}
		
		UpdateHealthBar();
	}

	public void ApplyFireDamage(AttackerInfo attackerInfo)
	{
		ApplyDamage(attackerInfo);
	}

	public void AddHealth(float healthPoints)
	{
		health=Mathf.Min(health+healthPoints, maxHealth);
		UpdateHealthBar();
	}

	public void AddLife(int extraLives)
	{
		lives+=extraLives;
		
		if (playerUI)
		{
			playerUI.UpdatePlayerLives(lives);
		}
	}

	private void UpdateHealthBar()
	{
		if (playerUI)
		{
			playerUI.UpdateHealthBar(health/maxHealth);
		}
	}

	/// <summary>
	/// On the football field the body and head replace the player and the enemy kicks the head; in
	/// co-op the player crawls, and dies with the partner if the partner is down too; alone the
	/// player dies.
	/// </summary>
	private void GoDown()
	{
		StopShooting();
		movementDirection=Vector2.zero;
		
		if (FootBallField && DeadPlayerHead)
		{
			dead=true;
			DeadPlayerBody.position=transform.position;
			DeadPlayerBody.rotation=transform.rotation;
			DeadPlayerHead.position=transform.position+Vector3.up;
			FootballEnemyCharacter.StartKickingPlayerHead();
			gameObject.SetActiveRecursively(false);
		}
		else if (mainController.CoOpMode)
		{
			crawling=true;
			AManager.instance.playerList.SetCrawlingPlayer(transform);
			
			if (!mainController.playerControllerStartedCrawling(this))
			{
				DieCoOp();
				StartCoroutine(Die(false));
			}
			else if (reviveInReach)
			{
				mainController.RevivePossible=true;
			}
		}
		else
		{
			StartCoroutine(Die(lives>0));
		}
	}

	/// <summary>
	/// After the death pose either a spare life is spent and the player comes back at the respawn
	/// point with full health, or the game ends: survival shows its results, the campaign loads
	/// GameOver.
	/// </summary>
	private IEnumerator Die(bool respawn)
	{
		dead=true;
		TimesDied++;
		EPP.SetInt(Cnst.A_LOST_A_LIFE, 1);
		Animate("die");
		yield return new WaitForSeconds(DEATH_TIME);
		
		if (!respawn)
		{
			if (AManager.instance.SurvivalMode)
			{
				mainController.StartWinLevelCoroutine();
			}
			else
			{
				Application.LoadLevel(Cnst.LEVEL_GAME_OVER);
			}
			
			yield break;
		}
		
		AddLife(-1);
		Transform respawnPoint=mainController.LevelStateMachine.GetCurrentRespawnPoint();
		
		if (respawnPoint)
		{
			TeleportTo(respawnPoint.position);
		}
		
		health=maxHealth;
		UpdateHealthBar();
		dead=false;
	}

	public void DieCoOp()
	{
		StopShooting();
		crawling=false;
		dead=true;
		Animate("die");
	}

	/// <summary>
	/// Called by this player's ReviveTrigger when the partner comes into or leaves reach; it
	/// matters only while this player crawls.
	/// </summary>
	public void SetRevivePossible(bool possible)
	{
		reviveInReach=possible;
		
		if (crawling)
		{
			mainController.RevivePossible=possible;
		}
	}

	public void PlayReviveOtherPlayerAnimation()
	{
		Animate("revive");
	}

	public void ReviveFromCrawling()
	{
		crawling=false;
		health=maxHealth*REVIVE_HEALTH;
		UpdateHealthBar();
		AManager.instance.playerList.AddPlayerFromCrawling();
		mainController.ShowAliveCigarIcon(this);
	}

	public void TeleportTo(Vector3 newPosition)
	{
		transform.position=newPosition;
	}

	/// <summary>
	/// A shove (sent by PlayerHitByExcavator): the player is pushed by impact units a second for a
	/// moment.
	/// </summary>
	public void ImpactMove(Vector3 impact)
	{
		StartCoroutine(Shove(impact));
	}

	private IEnumerator Shove(Vector3 impact)
	{
		for (float timer=0.0f; timer<SHOVE_TIME; timer+=Time.deltaTime)
		{
			controller.Move(impact*Time.deltaTime);
			yield return null;
		}
	}

	public void StopControllingPlayer()
	{
		controllable=false;
		StopShooting();
		movementDirection=Vector2.zero;
	}

	public void ResumeControllingPlayer()
	{
		controllable=true;
	}

	public void WinLevel()
	{
		StopControllingPlayer();
		Animate("win");
	}

	/// <summary>
	/// Auto-aim turns the player to the enemies near it instead of following the shoot stick or the
	/// mouse.
	/// </summary>
	public void SetAutoAimModeSimple(bool autoAim)
	{
		ShootStickMode=!autoAim;
		
		if (autoAim)
		{
			StartCheckingEnemyTargets();
		}
	}

	/// <summary>
	/// The switch from the pause menu: as SetAutoAimModeSimple, and a gun that was firing stops.
	/// </summary>
	public void SetAutoAimMode(bool autoAim)
	{
		SetAutoAimModeSimple(autoAim);
		StopShooting();
	}

	public void StartCheckingEnemyTargets()
	{
		StopCoroutine("CheckEnemyTargets");
		StartCoroutine("CheckEnemyTargets");
	}

	/// <summary>
	/// Picks, a few times a second, the nearest of the enemies in sight (AManager.enemyList: on
	/// screen and within reach) as the auto-aim target. A dead or switched-off enemy left in the
	/// list is no target.
	/// </summary>
	private IEnumerator CheckEnemyTargets()
	{
		while (true)
		{
			TargetList enemies=AManager.instance.enemyList;
			float nearest=float.MaxValue;
			autoAimTarget=null;
			
			for (int i=0; i<enemies.Count && !ShootStickMode; i++)
			{
				Transform target=enemies[i];
				
				if (!target || !target.gameObject.active)
				{
					continue;
				}
				
				BaseEnemy enemy=(BaseEnemy)target.GetComponent(typeof(BaseEnemy));
				float distance=(target.position-transform.position).sqrMagnitude;
				
				if (!(enemy && enemy.Dead) && distance<nearest)
				{
					autoAimTarget=target;
					nearest=distance;
				}
			}
			
			yield return new WaitForSeconds(AUTO_AIM_CHECK_TIME);
		}
	}

	public void AddPowerUpStats()
	{
		FoundPowerUps++;
	}

	public void Bonus500()
	{
		Bonus(500, PlayerUI.PowerUpType.Bonus500);
	}

	public void Bonus1000()
	{
		Bonus(1000, PlayerUI.PowerUpType.Bonus1000);
	}

	public void Bonus2000()
	{
		Bonus(2000, PlayerUI.PowerUpType.Bonus2000);
	}

	private void Bonus(int points, PlayerUI.PowerUpType label)
	{
		// Survival's bonuses are worth a tenth: its textures say 50, 100 and 200.
		AManager.instance.ScoreAdd(AManager.instance.SurvivalMode ? points/10 : points, false);
		ShowPowerUp(label, BONUS_LABEL_TIME);
	}

	public void DamagePowerUp()
	{
		ShowPowerUp(PlayerUI.PowerUpType.Damage, POWERUP_TIME);
	}

	public void DefensePowerUp()
	{
		ShowPowerUp(PlayerUI.PowerUpType.Armor, POWERUP_TIME);
	}

	public void SpeedPowerUp()
	{
		ShowPowerUp(PlayerUI.PowerUpType.Speed, POWERUP_TIME);
	}

	private bool PowerUpActive(PlayerUI.PowerUpType powerUp)
	{
		return Time.time<powerUpEnd[(int)powerUp];
	}

	/// <summary>
	/// Starts or lengthens a power-up; a new one shows its label, which blinks before it goes.
	/// </summary>
	private void ShowPowerUp(PlayerUI.PowerUpType powerUp, float duration)
	{
		bool running=PowerUpActive(powerUp);
		powerUpEnd[(int)powerUp]=Time.time+duration;
		
		if (!running)
		{
			StartCoroutine(PowerUpLabel(powerUp));
		}
	}

	private IEnumerator PowerUpLabel(PlayerUI.PowerUpType powerUp)
	{
		if (playerUI)
		{
			playerUI.ShowPowerUp(powerUp);
		}
		
		while (PowerUpActive(powerUp))
		{
			float timeLeft=powerUpEnd[(int)powerUp]-Time.time;
			
			if (playerUI)
			{
				playerUI.BlinkPowerUp(powerUp, timeLeft>POWERUP_BLINK_TIME || (int)(timeLeft*4.0f)%2==0);
			}
			
			yield return null;
		}
		
		if (playerUI)
		{
			playerUI.BlinkPowerUp(powerUp, true);
			playerUI.HidePowerUp(powerUp);
		}
	}

	/// <summary>
	/// Writes this player's weapons, current weapon (if any) and, for player one, health to the
	/// keys of the mode.
	/// </summary>
	public void SavePPStats()
	{
		string mode=AManager.instance.SurvivalMode ? "PPS_" : "PP_";
		string player=mainController.PlayerTwoController==this ? "_P2" : string.Empty;
		
		EPP.SetInt(mode+"WeaponA"+player, slots[1]);
		EPP.SetInt(mode+"WeaponB"+player, slots[2]);
		EPP.SetInt(mode+"WeaponC"+player, slots[3]);
		
		if (currentWeapon!=0)
		{
			EPP.SetInt(mode+"CurrentWeapon"+player, currentWeapon);
		}
		
		if (player.Length==0)
		{
			EPP.SetFloat(mode+"Health", health);
		}
	}

	private void Animate(string clipName)
	{
		if (animation)
		{
			animation.CrossFade(clipName);
		}
	}
}
