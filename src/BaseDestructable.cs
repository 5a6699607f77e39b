/*
 * Base for objects that can be killed, deactivated or destroyed, either locally or in a network
 * game. In network games the server performs removals through RPCs on the LevelStatus network
 * view, keyed by networkID, and a server-side deactivation waits until the client's mark arrives
 * through ClientMarkedForDestruction. Initialize fetches levelStatus, which most network methods
 * need, and starts a coroutine that keeps this object's entry in AManager's enemy list current
 * every 0.2 seconds. Subclasses supply Die.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseDestructable : MonoBehaviour
{
	/// <summary>
	/// The kinds of enemy that the pools and spawners hand out.
	/// </summary>
	public enum SpawnEnemyType
	{
		EnemyShooting,
		EnemyBomber,
		EnemyFlamer,
		EnemyDemolition,
		EnemyBoss
	}

	protected const bool DESTROY = true;
	protected const bool SET_ACTIVE_RECURSIVELY_FALSE = false;
	protected const float VISIBILITY_DISTANCE_TO_PLAYER = 20.0f;
	
	public bool autoTargetWhenAiming = true;
	public int networkID = 0;

	public int NetworkID
	{
		get { return networkID; }
		set { networkID = value; }
	}
	
	[HideInInspector]
	public bool networkViewInitializedOnServer = false;
	[HideInInspector]
	public bool networkViewInitializedOnClient = false;
	[HideInInspector]
	public bool markedForDestruction = false;

	protected bool enemyStateLoopStarted = false;
	public bool EnemyStateLoopStarted
	{
		get{ return enemyStateLoopStarted; }
	}

	protected LevelStatus levelStatus = null;
	protected bool dead = false;
	protected AttackerInfo attackerInfo;
	
	void OnDestroy()
	{	
		RemoveFromEnemyList();
	}
	
	public virtual void Activate() {}
	public virtual void Activate( int enemyIndex) {}

	public void SetActiveRecursivelyFalseOnNetwork()
	{
		if(Utils.IsNetworkGame)
		{
			if(Network.isServer)
			{
				levelStatus.networkView.RPC("CS_SetActiveRecursivelyOnNetwork", RPCMode.All, networkID, SET_ACTIVE_RECURSIVELY_FALSE);	
			}
		}
		else
		{
			gameObject.SetActiveRecursively(SET_ACTIVE_RECURSIVELY_FALSE);
		}
	}

	/// <summary>
	/// Written only through ClientMarkedForDestruction; NetworkDeactivate and
	/// WaitForClientDestructionConfirmation reset it to false before acting, so each server-side
	/// deactivation needs a fresh mark.
	/// </summary>
	private bool clientMarkedForDestruction = false;
	public bool ClientMarkedForDestruction
	{
		set{ clientMarkedForDestruction = value; }
	}

	/// <summary>
	/// A client only asks the server to deactivate the object. The server acts at once if the
	/// client mark is already set and otherwise waits for it in a coroutine. Offline the object is
	/// destroyed or deactivated directly.
	/// </summary>
	public void NetworkDeactivate(bool destroy)
	{
		if(Utils.IsNetworkGame)
		{
			if(Network.isClient)
			{
				levelStatus.networkView.RPC("S_ClientMarkedTheEnemyForDeactivation", RPCMode.Server, networkID);
			}
			else if(clientMarkedForDestruction)
			{
				clientMarkedForDestruction = false;
				
				if(destroy)
				{
					NetworkDestroy();
				}
				else
				{
					SetActiveRecursivelyFalseOnNetwork();
				}
			}
			else
			{
				StartCoroutine(WaitForClientDestructionConfirmation(destroy));
			}
		}
		else
		{
			if(destroy)
			{
				Destroy(gameObject);
			}
			else
			{
				gameObject.SetActiveRecursively(SET_ACTIVE_RECURSIVELY_FALSE);
			}
		}
	}

	/// <summary>
	/// Checks the flag once per frame with no time limit, so it waits until the mark arrives or the
	/// coroutine is stopped.
	/// </summary>
	IEnumerator WaitForClientDestructionConfirmation(bool destroy)
	{
		while(!clientMarkedForDestruction)
			yield return null;
		
		clientMarkedForDestruction = false;
		
		if(destroy)
		{
			NetworkDestroy();
		}
		else
		{
			SetActiveRecursivelyFalseOnNetwork();
		}
	}

	/// <summary>
	/// A client that has a network view does nothing here; without a network view, enemies only log
	/// while other objects are destroyed locally.
	/// </summary>
	public void NetworkDestroy()
	{
		if(Utils.IsNetworkGame)
		{
			if(networkView)
			{
				if(Network.isServer)
				{
					// Both views must be ready before the shared destroy RPC is sent; until then
					// the object is only flagged in markedForDestruction, and LevelStatus destroys
					// it once both devices run the level.
					if(networkViewInitializedOnServer && networkViewInitializedOnClient)
					{
						// Fetched here because this can run before Initialize has set levelStatus.
						if(!levelStatus)
							levelStatus = Utils.LevelStatusSingleton;

						levelStatus.networkView.RPC("DestroyOnNetworkOnBothClientAndServerAtTheSameTime", RPCMode.All, networkID);
					}
					else
						markedForDestruction = true;
				}
			}
			else
			if(this is BaseEnemy)
			{
				Debug.Log("There was no network view assigned to: " + gameObject.name);
			}
			else
			{
				if(Network.isClient)
					Debug.Log("------Client destroyed: " + gameObject.name);
				else
					Debug.Log("------Server destroyed: " + gameObject.name);
					
				Destroy(gameObject);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	private IEnumerator AssignNetId()
	{	
		MainController mc = levelStatus.CachedMainController;
		while(mc.PlayerTwoController == null)
		{
			yield return null;
		}
		
		Debug.Log(name + " set net ID  to " + networkID);
	}
	
	/// <summary>
	/// An AttackerInfo from an earlier call is reused. The list coroutine is stopped and started by
	/// name, since StopCoroutine with a string stops only coroutines started that way, and stopping
	/// first keeps two loops from running.
	/// </summary>
	protected void Initialize()
	{
		levelStatus = Utils.LevelStatusSingleton;
	
		if(attackerInfo == null)
		{
			attackerInfo = new AttackerInfo(transform);
		}
		
		StopCoroutine("UpdateBaseDestructableList");
		StartCoroutine("UpdateBaseDestructableList");
	}
	
	protected virtual void CheckIfItsCloseToPlayer()
	{
		if(autoTargetWhenAiming)
		{
			Vector3 pos = transform.position;
			// 400 is 20 squared, so the object counts as near within 20 units of player one or, in
			// split screen, of player two.
			if(AManager.instance != null && 
			  (pos - levelStatus.CachedMainController.PlayerOneTransform.position).sqrMagnitude < 400 ||
			    AManager.instance.SplitScreen && (pos - levelStatus.CachedMainController.PlayerTwoTransform.position).sqrMagnitude < 400)
			{
				Vector3 screenPosition = levelStatus.CachedMainController.mainCamera.WorldToViewportPoint(pos);
				// Only points from 0 to 1 across and 0.1 to 1 up the viewport count, leaving out
				// the bottom tenth of the screen; dead objects are never added.
				if(screenPosition.x <= 1.0f && screenPosition.x >= 0 && screenPosition.y <= 1.0f && screenPosition.y >= 0.1f && !dead)
				{
					AManager.instance.enemyList.Add(attackerInfo);
				}
			}
			else
			{
				AManager.instance.enemyList.Remove(transform);
			}
		}
	}
	
	private IEnumerator UpdateBaseDestructableList()
	{
		while(levelStatus.CachedMainController.PlayerOneController == null || AManager.instance.SplitScreen && levelStatus.CachedMainController.PlayerTwoController == null )
		{
			yield return null;
		}
		
		while(true)
		{
			CheckIfItsCloseToPlayer();
			
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	public void Kill()
	{
		Die();
	}

	protected void RemoveFromEnemyList()
	{
		StopCoroutine("UpdateBaseDestructableList");
		if(AManager.instance != null)
		{
			AManager.instance.enemyList.Remove(transform);
		}
	}

	protected void SetActive()
	{
		// This also cancels a pending client-confirmation wait or lerp start before the list
		// coroutine is restarted.
		StopAllCoroutines();
		StopCoroutine("UpdateBaseDestructableList");
		StartCoroutine("UpdateBaseDestructableList");
	}

	public void StartLerpingOnNetwork()
	{
		if(Utils.IsNetworkGame && Network.isClient)
		{
			StartCoroutine( StartLerpingOnNetworkCR() );
		}
	}

	IEnumerator StartLerpingOnNetworkCR()
	{
		// Makes the chainsaw boss wait to start the lerping until the parent boss has death reposition
		yield return new WaitForSeconds(0.1f);

		enemyStateLoopStarted = true;
	}

	protected abstract void Die();

	/// <summary>
	/// The server has every peer run Die through an RPC, and a client asks the server instead;
	/// outside a network game nothing happens, so Kill is the local path.
	/// </summary>
	public void KillOnNetwork()
	{
		if(Utils.IsNetworkGame)
		{
			if(Network.isServer)
			{
				levelStatus.networkView.RPC("CS_CallDieOnBaseDestructable", RPCMode.All, networkID);
			}
			else
			{
				levelStatus.networkView.RPC("C_TellServerTheClientKilledABaseDestructable", RPCMode.Server, networkID);
			}
		}
	}

	protected void RemoveFromDestructablesList()
	{
		if(Utils.IsNetworkGame)
		{
			levelStatus.DestructablesDictionary.Remove(networkID);
		}
	}
}
