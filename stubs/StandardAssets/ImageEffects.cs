// Stand-in for Unity's Standard Assets image effects (GlowEffect, GrayscaleEffect, MotionBlur) on the camera.
// They can be switched on and off, and draw nothing.
using UnityEngine;

/// <summary>
/// The camera glow effect.
/// </summary>
public class GlowEffect : MonoBehaviour
{
}

/// <summary>
/// The camera grayscale effect.
/// </summary>
public class GrayscaleEffect : MonoBehaviour
{
}

/// <summary>
/// The camera motion blur effect.
/// </summary>
public class MotionBlur : MonoBehaviour
{
}
