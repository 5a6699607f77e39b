/*
 * Empty component registered under a custom Add Component menu path.
 */
using UnityEngine;

[AddComponentMenu("Third Person Props/Fallout Death")]
public class FalloutDeath : MonoBehaviour { }
