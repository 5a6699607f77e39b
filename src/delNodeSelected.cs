using UnityEngine;

/// <summary>
/// Called with a ColliderNode's collider when the node gets selected.
/// </summary>
public delegate void delNodeSelected(Collider theCollider);
