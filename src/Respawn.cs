using UnityEngine;

// defines a checkpoint
// when it reach the player, it sets the level machine current spawn to its position, and becomes inactive
public class Respawn : BaseTrigger {	
	// the spawn variables that will be passed to the levelStatus machine when a respawn point will be reached
	private EnemySpawnChance	enemySpawnChance;	
	public	float				SpawnRandomRadius 		= 3.0f;
	public	float				SpawnDemolitionChance	= 0.25f;
	public	float				SpawnShooterChance		= 0.25f;
	public	float				SpawnFlamerChance		= 0.25f;
	public	float				SpawnBomberChance		= 0.25f;	
	public	int					maxSpawnEnemies			= 4;
	
	private	LevelStatus 		levelStateMachine;		// level state machine	
	public	bool				showGo = true;			// should go appear when started
	public	Transform			invisibleWall;			// transparent wall the player has to pass (default child object 0)
    
#region [OVERRIDDEN METHODS]
	protected override void Start() {
		base.Start();
		// Unlike the win trigger, this checkpoint uses the both-players co-op rule.
		triggerCOOPType			= TriggerType.COOPBothShouldBeInFrontOfTrigger;
		enemySpawnChance		= new EnemySpawnChance(SpawnDemolitionChance,SpawnShooterChance,SpawnFlamerChance,SpawnBomberChance);
		levelStateMachine		= (LevelStatus)GameObject.Find("/Level").GetComponent("LevelStatus");		
		
		if(!invisibleWall) {
			// Without an assigned wall the first child is used, so this object needs at least one
			// child.
			invisibleWall = transform.GetChild(0);
		}
		
		if(!levelStateMachine) {
			Debug.Log("RespawnPoint: ERROR! NO LEVEL STATUS SCRIPT FOUND.");
		}
	}	
	
	protected override void TriggerEntered() {
		
		//  start the spawn parameters
		Transform respawnPoint	= levelStateMachine.GetCurrentRespawnPoint();		
		// Go flag and spawn settings are applied on every entry, even when this is already the
		// current checkpoint.
		levelStateMachine.SetCurrentGo(showGo);
		levelStateMachine.setSpawnChance(enemySpawnChance, SpawnRandomRadius, maxSpawnEnemies);		
		
		if(invisibleWall) {
			invisibleWall.gameObject.active = true;		
		}
		else {
			Debug.LogError("no invisible wall present");
		}		
			
		// Stats are saved and the respawn point changed only when this is not already the current
		// point, so re-entering does not save again.
		if(respawnPoint != this.transform) {
			base.TriggerEntered();
			mainController.SavePPStats();
			levelStateMachine.setCurrentRespawnPoint(this.transform);
		}
    }
#endregion
	
	
	
	public void OnDrawGizmos() {
		// draws the spawn radiuses
		Gizmos.color = Color.cyan;
		// Spawn points are read from the children of child 0; each gets a small marker and a
		// sphere of SpawnRandomRadius.
		int childNumber = transform.GetChild(0).GetChildCount();
		for(int i = 0; i < childNumber; i++) {
			Gizmos.DrawWireSphere(transform.GetChild(0).GetChild(i).position, 0.2f);
			Gizmos.DrawWireSphere(transform.GetChild(0).GetChild(i).position, SpawnRandomRadius);
		}
	}
}
