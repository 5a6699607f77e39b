/*
 * Drives a thrown or fired explosive from activation to blast. OnEnable resets state and, unless
 * explodeSecs is -1 or less, starts a fuse. A collision either detonates at once or plays a bounce
 * sound: a Molotov detonates on any contact, the other kinds only on sandbag, damage-receiver or
 * enemy layers. If nothing exploded first, the fuse runs DestroyNow. Each blast damages every
 * non-player collider within explosionRadius with linear falloff, shows a pooled explosion effect,
 * and deactivates the object so it can be reused.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class GrenadeReact : MonoBehaviour 
{
	public GrenadeType grenadeType = GrenadeType.Grenade;
	/// <summary>
	/// Set by a collision blast so that DestroyNow skips a second blast, and cleared again in
	/// OnEnable.
	/// </summary>
	bool exploded = false;
	bool hitTarget = false;
	
	public enum GrenadeType
	{
		Grenade,
		BombL1,
		BombL2,
		Molotov,
		EnemyGrenade,
		RocketL1,
		RocketL2,
		RocketL3,
		ArrowL1,
		ArrowL2,
	}
	
	/// <summary>
	/// Fuse length in seconds; any value of -1 or less disables the fuse, so only collisions
	/// detonate.
	/// </summary>
	public float explodeSecs = 2.0f;
	public float explosionRadius = 3.8f;
	/// <summary>
	/// Overwritten in Awake for Grenade (150) and for the bomb and Molotov kinds; other kinds keep
	/// the inspector value.
	/// </summary>
	public float explosionDamage = 100;
	
	public AudioClip soundExplode;
	public AudioClip soundBounce;

	Vector3 transformPosition;
	private Transform xForm;
	
	/// <summary>
	/// When assigned, damage is credited to this shooter; otherwise the grenade's own transform is
	/// the source.
	/// </summary>
	public Transform bulletShooter;
	/// <summary>
	/// One record is shared by every hit, so its Damage is rewritten before each message is sent.
	/// </summary>
	AttackerInfo attackerInfo;

    void Awake()
    {
        xForm = transform;
        if (bulletShooter)
            attackerInfo = new AttackerInfo(bulletShooter);
        else
            attackerInfo = new AttackerInfo(xForm);

        // Enemy grenades, rockets and arrows have no case and keep their inspector
        // explosionDamage.
        switch (grenadeType)
        {
            case GrenadeType.Grenade:
                explosionDamage = 150f;
                break;
            case GrenadeType.BombL1:
                explosionDamage = DamageTable.DAMAGE_BOMB_L1;
                break;
            case GrenadeType.BombL2:
                explosionDamage = DamageTable.DAMAGE_BOMB_L2;
                break;
            case GrenadeType.Molotov:
                explosionDamage = DamageTable.DAMAGE_MOLOTOV;
                break;
        }
    }
	
	/// <summary>
	/// Fuse coroutine: after the delay it calls DestroyNow, which only blasts if no collision has
	/// already exploded the grenade.
	/// </summary>
	IEnumerator DelayExplode(float seconds)
    {
		yield return new WaitForSeconds(seconds);
		DestroyNow();
	}
	
	/// <summary>
	/// Runs on each activation from the pool, so the flags are reset here rather than in Awake, and
	/// the rotation reset keeps a reused object from starting tilted.
	/// </summary>
	void OnEnable()
    {
		exploded = false;
		hitTarget = false;
		if(explodeSecs > -1.0f)
        {
			StartCoroutine(DelayExplode(explodeSecs));
		}
		xForm.rotation = Quaternion.identity;
	}
    void OnCollisionEnter(Collision collision)
    {
        // Scales blast damage by what was struck: 0.2 for sandbags, 1.2 for damage receivers,
        // otherwise 1. The Molotov path leaves it at 1.
        float distModifier = 1.0f;
        bool enemyHit = false;
        transformPosition = xForm.position;
        if (grenadeType == GrenadeType.Molotov)
        {
            Utils.PlayClipAtPoint(soundExplode, transformPosition);
            var allColliders = Physics.OverlapSphere(transformPosition, explosionRadius);
            foreach (var c in allColliders)
            {
                if(c.gameObject.layer != Cnst.LAYER_PLAYER)
                {
                    Vector3 closestCollider = c.ClosestPointOnBounds(transformPosition);
                    float dist = Vector3.Distance(closestCollider, transformPosition);
                    // Falloff is measured from the closest bounds point. With radius 3.8 and a
                    // collider 1.9 away, the factor is 1 - 0.5 = 0.5 of explosionDamage; at 3.8 or
                    // beyond it is 0.
                    float damage = 1.0f - Mathf.Clamp01(dist / explosionRadius);
                    damage *= explosionDamage * distModifier;
                    attackerInfo.Damage = damage;
                    c.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
                }
                // This check is separate from the player filter above: enemies and damage
                // receivers inside the radius are also set on fire.
                if (c.gameObject.layer == Cnst.LAYER_ENEMIES || c.gameObject.layer == Cnst.LAYER_DAMAGE_RECEIVER)
                    AManager.instance.SetEnemyOnFire(c.transform);
            }
            Transform poolObj = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionMolotov);
            if (poolObj)
            {
                poolObj.position = transformPosition;
                poolObj.rotation = xForm.rotation;
                poolObj.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
            }
            // The fire area goes at ground height, y 0, under the impact point.
            poolObj = AManager.instance.GetPoolObject(AManager.PoolObjectType.FireAreaTrigger);
            if (poolObj)
            {
                poolObj.gameObject.active = true;
                poolObj.position = new Vector3(transformPosition.x, 0, transformPosition.z);
                poolObj.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
            }
            exploded = true;
            // Deactivating instead of destroying keeps the object for reuse, and exploded stops
            // the fuse from blasting again.
            gameObject.SetActiveRecursively(false);
		}
		else
        {
            // Contact with any layer other than these three counts as a bounce and does not
            // detonate.
            switch (collision.gameObject.layer)
            {
                case Cnst.LAYER_SANDBAGS:
                    distModifier = .2f;
                    hitTarget = true;
                    break;
                case Cnst.LAYER_DAMAGE_RECEIVER:
                    distModifier = 1.2f;
                    hitTarget = true;
                    break;
                case Cnst.LAYER_ENEMIES:
                    enemyHit = true;
                    hitTarget = true;
                    break;
            }
            if (hitTarget)
            {
                Utils.PlayClipAtPoint(soundExplode, transformPosition);
                var allColliders = Physics.OverlapSphere(transformPosition, explosionRadius);
                foreach (var c in allColliders)
                {
                    if(c.gameObject.layer != Cnst.LAYER_PLAYER)
                    {
                        Vector3 closestCollider = c.ClosestPointOnBounds(transformPosition);
                        float dist = Vector3.Distance(closestCollider, transformPosition);
                        float damage = 1.0f - Mathf.Clamp01(dist/explosionRadius);
                        // Only a near-direct hit on an enemy can trigger a voice line, with a 10%
                        // chance. A factor over 0.99 means dist/radius is under 0.01, which is
                        // under 0.038 units for a 3.8 radius.
                        if (damage > .99f && enemyHit && (Random.value < .1f))
                            VoiceManager.instance.PlayRandomRL();

                        damage *= explosionDamage * distModifier;
                        attackerInfo.Damage = damage;
                        c.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
                    }		
                }

                // Kinds without a case still deal damage but show no pooled explosion effect.
                switch (grenadeType)
                {
                    case GrenadeType.Grenade:
                        Transform poolObj = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionRocket);
                        if (poolObj)
                        {
                            poolObj.position = transformPosition;
                            poolObj.rotation = xForm.rotation;
                            poolObj.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                        }
                        break;
                    case GrenadeType.BombL1:
                        Transform poolObj2 = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionBomb);
                        if (poolObj2)
                        {
                            poolObj2.position = transformPosition;
                            poolObj2.rotation = Quaternion.identity;
                            poolObj2.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                        }
                        break;
                    case GrenadeType.BombL2:
                        Transform poolObj3 = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
                        if (poolObj3)
                        {
                            poolObj3.position = transformPosition;
                            poolObj3.rotation = Quaternion.identity;
                            poolObj3.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                        }
                        break;
                }
                exploded = true;
                gameObject.SetActiveRecursively(false);
            }
            else
            {
                // Bombs stop tumbling once they bounce off a surface that is not a target.
                if (grenadeType == GrenadeType.BombL1 || grenadeType == GrenadeType.BombL2)
                    GetComponent<Rigidbody>().freezeRotation = true;

                Utils.PlaySoundClip(GetComponent<AudioSource>(), soundBounce);
            }
        }
	}
	
	/// <summary>
	/// Fuse blast. It uses the same falloff as a collision but without distModifier. Damage goes
	/// out through SendMessageUpwards, so parents of the hit collider can receive it. On this path
	/// a Molotov only shows its effect, with no fire area and no burning enemies.
	/// </summary>
	void DestroyNow()
    {
		if (!exploded)
        {
			transformPosition = xForm.position;
			
			Utils.PlayClipAtPoint(soundExplode, transformPosition);
            var allColliders = Physics.OverlapSphere(transformPosition, explosionRadius);
            foreach (var c in allColliders)
            {
                if(c.gameObject.layer != Cnst.LAYER_PLAYER)
                {
                    Vector3 closestCollider = c.ClosestPointOnBounds(transformPosition);
                    float dist = Vector3.Distance(closestCollider, transformPosition);
                    float damage = 1.0f - Mathf.Clamp01(dist/explosionRadius);
                    damage *= explosionDamage;
                    attackerInfo.Damage = damage;
                    c.SendMessageUpwards("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
                }		
            }
				
				
            switch (grenadeType)
            {
                case GrenadeType.Grenade:
                    Transform poolObj = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionRocket);
                    if (poolObj)
                    {
                        poolObj.position = transformPosition;
                        poolObj.rotation = xForm.rotation;
                        poolObj.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case GrenadeType.BombL1:
                    Transform poolObj2 = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionBomb);
                    if (poolObj2)
                    {
                        poolObj2.position = transformPosition;
                        poolObj2.rotation = Quaternion.identity;
                        poolObj2.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case GrenadeType.BombL2:
                    Transform poolObj3 = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
                    if (poolObj3)
                    {
                        poolObj3.position = transformPosition;
                        poolObj3.rotation = Quaternion.identity;
                        poolObj3.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case GrenadeType.Molotov:
                    Transform poolObj4 = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionMolotov);
                    if (poolObj4)
                    {
                        poolObj4.position = transformPosition;
                        poolObj4.rotation = xForm.rotation;
                        poolObj4.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                    }
                    break;
            }
        }
        // Deactivates the object whether or not a blast happened here.
        gameObject.SetActiveRecursively(false);
	}
}
