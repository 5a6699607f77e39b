/*
 * Makes remote copies of network enemies follow their owner. The owning side writes X, Z and
 * optionally Y rotation in OnSerializeNetworkView, and receivers store those values. Update then
 * moves the transform toward them, always placing it at height 0. Awake disables the component on
 * the owner's copy and destroys it outside network games.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Network/NetworkEnemySync")]
public class NetworkEnemySync : MonoBehaviour 
{	
	Transform xform;
	
	public bool syncRotation;
	
	float posXReceived = 0.0f;
	float posZReceived = 0.0f;
	float rotationYReceived= 0.0f;
	
	float posXToSend;
	float posZToSend;
	float rotationYToSend;
	
	float rotateSpeed = 8f;
	/// <summary>
	/// Raised to 10 for BossJohnGore. At 60 fps this closes about a sixth of the remaining gap each
	/// frame instead of about 1.7%.
	/// </summary>
	float deltaTimeMultiplier = 1f;
	/// <summary>
	/// Gap in units beyond which the position snaps instead of lerping. It is compared squared, so
	/// 2 becomes 4.
	/// </summary>
	float maxDistanceDeltaTolerance = 2f;
	
	Quaternion targetRotation;

	BaseDestructable baseDestructable;
	
	bool shouldLerpConstantly;
	bool waitStarted;
	
	void Awake()
	{
		if(Utils.IsNetworkGame)
		{
			baseDestructable = GetComponent<BaseDestructable>();		
			if(GetComponent<BossJohnGore>())
			{
				Debug.Log("this is gore, pump it up");
				deltaTimeMultiplier = 10;
			}
			
			xform = transform;		
			if (networkView.isMine) 
			{	
				enabled = false;
			}
			else
			{
				name += "(Remote++)";
				enabled = true;
			}
		}
		else
		{
			Destroy(this);	
		}
	}
	
	/// <summary>
	/// Reads must match the write order: X, Z, then rotation only when syncRotation is set. Both
	/// ends need the same syncRotation setting for the stream to line up.
	/// </summary>
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) 
	{		
		if (stream.isWriting) 
		{	
			posXToSend = xform.position.x;			
			posZToSend = xform.position.z;
						
			stream.Serialize(ref posXToSend);
			stream.Serialize(ref posZToSend);
			
			if (syncRotation)
			{
				rotationYToSend = xform.eulerAngles.y;				
				stream.Serialize(ref rotationYToSend);
			}
			
		} 
		else 
		{	
			stream.Serialize(ref posXReceived);		
			stream.Serialize(ref posZReceived);	
					
			if (syncRotation)
			{
				stream.Serialize(ref rotationYReceived);
			}
		}
	}	
	
	IEnumerator WaitUntilLerpingConstantly()
	{
		yield return new WaitForSeconds(0.5f);
		shouldLerpConstantly = true;
	}
	
	/// <summary>
	/// Before the enemy's state loop starts, the flags reset. After that, a gap beyond the
	/// tolerance snaps the position and starts a 0.5 s timer, after which movement always lerps.
	/// Smaller gaps lerp.
	/// </summary>
	void Update() 
	{	
		if(baseDestructable)
		{
			if(baseDestructable.EnemyStateLoopStarted)
			{		
				if(shouldLerpConstantly)
				{
					SyncLerped();	
				}
				else
				{
					if((xform.position - new Vector3(posXReceived, 0, posZReceived)).sqrMagnitude > maxDistanceDeltaTolerance * maxDistanceDeltaTolerance)
					{
						if(!waitStarted)
						{
							waitStarted = true;
							StartCoroutine("WaitUntilLerpingConstantly");
						}
						
						SyncNotLerped();
					}
					else
					{
						SyncLerped();
					}
				}
			}
			else
			{
				waitStarted = false;
				shouldLerpConstantly = false;	
			}
		}
		else
		{
			// Components without BaseDestructable still lerp every frame.
			Debug.LogError(name+" is not basedestructable and is being synched");	
			SyncLerped();
		}
	}
	
	void SyncLerped()
	{
		// Lerp factor example: a deltaTime of 0.016 with multiplier 1 moves 1.6% of the way each
		// frame.
		xform.position = Vector3.Lerp (xform.position, new Vector3(posXReceived, 0, posZReceived), Time.deltaTime * deltaTimeMultiplier);
		
		if(syncRotation)
		{
			targetRotation = Quaternion.Euler(xform.eulerAngles.x, rotationYReceived, xform.eulerAngles.z);
			xform.rotation = Quaternion.Slerp(xform.rotation, targetRotation, Time.deltaTime * rotateSpeed);
		}
	}
	
	/// <summary>
	/// Jumps straight to the received values.
	/// </summary>
	void SyncNotLerped()
	{
		xform.position = new Vector3(posXReceived, 0, posZReceived);
		
		if(syncRotation)
		{
			xform.rotation = Quaternion.Euler(xform.eulerAngles.x, rotationYReceived, xform.eulerAngles.z);
		}
	}
}
