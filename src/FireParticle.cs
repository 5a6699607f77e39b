/*
 * Sends fire damage from particles. Awake picks a per-level damage from the damage table and
 * records the parent transform as the source. Each particle collision passes that one record in an
 * ApplyFireDamage message, which objects without a handler ignore.
 */
using UnityEngine;

public class FireParticle : MonoBehaviour
{
    Transform initiator;
    AttackerInfo attackerInfo;

    public enum FireParticleType
    {
        FlameThrowerL1,
        FlameThrowerL2,
        FlameThrowerL3,
        EnemyFire
    };
    public FireParticleType fireParticleType = FireParticleType.EnemyFire;

    public float hitPoints = 14.5f;

    void Awake()
    {
        initiator = transform.parent;
        // EnemyFire has no case and keeps the inspector hitPoints, 14.5 by default.
        switch(fireParticleType) 
        {
			case FireParticleType.FlameThrowerL1:
				hitPoints = DamageTable.DAMAGE_FLAME_THROWER_L1;
				break;
			case FireParticleType.FlameThrowerL2:
				hitPoints = DamageTable.DAMAGE_FLAME_THROWER_L2;
				break;
			case FireParticleType.FlameThrowerL3:
				hitPoints = DamageTable.DAMAGE_FLAME_THROWER_L3;
				break;
		}
		
		attackerInfo = new AttackerInfo(initiator, hitPoints);
	}
	
	void OnParticleCollision(GameObject objectHit)
    {
		objectHit.transform.SendMessage("ApplyFireDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
	}
}
