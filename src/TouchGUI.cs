/*
 * A mutable holder of position, phase and finger id, mirroring Unity's Touch, so InputGUI.GetTouch
 * can report a real touch or a mouse button in the same form.
 */
using UnityEngine;

public class TouchGUI
{
    private Vector2 iPosition;

    private TouchPhase iTouchPhase;

    private int iFingerID;

    public Vector2 position
    {
        get
        {
            return iPosition;
        }
        set
        {
            iPosition = value;
        }
    }

    public TouchPhase phase
    {
        get
        {
            return iTouchPhase;
        }
        set
        {
            iTouchPhase = value;
        }
    }

    public int fingerId
    {
        get
        {
            return iFingerID;
        }
        set
        {
            iFingerID = value;
        }
    }
}
