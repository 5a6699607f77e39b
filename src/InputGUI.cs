/*
 * Static helpers that give touch and mouse input one shape and drive hover highlighting of menu
 * buttons. Screen points are raycast through a camera to find the collider under the pointer.
 * GetTouch reuses one shared TouchGUI, so each call overwrites what earlier callers got. Hover
 * highlighting keeps the previous and current collider between calls, tints text meshes under a
 * newly hovered collider yellow and records them, then turns the recorded meshes white and forgets
 * them when the hover moves or ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputGUI
{
    public static bool inputActivity;

    public static Collider hitCollider;

    private static TouchGUI tch;

    private static Collider buttonToHighlighNext;

    private static Collider lastButtonToHighligh;

    public static Vector3 mousePosition;

    private static List<TextMesh> textMeshesOfTheLastButtonPressed;

    public static Touch touch;

    /// <summary>
    /// Counts real touches; with none, it reports 1 while the left or right mouse button is held or
    /// any key went down this frame, else 0, so mouse and keyboard look like a single touch.
    /// </summary>
    public static int touchCount
    {
        get
        {
            int count;
            int touchCount = Input.touchCount;
            if (touchCount <= 0)
            {
                count = (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.anyKeyDown ? 1 : 0);
            }
            else
            {
                count = touchCount;
            }
            return count;
        }
    }

    static InputGUI()
    {
        inputActivity = false;
        tch = new TouchGUI();
        textMeshesOfTheLastButtonPressed = new List<TextMesh>();
    }

    public static void CheckForInputActivity(Camera currentCamera)
    {
        // Both results are reset on every call, so they only reflect a left click that began this
        // frame; mousePosition is the value UpdateMouseCursorGUITexture last stored, so calling
        // that first in a frame gives the current point.
        inputActivity = false;
        hitCollider = null;
        if (Input.GetMouseButtonDown(0))
        {
            hitCollider = GetHitCollider(mousePosition, currentCamera);
            inputActivity = true;
        }
    }

    /// <summary>
    /// Casts up to 10000 units from the camera through the screen point and returns the first
    /// collider hit, or null when nothing is hit; a Vector3 such as Input.mousePosition loses its z
    /// when passed in.
    /// </summary>
    public static Collider GetHitCollider(Vector2 screenPosition, Camera currentCamera)
    {
        Ray ray = currentCamera.ScreenPointToRay(screenPosition);
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, 10000f))
        {
            return null;
        }
        return hit.collider;
    }

    public static TouchGUI GetTouch(int aID)
    {
        TouchGUI result;
        // With no touch at index aID, mouse button aID is read instead: Began on the press frame,
        // Moved while held, Ended otherwise, with fingerId always 0. For example GetTouch(1) with
        // no touches reads the right mouse button.
        if (Input.touchCount <= aID)
        {
            Vector3 mousePosition = Input.mousePosition;
            tch.position = new Vector2(mousePosition.x, mousePosition.y);
            tch.fingerId = 0;
            tch.phase = TouchPhase.Ended;
            if (Input.GetMouseButtonDown(aID))
            {
                tch.phase = TouchPhase.Began;
            }
            else if (Input.GetMouseButton(aID))
            {
                tch.phase = TouchPhase.Moved;
            }
            result = tch;
        }
        else
        {
            Touch touch = Input.GetTouch(aID);
            tch.position = touch.position;
            tch.phase = touch.phase;
            tch.fingerId = touch.fingerId;
            result = tch;
        }
        return result;
    }

    public static void HandleMouseHoveringEvents(Camera mainMenuCamera, MonoBehaviour aMonoBehavior)
    {
        // The collider found on the previous call becomes the last one, so comparing the two tells
        // whether the pointer entered, left or moved between buttons.
        lastButtonToHighligh = buttonToHighlighNext;
        buttonToHighlighNext = GetHitCollider(Input.mousePosition, mainMenuCamera);
        if (lastButtonToHighligh)
        {
            if (buttonToHighlighNext)
            {
                // Same collider as on the last call: nothing is recoloured, so the yellow tint
                // simply stays.
                if (buttonToHighlighNext != lastButtonToHighligh)
                {
                    InputGUI.SetColorOfCachedTextMeshesTo(Color.white);
                    SetColorOfAllTextMeshesInChildrenTo(buttonToHighlighNext.gameObject, Color.yellow, aMonoBehavior);
                }
            }
            else
            {
                // The pointer left every button, so the recorded meshes go back to white.
                InputGUI.SetColorOfCachedTextMeshesTo(Color.white);
            }
        }
        else if (buttonToHighlighNext)
        {
            SetColorOfAllTextMeshesInChildrenTo(buttonToHighlighNext.gameObject, Color.yellow, aMonoBehavior);
        }
        else
        {
            InputGUI.SetColorOfCachedTextMeshesTo(Color.white);
        }
    }

    /// <summary>
    /// Coroutine that steps the material colour toward aColor over 30 yielded frames in equal
    /// per-channel steps, then sets aColor exactly to absorb float drift; alpha is not stepped but
    /// ends as aColor's alpha. Example: red from 0 to 0.6 rises 0.02 per frame.
    /// </summary>
    private static IEnumerator FadeMaterialColorTo(Material aMaterial, Color aColor)
    {
        Color temp;
        int fadingFrameCount = 30;
        float redSlice = (aColor.r - aMaterial.color.r) / fadingFrameCount;
        float greenSlice = (aColor.g - aMaterial.color.g) / fadingFrameCount;
        float blueSlice = (aColor.b - aMaterial.color.b) / fadingFrameCount;
        temp = aMaterial.color;
        int i = 0;
        while (i < fadingFrameCount)
        {
            temp.r += redSlice;
            temp.g += greenSlice;
            temp.b += blueSlice;
            aMaterial.color = temp;
            Debug.Log(aMaterial.color.ToString());
            yield return null;
            i++;
        }
        aMaterial.color = aColor;
    }

    /// <summary>
    /// Tints every text mesh under the object and records each one once, so a later
    /// SetColorOfCachedTextMeshesTo can turn them back.
    /// </summary>
    public static void SetColorOfAllTextMeshesInChildrenTo(GameObject aGameObject, Color aColor, MonoBehaviour aMonoBehavior)
    {
        TextMesh[] componentsInChildren = aGameObject.GetComponentsInChildren<TextMesh>();
        int i = 0;
        while (i < componentsInChildren.Length)
        {
            TextMesh textMesh = componentsInChildren[i];
            // Reading renderer.material gives this renderer its own material instance, so only
            // this mesh changes colour.
            textMesh.renderer.material.color = aColor;
            if (!textMeshesOfTheLastButtonPressed.Contains(textMesh))
            {
                textMeshesOfTheLastButtonPressed.Add(textMesh);
            }
            i++;
        }
    }

    /// <summary>
    /// Sets every recorded mesh to the colour and then empties the record; entries whose objects
    /// were destroyed compare equal to null through Unity's overloaded operator and are skipped.
    /// </summary>
    private static void SetColorOfCachedTextMeshesTo(Color aColor)
    {
        using (List<TextMesh>.Enumerator enumerator = textMeshesOfTheLastButtonPressed.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                TextMesh current = enumerator.Current;
                if (current == null)
                {
                    continue;
                }
                current.renderer.material.color = aColor;
            }
        }
        textMeshesOfTheLastButtonPressed.Clear();
    }

    /// <summary>
    /// Stores the mouse position clamped to the screen, then places the cursor so its rect starts
    /// 21 pixels left of the point and its top edge sits 5 pixels above it, keeping the current
    /// size. Example: height 32 at y 100 gives rect y 73 and a top edge at 105.
    /// </summary>
    public static void UpdateMouseCursorGUITexture(GUITexture aMouseCursor)
    {
        mousePosition = Input.mousePosition;
        mousePosition.x = Mathf.Clamp(mousePosition.x, 0f, (float)Screen.width);
        mousePosition.y = Mathf.Clamp(mousePosition.y, 0f, (float)Screen.height);
        float width = aMouseCursor.pixelInset.width;
        float height = aMouseCursor.pixelInset.height;
        aMouseCursor.pixelInset = new Rect(mousePosition.x - 21f, mousePosition.y - (height - 5f), width, height);
    }
}
