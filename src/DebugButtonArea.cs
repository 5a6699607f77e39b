/*
 * Each frame copies one of the main controller's debug rectangles into this object's GUITexture
 * pixel inset, so the texture covers the revive button, attack stick or pause button area chosen
 * by guiDebugType.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
class DebugButtonArea : MonoBehaviour
{

    public enum GUIDebugType { ReviveButton, AttackStick, PauseMenu };
 
    public GUIDebugType guiDebugType = GUIDebugType.ReviveButton;
 
    private MainController mainController;
 
    void Awake()
    {
        // An object tagged MainController must exist when Awake runs, or GetComponent is called on
        // null.
        GameObject mainControllerGO = GameObject.FindWithTag("MainController");
        mainController = (MainController)mainControllerGO.GetComponent(typeof(MainController));
    }
 
    // Update is called once per frame
    void Update()
    {
        switch (guiDebugType)
		{
			case GUIDebugType.ReviveButton:
			    guiTexture.pixelInset = mainController.DebugReviveButtonBounds;
			    break;
 
			case GUIDebugType.AttackStick:
			    guiTexture.pixelInset = mainController.DebugAttackStickBounds;
			    break;
			
			case GUIDebugType.PauseMenu:
				guiTexture.pixelInset = mainController.DebugPauseButtonBounds;
			    break;
		}
    }
}
