/*
 * Flashes the renderer's material color red for 0.1 seconds on each call to
 * SwitchEmissiveColorMethod, then restores the color read in Start; overlapping calls each restore
 * that same color.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Material))]

public class SwitchEmissiveColor : MonoBehaviour {
	
	Color originalColor;
	
	// Use this for initialization
	void Start ()
	{
		originalColor = renderer.material.GetColor ("_Color");
	}
	
	public void SwitchEmissiveColorMethod()
	{
		StartCoroutine (SwitchColorDamage ());
	}
	
	IEnumerator SwitchColorDamage()
	{
		renderer.material.SetColor("_Color", Color.red);
		yield return new WaitForSeconds (0.1f);
		renderer.material.SetColor("_Color", originalColor);
	}	
}
