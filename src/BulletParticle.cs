/*
 * Turns particle hits into damage. On wake, the bullet kind picks a damage value from the damage
 * table. That value and the parent transform, as the source, go once into an attacker record.
 * Every object the particles collide with then gets that same record in an ApplyDamage message.
 */
using UnityEngine;

public class BulletParticle : MonoBehaviour 
{
	Transform initiator;
	AttackerInfo attackerInfo;
	
	public enum BulletType
    {
		MachineGunL1,
		MachineGunL2,
		ChainGun,
		ShotGunL1,
		ShotGunL2,
		UziL1,
		EnemyBullet
	}
	public BulletType bulletType = BulletType.EnemyBullet;
	public float hitPoints = 30;

    void Awake()
    {
		initiator = transform.parent;
		// EnemyBullet has no case, so it keeps the inspector hitPoints, which is 30 by default.
		switch(bulletType)
        {
			case BulletType.MachineGunL1:
				hitPoints = DamageTable.DAMAGE_MACHINEGUN_L1;
				break;
			case BulletType.MachineGunL2:
				hitPoints = DamageTable.DAMAGE_MACHINEGUN_L2;
				break;
			case BulletType.ChainGun:
				hitPoints = DamageTable.DAMAGE_CHAINGUN;
				break;
			case BulletType.ShotGunL1:
				hitPoints = DamageTable.DAMAGE_SHOTGUN_L1;
				break;
			case BulletType.ShotGunL2:
				hitPoints = DamageTable.DAMAGE_SHOTGUN_L2;
				break;
			case BulletType.UziL1:
				hitPoints = DamageTable.DAMAGE_UZIS_L1;
				break;
		}
		attackerInfo = new AttackerInfo(initiator, hitPoints);
	}
	
	void OnParticleCollision(GameObject objectHit)
    {
		objectHit.transform.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
	}
}
