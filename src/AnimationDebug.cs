/*
 * Shows the name and weight of the target's heaviest animation state; each state beating the
 * running maximum draws into the same rectangle, so the heaviest ends on top.
 */
using UnityEngine;

public class AnimationDebug : MonoBehaviour
{
    public Animation animationTarget;

    void OnGUI()
    {
        GUI.skin.font = null;

        float max = 0;
        foreach (AnimationState animState in animationTarget)
        {
            if (animState.weight > max)
            {
                max = animState.weight;
                GUI.Label(new Rect(10.0f, 70.0f, 400.0f, 60.0f), "Animation: " + animState.name + "  * weight " + animState.weight);
            }
        }
    }
}
