using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class NetworkState
{
	// Use this for serialization over the network
	public double timestamp;
	
	/// <summary>
	/// One player's movement, aim and firing state at the given timestamp.
	/// </summary>
	public Vector3 position;
	public Vector3 movementDirection;
	public Vector3 lookingDirection;
	public bool isShooting;
}
