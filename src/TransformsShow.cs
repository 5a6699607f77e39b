using UnityEngine;

[AddComponentMenu("Child Transforms Show")]
public class TransformsShow : MonoBehaviour
{
	//Draw the gizmos at all objects? or just the selected ones?
	public bool alwaysShow = true;
	public Color gizmoColor = Color.yellow;
	public bool showWaypointsOnly = true;
	
	//The transform that is currently being renderd
	Transform currentTransform;

	/// <summary>
	/// While selected and alwaysShow is off, marks every direct child in green, whatever its tag.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		if (!alwaysShow)
		{
			//Set the gizmo color
			Gizmos.color = Color.green;
			
			int num = transform.GetChildCount();
			for (int i = 0; i < num; i++)
			{
				//Draw a sphere wireframe
				Gizmos.DrawWireSphere(transform.GetChild(i).position, 0.2f);
				// Inner radius 0.2 marks the exact point; outer radius 1.0 gives a larger,
				// easy-to-see ring.
				Gizmos.DrawWireSphere(transform.GetChild(i).position, 1.0f);
			}
		}
	}

	public void OnDrawGizmos()
	{
		if (alwaysShow)
		{
			//Set the gizmo color
			Gizmos.color = gizmoColor;
			
			int num = transform.GetChildCount();
			for (int i = 0; i < num; i++)
			{
				//cache the transform
				currentTransform = transform.GetChild(i);

				// Only direct children are visited, and with this flag only those tagged Waypoint
				// are drawn.
				if (showWaypointsOnly)
				{
					if (currentTransform.gameObject.CompareTag("Waypoint"))
					{
						//Draw a sphere wireframe
						Gizmos.DrawWireSphere(currentTransform.position, 0.2f);
						Gizmos.DrawWireSphere(currentTransform.position, 1.0f);
					}
				}
				else
				{
					//Draw a sphere wireframe
					Gizmos.DrawWireSphere(currentTransform.position, 0.2f);
					Gizmos.DrawWireSphere(currentTransform.position, 1.0f);
				}
			}
		}
	}
}
