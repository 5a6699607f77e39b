/*
 * At Start, sets the shared material's render queue to queue, which affects every renderer sharing
 * that material.
 */
using UnityEngine;

[RequireComponent (typeof(Renderer))]
[AddComponentMenu ("Effects/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {
    public int queue = 1;

    protected void Start () {
        if (!GetComponent<Renderer>() || !GetComponent<Renderer>().sharedMaterial)
		{
			return;
		}

		GetComponent<Renderer>().sharedMaterial.renderQueue = queue;
    }
}
