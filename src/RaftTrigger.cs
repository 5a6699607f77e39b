using UnityEngine;

[RequireComponent(typeof(NetworkView))]

public class RaftTrigger : BaseTrigger {

	public GameObject raftColliderBack;
	public Transform raft;

	private RaftWater raftWaterBehaviour;

	protected override void Start ()
	{
		base.Start();

		// Get the child script
		raftWaterBehaviour = (RaftWater) raft.GetComponent(typeof(RaftWater));
	}

	protected override void TriggerEntered()
	{
		// Call the ancestor
		base.TriggerEntered();

		// Only the server sends the RPC, and RPCMode.All includes the sender, so each peer runs
		// StartMovingRaft once.
		if (Utils.IsNetworkGame && networkView)
		{
			// We call this every time on the server- that means the server
			// does not need to listen, but all players need to listen
			if (Network.isServer)
				networkView.RPC("StartMovingRaft", RPCMode.All);
		}
		else
			StartMovingRaft();
	}

	/// <summary>
	/// The players are parented to the raft so they ride along as it moves; the trigger then
	/// deactivates itself so it does not fire again.
	/// </summary>
	[RPC]
	public void StartMovingRaft()
	{
		// Activate the back collider (not part of the texture, but we need a
		// collider on the back so the icecreame raft can collide with us)
		this.raftColliderBack.gameObject.active = true;

		// Move the player into the raft local space of his to-be-parent
		this.playerOneCollider.transform.parent = this.raft;
		
		// And also the player two if needed
		if (AManager.instance.SplitScreen || Utils.IsNetworkGame)
		{
			if (playerTwoCollider)
				this.playerTwoCollider.transform.parent = this.raft;
			else
				Debug.LogError("playerTwoCollider not initialized in RaftTrigger");
		}
		
		// Start the raft!
		this.raftWaterBehaviour.enabled = true;
		
		// Deaktivate the trigger- we do not need it anymore
		this.gameObject.active = false;
	}
}
