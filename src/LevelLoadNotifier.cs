/*
 * On Awake, copies the inspector-set references for power-ups and dead bosses into the shared
 * AManager instance, and the boss pool parent into the scene's LevelStatus. It then asks
 * LevelStatus to start the level from this object's transform. Only assigned fields overwrite the
 * shared values, so an unset field leaves whatever was already stored.
 */
using UnityEngine;

public class LevelLoadNotifier : MonoBehaviour {	
	
	public Transform		powerUpMachineGun;
	public Transform		powerUpRocketLauncher;
	public Transform		powerUpFlameThrower;
	public Transform		powerUpMedalBronze;
	public Transform		powerUpMedalSilver;
	public Transform		powerUpMedalGold;
	public Transform		powerUpDamage;
	public Transform		powerUpDefense;
	public Transform		powerUpSpeed;
	public Transform		powerUpHealth;
	public Transform		powerUpMiniHealth;
	public Transform		bossMachinegunDead;
	public Transform		bossChainsawDead;
	public Transform		bossRocketDead;
	
	public Transform		PoolBossParent;
	
	private	void Awake () {
		// Expects a scene object named Level carrying LevelStatus. Without it, this line throws
		// before any assignment happens.
		LevelStatus levelStatus	= (LevelStatus)GameObject.Find("Level").GetComponent(typeof(LevelStatus));	
		if( PoolBossParent ) 		levelStatus.PoolBossParent				= PoolBossParent;
		if( bossMachinegunDead )	AManager.instance.bossMachinegunDead 	= bossMachinegunDead;
		if( bossChainsawDead ) 		AManager.instance.bossChainsawDead 		= bossChainsawDead;
		if( bossRocketDead ) 		AManager.instance.bossRocketDead 		= bossRocketDead;
		if( powerUpMachineGun ) 	AManager.instance.powerUpMachineGun 	 = powerUpMachineGun;
		if( powerUpRocketLauncher ) AManager.instance.powerUpRocketLauncher  = powerUpRocketLauncher;
		if( powerUpFlameThrower ) 	AManager.instance.powerUpFlameThrower   = powerUpFlameThrower;
		if( powerUpMedalBronze ) 	AManager.instance.powerUpMedalBronze 	 = powerUpMedalBronze;
		if( powerUpMedalSilver ) 	AManager.instance.powerUpMedalSilver  	 = powerUpMedalSilver;
		if( powerUpMedalGold ) 		AManager.instance.powerUpMedalGold 		 = powerUpMedalGold;
		if( powerUpDamage ) 		AManager.instance.powerUpDamage 		 = powerUpDamage;
		if( powerUpDefense ) 		AManager.instance.powerUpDefense 		 = powerUpDefense;
		if( powerUpSpeed ) 			AManager.instance.powerUpSpeed 			 = powerUpSpeed;
		if( powerUpHealth ) 		AManager.instance.powerUpHealth 		 = powerUpHealth;
		if( powerUpMiniHealth ) 	AManager.instance.powerUpMiniHealth 	 = powerUpMiniHealth;
		// Runs after all assignments, so StartLevel sees this level's references.
		levelStatus.StartLevel(transform);
	}
	
}
