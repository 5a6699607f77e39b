/*
 * Collectible that flies in an arc to a player, started either by that player entering its trigger
 * or by GoToPlayer. It then plays a pickup sound, credits its value through AManager.BootyAdd and
 * deactivates itself along with its children.
 */
using System.Collections;
using UnityEngine;

public class Booty : BaseTrigger
{
    public AudioClip soundPickup;

    private Transform xForm;
    private bool goingToPlayer;
    private int bootyValue = 10;

    public float pickupMoveTime = 2.0f;
    
    private void Awake()
    {
        xForm = transform;
        
        triggerCOOPType = TriggerType.OnePlayer;
    }
    
    #region Interface Implementations
    public void SetBootyValue(int bootyValuePoints)
    {
        bootyValue = bootyValuePoints;
    }

    public void GoToPlayer(Transform playerXForm)
    {
        StartCoroutine(JumpToPlayer(playerXForm));
    }
    #endregion
    
    #region Main
    private IEnumerator JumpToPlayer(Transform playerXForm)
    {
        // Stays set during the flight so that TriggerEntered cannot start a second flight
        // meanwhile.
        goingToPlayer = true;
        // Arc height is a sixth of the starting distance, so an item 12 units away gets a peak
        // lift of 2.
        float trajectoryHeight = (xForm.position - playerXForm.position).magnitude / 6.0f;
        Vector3 currentPos = xForm.position;
        
        float timer = pickupMoveTime; 
        
        while ((playerXForm.position - xForm.position).sqrMagnitude > 0.1f)
        {
            // update positions
            timer -= Time.deltaTime * 4;
            // The timer drops four times faster than real time, so with pickupMoveTime 2 the ratio
            // falls from 1 to 0 in half a second, pulling the position onto the player's, which is
            // re-read every frame.
            currentPos = Vector3.Lerp(playerXForm.position,
                currentPos, timer / pickupMoveTime);
            
            currentPos.y += trajectoryHeight * Mathf.Sin(timer / pickupMoveTime * Mathf.PI);
            if (currentPos.y < 0.007f)
            {
                currentPos.y = 0.007f;
            }
            
            xForm.position = currentPos;

            yield return null;
        }
        
        Utils.PlayClipAtPoint(soundPickup, xForm.position);
        AManager.instance.BootyAdd(bootyValue);
        
        goingToPlayer = false;

        gameObject.SetActiveRecursively(false);
        
    }
    
    protected override void TriggerEntered()
    {
        if (!goingToPlayer && gameObject.active)
        {
            if (ActivatedByPlayerOne)
            {
                StartCoroutine(JumpToPlayer(
                    playerOneCollider.transform));
            }
            else if (ActivatedByPlayerTwo)
            {
                StartCoroutine(JumpToPlayer(
                    playerTwoCollider.transform));
            }
        }
    }
    #endregion
}
