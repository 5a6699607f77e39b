/*
 * Drives an excavator through its waypoints in order with a CharacterController while scrolling
 * the track texture. On reaching the second waypoint it sends heavy damage to up to three road
 * blocks. After the last waypoint it enables the ExcavatorBoss behaviour and disables itself.
 */
using System;
using UnityEngine;

public class ExcavatorBossCutScene : MonoBehaviour
{
    public Transform excavatorTracks;
    public AudioClip soundEngineMove;
    public ExcavatorBoss excavatorBossBehaviour;
    public Transform[] waypoints;
    public float moveSpeed = 4.1f;
    public float tracksSpeedMultiplier = -0.10f;
    public float damping = 0.1f;
    public float rotationDamping = 2.0f;
    public float waypointRadius = 1f;
    public Transform roadBlocksExplode1;
    public Transform roadBlocksExplode2;
    public Transform roadBlocksExplode3;

    Vector3 targetHeading;
    int targetwaypoint = 0;
    Transform xform;
    CharacterController excavatorController;

    void Awake()
    {
        excavatorController = (CharacterController)GetComponent("CharacterController");
    }

    void Start()
    {
        Utils.PlayLoopingSound(audio, soundEngineMove);

        xform = transform;

        // Start runs before the first Update, so disabling here keeps Update from indexing an
        // empty waypoint array.
        if (waypoints.Length <= 0)
        {
            Debug.Log("No waypoints on " + name);
            enabled = false;
        }

        targetwaypoint = 0;
    }

    void Update()
    {
        // The texture offset grows with time and moveSpeed, so the tracks appear to roll at a rate
        // tied to the driving speed.
        excavatorTracks.renderer.material.SetTextureOffset("_MainTex", new Vector2(0, Time.time * tracksSpeedMultiplier * moveSpeed));

        // Movement
        targetHeading = waypoints[targetwaypoint].position - xform.position;
        targetHeading.Normalize();

        excavatorController.Move(targetHeading * moveSpeed * Time.deltaTime);
        Quaternion rotation = Quaternion.LookRotation(waypoints[targetwaypoint].position - xform.position);
        // Slerp by deltaTime times rotationDamping turns the excavator gradually instead of
        // snapping toward the waypoint.
        xform.rotation = Quaternion.Slerp(xform.rotation, rotation, Time.deltaTime * rotationDamping);

        // Check if reached waypoint
        if ((xform.position - waypoints[targetwaypoint].position).sqrMagnitude <= waypointRadius * waypointRadius)
        {
            targetwaypoint++;

            if (targetwaypoint >= waypoints.Length)
            {
                excavatorBossBehaviour.enabled = true;
                enabled = false;
                moveSpeed = 0f;
            }
            else if (targetwaypoint == 2)
            {
                AttackerInfo ai = new AttackerInfo(transform);
                ai.Damage = 5000;
                if (roadBlocksExplode1)
                    roadBlocksExplode1.SendMessage("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);

                if (roadBlocksExplode2)
                    roadBlocksExplode2.SendMessage("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);

                if (roadBlocksExplode3)
                    roadBlocksExplode3.SendMessage("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws a line between each pair of consecutive waypoints, starting from the second one.
        for (int i = 0; i < waypoints.Length; i++)
        {
            Vector3 currentNode = waypoints[i].position;

            if (i > 0)
            {
                Vector3 previousNode = waypoints[i - 1].position;
                Gizmos.DrawLine(previousNode, currentNode);
            }
        }
    }
}
