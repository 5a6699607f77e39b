using UnityEngine;

/// <summary>
/// A pop-up target of the tutorial shooting range. A shot knocks it down and counts it with the
/// range; AutoKill knocks it down without counting, when the range is skipped or its time is up.
/// </summary>
public class ShootingRangeTarget : MonoBehaviour
{
	private bool down = false;

	public void ApplyDamage(AttackerInfo attackerInfo)
	{
		if(!down)
		{
			GoDown();
			((ShootingRangeStatus)FindObjectOfType(typeof(ShootingRangeStatus))).TargetDestroyed();
		}
	}

	public void AutoKill()
	{
		if(!down)
		{
			GoDown();
		}
	}

	private void GoDown()
	{
		down = true;
		animation.Play();
		collider.enabled = false;
	}
}
