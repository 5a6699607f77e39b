/*
 * On Start, animations play once by default, but the pulse clip loops.
 */
using UnityEngine;

public class LevelBadge: MonoBehaviour {
	
	void Start() {
		animation.wrapMode = WrapMode.Once;
		animation["pulse"].wrapMode = WrapMode.Loop;
	}
	
}
