using UnityEngine;

/// <summary>
/// Called with a ColliderNode's collider when the node gets de-selected.
/// </summary>
public delegate void delNodeUnselected(Collider theCollider);
