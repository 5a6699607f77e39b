// Stand-in for the Unity plug-in of a third-party social SDK (challenges and results), which Timer.cs calls.
// It only logs what it is given; nothing is sent anywhere.
using UnityEngine;

/// <summary>
/// The SDK's single entry point.
/// </summary>
public class CrystalUnityBasic
{
	public static readonly CrystalUnityBasic singleton = new CrystalUnityBasic();

	/// <summary>
	/// Would post the player's result for the last challenge; here it logs it.
	/// </summary>
	public void PostChallengeResultForLastChallenge(float result)
	{
		Debug.Log("CrystalUnityBasic: challenge result " + result);
	}
}
