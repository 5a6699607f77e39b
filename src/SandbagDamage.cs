/*
 * Forwards each hit on one sandbag piece to its SandbagCenter and flashes the piece's material red
 * for 0.1 seconds, then restores the color read in Start.
 */
using UnityEngine;
using System.Collections;

public class SandbagDamage :MonoBehaviour {
	public SandbagCenter sandbagCenter;
	public MeshRenderer sandbagMeshRenderer;
	private Color originalColor;
	
	// Use this for initialization
	void Start () {
		if( sandbagMeshRenderer )
		{
			originalColor = sandbagMeshRenderer.renderer.material.color;
		}
	}
	
	void ApplyDamage (AttackerInfo ai)
	{
		float damage = ai.Damage;
		StartCoroutine(SwitchColorDamage());
		if( sandbagCenter )
		{
			sandbagCenter.AddDamage( damage );
		}
	}
	
	private IEnumerator SwitchColorDamage()
	{
		if(sandbagMeshRenderer)
		{
			sandbagMeshRenderer.renderer.material.SetColor("_Color", Color.red);
			yield return new WaitForSeconds(0.1f);
			sandbagMeshRenderer.renderer.material.SetColor("_Color", originalColor);
		}
	}
}
