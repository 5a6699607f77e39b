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

    /// <summary>
    /// The attacker is the parent transform. Every type except EnemyBullet overrides the inspector
    /// hitPoints.
    /// </summary>
    void Awake()
    {
		initiator = transform.parent;
		switch(bulletType)
        {
			case BulletType.MachineGunL1:
				hitPoints = 25;
				break;
			case BulletType.MachineGunL2:
				hitPoints = 30;
				break;
			case BulletType.ChainGun:
				hitPoints = 40;
				break;
			case BulletType.ShotGunL1:
				hitPoints = 35;
				break;
			case BulletType.ShotGunL2:
				hitPoints = 25;
				break;
			case BulletType.UziL1:
				hitPoints = 30;
				break;
		}
		// The damage is captured once here, so later changes to hitPoints are not seen by hits.
		attackerInfo = new AttackerInfo(initiator, hitPoints);
	}
	
	void OnParticleCollision(GameObject objectHit)
    {
		objectHit.transform.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
	}
}
