/*
 * Keeps one clover at a time in play for the JohnGore boss. Offline or on the server, a loop waits
 * for the boss and, while it exists, places a clover near a random spawn position, then waits
 * spawnTime, or rechecks every spawnTimeCheck seconds while a clover remains. In network games the
 * position goes out by RPC, so each peer instantiates the clover and sends the boss to it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class CloverField : MonoBehaviour
{
	public Transform[] CloverSpawnPositions;
	public Transform CloverPrefab;
	public BossJohnGore JohnGore;
	
	public AudioClip cloverAppear;
	
	private int spawnPositionsNumber = 0;
	private Clover cloverCurrent = null;
	
	public float spawnRadius = 5.0f;
	public float spawnTime = 5.0f;
	public float spawnTimeCheck = 1.0f;
	
	public Clover CurrentClover
	{
		get{ return cloverCurrent; }
	}
	
	void Start()
	{
		spawnPositionsNumber = CloverSpawnPositions.Length;
		
		if(!Utils.IsNetworkGame || !Network.isClient)
			StartCoroutine(SpawnClovers());
	}
	
	void SpawnCloverAt( Vector3 aPosition )
	{
		// The height is zeroed, so a point such as (3, 2.5, -1) spawns the clover at (3, 0, -1).
		aPosition.y = 0;
		cloverCurrent = ((Transform)Instantiate(CloverPrefab, aPosition, Quaternion.identity)).GetComponent<Clover>();
		Utils.PlaySoundClip(audio, cloverAppear);
		
		JohnGore.SeekClover(aPosition);
	}
	
	[RPC]
	public void SpawnCloverAtRPC(Vector3 aPosition)
	{
		SpawnCloverAt(aPosition);
	}
	
	IEnumerator SpawnClovers()
	{
		while(!JohnGore)
		{
			yield return null;
		}
		
		while(JohnGore)
		{
			if(!cloverCurrent)
			{
				//create at a certain position
				Vector3 cloverSpawnPosition = (Random.insideUnitSphere * spawnRadius) + CloverSpawnPositions[Random.Range(0, spawnPositionsNumber)].position;
				
				if(Utils.IsNetworkGame)
				{
					networkView.RPC("SpawnCloverAtRPC", RPCMode.All, cloverSpawnPosition);
				}
				else
				{
					SpawnCloverAt(cloverSpawnPosition);
				}
				
				yield return new WaitForSeconds(spawnTime);
			}
			else
			{
				yield return new WaitForSeconds(spawnTimeCheck);
			}
		}
	}
	
	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		for(int i = 0; i < CloverSpawnPositions.Length; ++i)
		{
			Gizmos.DrawWireSphere(CloverSpawnPositions[i].position, spawnRadius);
			Gizmos.DrawWireSphere(CloverSpawnPositions[i].position, 0.2f);
		}
	}
}
