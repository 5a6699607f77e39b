/*
 * Keeps a list of AttackerInfo entries, each a transform with accumulated damage, and picks
 * targets from it. Entries are added with Add, their damage grows through AddAggression, and
 * Remove drops them. Target choice goes through GetClosest, GetMostAggressivePlayerIndex and
 * GetMostAggressivePlayerIndexCloseToEnemy, which compare only the first two slots and hand back
 * the other slot when one is marked as crawling. In network games ReArrangeList fixes which slot
 * holds player one, and the static most-aggressive index is shared by every instance so a client
 * can use the value it is told.
 */
using System.Collections;
using UnityEngine;

public class TargetList
{
    /// <summary>
    /// Damage gap above which, in a network game, the shared most-aggressive index is updated;
    /// damages of 150 and 400 differ by 250 and update it.
    /// </summary>
    private const float aggressivenessThreshold = 200f;
    private ArrayList targetList;
    private MainController mainController;
    /// <summary>
    /// Returned by PlayerMaxZCoord when the list is empty; it holds the last computed maximum and
    /// starts at -1000 until one is computed.
    /// </summary>
    private float lastFoundMaxZCoord = -1000f;
    /// <summary>
    /// Static, so every TargetList reads and writes one value; network clients return it instead of
    /// computing their own.
    /// </summary>
    private static int mostAggressivePlayerIndex = 0;
    /// <summary>
    /// Slot of the player marked by SetCrawlingPlayer, or -1 for none.
    /// </summary>
    private int crawlingPlayerIndex = -1;
    private float minDistanceBetweenPlayersTreshold = 2f; // distance 
            // assumed between players if pointers to both players
            // exists in list

    public TargetList()
    {
        targetList = new ArrayList();
    }

    public bool NoneOfThePlayersTransformsAreEqualTo(Transform t)
    {
        // True on an empty list; otherwise it turns false as soon as any entry holds t.
        for (int i1 = 0; i1 < targetList.Count; i1++)
        {
            if (((AttackerInfo)targetList[i1]).Transform == t)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// if both players are close to each other then 
    /// it returns first player
    /// </summary>
    public int GetClosestPlayerIndex(Vector3 originalPoint)
    {
        // Slot 0 also covers the single-entry case, and an empty list gives -1. The threshold is
        // squared to compare against sqrMagnitude, so players 1.5 units apart (2.25 is not above
        // 4) skip the distance test.
        int returnIndex = 0;

        if (targetList.Count > 0)
        {
            if (targetList.Count > 1)
            {
                if ((this[0].position - this[1].position).sqrMagnitude > 
                    minDistanceBetweenPlayersTreshold * minDistanceBetweenPlayersTreshold)
                {
                    // Ties go to slot 1, since only a strictly smaller distance picks slot 0.
                    if ((this[0].position - originalPoint).sqrMagnitude <
                        (this[1].position - originalPoint).sqrMagnitude)
                    {
                        returnIndex = 0;
                    }
                    else
                    {
                        returnIndex = 1;
                    }
                }
            }
        }
        else
        {
            returnIndex = -1;
        }

        return returnIndex;
    }

    public Transform GetClosest(Vector3 originalPoint, bool aliveOnly)
    {
        // With no crawling player, or when crawling players may be chosen, the nearer slot is
        // used. Otherwise the other slot is returned without a distance check, and the indexer
        // yields null if that slot is past the end.
        if (crawlingPlayerIndex == -1 || aliveOnly == false)
        {
            int index = GetClosestPlayerIndex(originalPoint);
            if (index != -1)
            {
                return this[index];
            }
            
            return null;
        }
        else // there's crawling player
        {
            if (crawlingPlayerIndex == 0)
            {
                return this[1];
            }
            else
            {
                return this[0];
            }
        }
    }

    public float DebugGetDamage(int index)
    {
        // Only the upper bound is checked; a missing slot reports -1.
        if (index < targetList.Count)
        {
            return ((AttackerInfo)targetList[index]).Damage;
        }
        else
        {
            return -1f;
        }
    }

    public int GetMostAggressivePlayerIndex()
    {
        // Only a pair of entries is compared; any other count yields 0.
        if (targetList.Count == 2)
        {
            // Network clients skip the comparison and return the shared index last set through
            // SetMostAggressivePlayerForClient or by this method.
            if (Utils.IsNetworkGame && Network.isClient)
            {
                return mostAggressivePlayerIndex;
            }

            // maxDamage starts at slot 0's damage and only a strictly larger slot 1 wins, so equal
            // damage gives 0, while 150 against 400 gives 1.
            float maxDamage = ((AttackerInfo)targetList[0]).Damage;
            float minDamage = Mathf.Min(((AttackerInfo)targetList[0]).Damage, 
                ((AttackerInfo)targetList[1]).Damage);
            int index = 0;
            float d1 = ((AttackerInfo)targetList[1]).Damage;
            if (d1 > maxDamage)
            {
                maxDamage = d1;
                index = 1;
            }

            // The shared index changes only when the gap exceeds the threshold, yet the freshly
            // computed index is returned either way.
            if (Utils.IsNetworkGame && (maxDamage - minDamage > aggressivenessThreshold))
            {
                if (index != mostAggressivePlayerIndex)
                {
                    mostAggressivePlayerIndex = index;
                }
            }

            return index;
        }
        else
        {
            return 0;
        }
    }

    public Transform GetMostAggressivePlayerCloseToEnemy(Vector3 aPosition, float attackDistance)
    {
        // Goes through the bounds-checked indexer, so an index at or past Count yields null.
        return (this[GetMostAggressivePlayerIndexCloseToEnemy(aPosition, attackDistance)]);
    }

    public override string ToString()
    {
        string s = string.Empty;
        for (int i1 = 0; i1 < targetList.Count; i1++)
        {
            s += " " + targetList[i1].ToString();
        }
        return s;
    }

    public int Add(AttackerInfo ai)
    {
        // AttackerInfo overrides no Equals, so Contains matches only the same object; a new
        // AttackerInfo for an already listed transform is still appended. The result is the new
        // slot, or -1 when the object is already present.
        if (!targetList.Contains(ai))
        {
            return targetList.Add(ai);
        }
        else
        {
            return -1;
        }
    }

    public void ReArrangeList()
    {
        // this should be enough to sync both players
        if (targetList.Count == 2 && Utils.IsNetworkGame)
        {
            // MainController is found by tag on first need and cached for later calls.
            if (mainController == null)
            {
                mainController = (MainController)GameObject.FindWithTag("MainController").
                    GetComponent(typeof(MainController));
            }

            // Reverse swaps the two entries when slot 0 on the server, or slot 1 on a client,
            // holds a transform other than player one's.
            if (Network.isServer)
            {
                if (((AttackerInfo)targetList[0]).Transform !=
                    mainController.PlayerOneTransform)
                {
                    targetList.Reverse();
                }
            }
            else
            {
                if (((AttackerInfo)targetList[1]).Transform !=
                     mainController.PlayerOneTransform)
                {
                    targetList.Reverse();
                }
            }
        }
    }

    public int Count
    {
        get { return targetList.Count; }
    }

    public Transform this[int index]
    {
        get
        {
            // Only the upper bound is checked; an index at or past Count returns null.
            if (index < targetList.Count)
            {
                return ((AttackerInfo)targetList[index]).Transform;
            }
            else
            {
                return null;
            }
        }
    }

    public void AddAggression(AttackerInfo ai)
    {
        // Adds the incoming damage to the first entry with the same transform; if none matches,
        // the list is left unchanged.
        for (int i1 = 0; i1 < targetList.Count; i1++)
        {
            AttackerInfo existing = (AttackerInfo)targetList[i1];
            if (existing.Transform == ai.Transform)
            {
                existing.Damage += ai.Damage;
                break;
            }
        }
    }

    public void Remove(Transform t)
    {
        // Removes only the first entry with this transform; the loop stops right after RemoveAt,
        // so shifted entries are never visited.
        for (int i1 = 0; i1 < targetList.Count; i1++)
        {
            AttackerInfo existing = (AttackerInfo)targetList[i1];
            if (existing.Transform == t)
            {
                targetList.RemoveAt(i1);
                break;
            }
        }
    }

    public bool Contains(AttackerInfo ai)
    {
        return targetList.Contains(ai);
    }

    /// <summary>
    /// Get max z coord of the remaining players, is
    /// used in coop mode to open door for players
    /// </summary>
    public float PlayerMaxZCoord()
    {
        if (targetList.Count > 0)
        {
            // Scans every entry for the largest z and caches it, so players at z 3 and 7 give 7,
            // and 7 is still returned once the list empties.
            float maxZPos = ((AttackerInfo)targetList[0]).Transform.position.z;
            for (int i1 = 1; i1 < targetList.Count; i1++)
            {
                AttackerInfo ai1 = ((AttackerInfo)targetList[i1]);
                if (ai1 != null)
                {
                    float zPos = ai1.Transform.position.z;
                    if (zPos > maxZPos)
                    {
                        maxZPos = zPos;
                    }
                }
            }

            lastFoundMaxZCoord = maxZPos;
            return maxZPos;
        }
        else
        {
            return lastFoundMaxZCoord;
        }
    }

    public void AddPlayerFromCrawling()
    {
        // Clearing the marker lets the targeting methods consider both slots again.
        crawlingPlayerIndex = -1;
    }

    /// <summary>
    /// Sets on the client the player which is most aggressive for the server
    /// </summary>
    /// <param name="playerIndex">index of player which is most aggressive for server</param>
    public static void SetMostAggressivePlayerForClient(int playerIndex)
    {
        // Writes the static index shared by all instances; the log looks that index up in
        // AManager's player list.
        mostAggressivePlayerIndex = playerIndex;
        Debug.Log("client is told that the most aggressive player is " +
            AManager.instance.playerList[mostAggressivePlayerIndex].name);
    }

    /// <returns>returns -1 if transform wasn't found</returns>
    public int GetIndexOf(Transform targetToSearch)
    {
        for (int i1 = 0; i1 < targetList.Count; i1++)
        {
            if (((AttackerInfo)targetList[i1]).Transform == targetToSearch)
            {
                return i1;
            }
        }

        return -1;
    }

    public void SetCrawlingPlayer(Transform t)
    {
        // An unlisted transform yields -1, which also means no crawling player.
        crawlingPlayerIndex = GetIndexOf(t);
    }

    public float GetDistanceToMostInSightEnemy(Vector3 playerPosition, 
        Vector3 playerLookingDirection)
    {
        if (targetList.Count > 0)
        {
            // Each entry's direction from the player is normalized and dotted with the looking
            // direction; the largest dot marks the entry nearest the line of sight.
            float biggestDotValue = -1;
            Transform mostInSightEnemy = ((AttackerInfo)targetList[0]).Transform;

            for (int i1 = 0; i1 < targetList.Count; i1++)
            {
                Transform enemyT = ((AttackerInfo)targetList[i1]).Transform;
                Vector3 dirToEnemy = (enemyT.position - playerPosition).normalized;

                float dotOfDir1 = Vector3.Dot(dirToEnemy, playerLookingDirection);

                if (dotOfDir1 > biggestDotValue)
                {
                    mostInSightEnemy = enemyT;
                    biggestDotValue = dotOfDir1;
                }
            }

            // A distance is returned only when the best dot exceeds 0.8, so a dot of 0.9 at 5
            // units returns 5, while a best dot of 0.7 falls through to 100, as an empty list
            // does.
            if (biggestDotValue > 0.8f) // 36 deg
            {
                return (playerPosition - mostInSightEnemy.position).magnitude;
            }
        }

        return 100f; // if there are no targets in a list
        // that means we need to return invalid distance
    }

    public int GetMostAggressivePlayerIndexCloseToEnemy(Vector3 aPosition, float attackDistance)
    {
        // The most aggressive slot is kept if it lies within attackDistance of aPosition;
        // otherwise the nearer slot is used, or 0 when the list is empty.
        if (crawlingPlayerIndex == -1)
        {
            Transform mPlayer = this[GetMostAggressivePlayerIndex()];
            // Squared distances are compared, so an attackDistance of 4 accepts players within 4
            // units.
            if ((mPlayer.position - aPosition).sqrMagnitude <= attackDistance * attackDistance)
            {
                return (GetMostAggressivePlayerIndex());
            }
            else // more aggressive has max Z position, but other player is closer
            {
                int index = GetClosestPlayerIndex(aPosition);
                if (index != -1)
                {
                    return index;
                }

                return 0;
            }
        }
        else
        {
            // With a crawling player the other slot of the pair is returned, with no distance
            // check.
            if (crawlingPlayerIndex == 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }
}
