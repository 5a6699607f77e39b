/*
 * Draws a three-part health bar by moving the y coordinate of two vertices in each of three
 * meshes. Awake caches each mesh's vertex array and the starting positions of the vertices that
 * move. UpdateHealthBar picks a part from healthPercent, restores any fuller parts to those
 * starting positions, hides the emptier ones and sets the chosen part's vertex height.
 * ResetHealthBar restores every part. HideHealthBar hides the bar. In split screen the pause
 * button renderer is switched off while the bar shows and on when it hides.
 */
using UnityEngine;

public class BottleHealth : MonoBehaviour 
{
   #region Variables
	public MeshFilter BottleHealthAMeshFilter;  // bottom
	public MeshFilter BottleHealthBMeshFilter; // middle
	public MeshFilter BottleHealthCMeshFilter; // top
	public Renderer pauseButtonSplitScreenRenderer;
	private Mesh healthAMesh, healthBMesh, healthCMesh;
	private Vector3[] healthANewVertsPositions, healthBNewVertsPositions ,healthCNewVertsPositions;
	private Vector3 vertexPositionAA, vertexPositionAB, 
					vertexPositionBA, vertexPositionBB,
					vertexPositionCA, vertexPositionCB;
	#endregion
	
	#region Methods
	/// <summary>
	/// This must run before any public method, because they all index the cached arrays.
	/// MeshFilter.mesh gives this object its own mesh instance, so vertex edits do not change the
	/// shared asset.
	/// </summary>
	private void Awake () 
	{ 
		// get the mesh of each mesh component
		healthAMesh = BottleHealthAMeshFilter.mesh; 
		// get the mesh's vertices
		healthANewVertsPositions = healthAMesh.vertices;
		// do the same with mesh B
		healthBMesh = BottleHealthBMeshFilter.mesh; 
		healthBNewVertsPositions = healthBMesh.vertices;
		// same with C
		healthCMesh = BottleHealthCMeshFilter.mesh; 
		healthCNewVertsPositions = healthCMesh.vertices;
		
		// the vectors that will determine what part has to get scaled (this modifies each column)
		vertexPositionAA = healthANewVertsPositions[0]; 
		vertexPositionAB = healthANewVertsPositions[1]; 
		
		vertexPositionBA = healthBNewVertsPositions[0];
		vertexPositionBB = healthBNewVertsPositions[1];
		
		// Mesh C moves indices 3 and 0, while A and B move indices 0 and 1.
		vertexPositionCA = healthCNewVertsPositions[3];
		vertexPositionCB = healthCNewVertsPositions[0];
		
	}
	
	// Main public function, resets the bottle health bar
	public void ResetHealthBar()
	{
		// all the components have to be active
		BottleHealthAMeshFilter.gameObject.active = true;
		BottleHealthBMeshFilter.gameObject.active = true;
		BottleHealthCMeshFilter.gameObject.active = true;
		
		// vertices
		healthANewVertsPositions[0] = vertexPositionAA; 
		healthANewVertsPositions[1] = vertexPositionAB;
		
		healthBNewVertsPositions[0] = vertexPositionBA;
		healthBNewVertsPositions[1] = vertexPositionBB;
		
		healthCNewVertsPositions[3] = vertexPositionCA;
		healthCNewVertsPositions[0] = vertexPositionCB;

		
		// apply the new columns' vertices positions
		healthAMesh.vertices = healthANewVertsPositions;
		healthBMesh.vertices  = healthBNewVertsPositions;
		healthCMesh.vertices = healthCNewVertsPositions;
		
		// correct the pause button split screeen
		if(AManager.instance.SplitScreen && pauseButtonSplitScreenRenderer)
		{
			pauseButtonSplitScreenRenderer.enabled = false;
		}
		
	}
	
	public void HideHealthBar()
	{
		// This is the renderer on this object; UpdateHealthBar switches it on again.
		renderer.enabled = false;
		BottleHealthAMeshFilter.gameObject.active = false;
		BottleHealthBMeshFilter.gameObject.active = false;
		BottleHealthCMeshFilter.gameObject.active = false;
		
		// correct the pause button split screeen
		if(AManager.instance.SplitScreen && pauseButtonSplitScreenRenderer)
		{
			pauseButtonSplitScreenRenderer.enabled = true;
		}
	}
	// From 0 to 1, where 1 is 100%
	public void UpdateHealthBar (float healthPercent)
	{

		renderer.enabled = true;
		if(AManager.instance.SplitScreen && pauseButtonSplitScreenRenderer)
		{
			pauseButtonSplitScreenRenderer.enabled = false;
		}
		// Depending on the percentage, modify the sources
		// Three stages
		// upper stage
		if (healthPercent > 0.64f)
		{
			BottleHealthAMeshFilter.gameObject.active = true;
			BottleHealthBMeshFilter.gameObject.active = true;
			BottleHealthCMeshFilter.gameObject.active = true;
			
			healthBNewVertsPositions[0] = vertexPositionBA;
			healthBNewVertsPositions[1] = vertexPositionBB;
			
			healthCNewVertsPositions[3] = vertexPositionCA;
			healthCNewVertsPositions[0] = vertexPositionCB;
			
			healthBMesh.vertices  = healthBNewVertsPositions;
			healthCMesh.vertices = healthCNewVertsPositions;
	 
			// Only y is replaced, and it is set to an absolute value, not scaled. For
			// healthPercent 0.8, y = 0.16 / 0.6417348 ≈ 0.249; just above 0.64, y is near 0.
			healthANewVertsPositions[0] = new Vector3(healthANewVertsPositions[0].x, (healthPercent - 0.64f)/0.6417348f, healthANewVertsPositions[0].z);
			healthANewVertsPositions[1] = new Vector3(healthANewVertsPositions[1].x, (healthPercent - 0.64f)/0.6417348f, healthANewVertsPositions[1].z);
			healthAMesh.vertices = healthANewVertsPositions;
		}
		// middle stage
		else if (healthPercent > 0.5593f)
		{
			BottleHealthAMeshFilter.gameObject.active = false;
			BottleHealthBMeshFilter.gameObject.active = true;
			BottleHealthCMeshFilter.gameObject.active = true;
			
			healthCNewVertsPositions[3] = vertexPositionCA;
			healthCNewVertsPositions[0] = vertexPositionCB;
			
			healthCMesh.vertices = healthCNewVertsPositions;
			BottleHealthAMeshFilter.gameObject.active = false;
		
			// For healthPercent 0.6, y = (0.6 - 0.5593) / 0.64220554 ≈ 0.063.
			healthBNewVertsPositions[0] = new Vector3(healthBNewVertsPositions[0].x, (healthPercent - 0.5593f)/0.64220554f, healthBNewVertsPositions[0].z);
			healthBNewVertsPositions[1] = new Vector3(healthBNewVertsPositions[1].x, (healthPercent - 0.5593f)/0.64220554f, healthBNewVertsPositions[1].z);

			healthBMesh.vertices = healthBNewVertsPositions;
		}
		
		// lower stage (no need to check as the other option is <= 0.5593f)
		else 
		{
			BottleHealthAMeshFilter.gameObject.active = false;
			BottleHealthBMeshFilter.gameObject.active = false;
			BottleHealthCMeshFilter.gameObject.active = true;
			
			BottleHealthAMeshFilter.gameObject.active = false;
			BottleHealthBMeshFilter.gameObject.active = false;
			
			// Below 0.01 the part is only hidden and its vertices keep their last positions.
			if(healthPercent < 0.01f)
			{
				BottleHealthCMeshFilter.gameObject.active = false;
				
				
			}
			else
			{
				// Here y is the percent alone over the divisor, so healthPercent 0.3 gives 0.3 /
				// 0.6414993 ≈ 0.468.
				healthCNewVertsPositions[3] = new Vector3(healthCNewVertsPositions[3].x, healthPercent/0.6414993f, healthCNewVertsPositions[3].z);
				healthCNewVertsPositions[0] = new Vector3(healthCNewVertsPositions[0].x, healthPercent/0.6414993f, healthCNewVertsPositions[0].z);
				healthCMesh.vertices = healthCNewVertsPositions;
			}
		}	
	}
	#endregion
}
