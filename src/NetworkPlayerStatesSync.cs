/*
 * Carries one player's state over a Unity network view: the owning side writes position, planar
 * movement and looking directions and the shooting flag, and the remote copy reads them into
 * fields and a timestamped buffer of up to 20 states, newest first. Update then pushes the
 * received values into the PlayerController each frame, snapping or lerping the position and
 * blending directions from the two newest buffered states. OnNetworkInstantiate disables the
 * component on the owner, so Update runs only on remote copies.
 */
using UnityEngine;

public class NetworkPlayerStatesSync : MonoBehaviour
{
    private Vector3 position;

    private Vector3 movementDirection;

    private Vector3 lookingDirection;

    private bool isShooting;

    public static int othersRandomUsages;

    private PlayerController pc;

    /// <summary>
    /// Received states with index 0 the newest; m_TimestampCount says how many leading slots hold
    /// valid states, capped at 20.
    /// </summary>
    private NetworkState[] m_BufferedState;

    public bool lerpTowardsPosition;

    private int m_TimestampCount;

    public NetworkPlayerStatesSync()
    {
        m_BufferedState = new NetworkState[20];
    }

    /// <summary>
    /// Returns the stored direction when fewer than two states are buffered; otherwise lerps from
    /// the newest toward the previous buffered state by the frame time, so statesBack is never read.
    /// </summary>
    private Vector3 AverageLookingDirection(int statesBack)
    {
        Vector3 result;
        if (m_TimestampCount <= 1)
        {
            result = lookingDirection;
        }
        else
        {
            result = Vector3.Lerp(m_BufferedState[0].lookingDirection, m_BufferedState[1].lookingDirection, Time.deltaTime);
        }
        return result;
    }

    /// <summary>
    /// Same rule as AverageLookingDirection; with t = Time.deltaTime, about 0.016 at 60 fps, the
    /// result stays close to the newest buffered direction.
    /// </summary>
    private Vector3 AverageMovingDirection(int statesBack)
    {
        Vector3 result;
        if (m_TimestampCount <= 1)
        {
            result = movementDirection;
        }
        else
        {
            result = Vector3.Lerp(m_BufferedState[0].movementDirection, m_BufferedState[1].movementDirection, Time.deltaTime);
        }
        return result;
    }

    private void Awake()
    {
        // Every other method dereferences pc, so the controller must sit on the same object.
        pc = (PlayerController)gameObject.GetComponent(typeof(PlayerController));
        m_TimestampCount = 0;
    }

    private void OnNetworkInstantiate(NetworkMessageInfo msg)
    {
        // The owner keeps this disabled so Update never overwrites its own controller; the remote
        // copy is renamed with a marker suffix.
        if (networkView.isMine)
        {
            enabled = false;
        }
        else
        {
            name += "(Remote++)";
            enabled = true;
        }
    }

    private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        // Reading branch: the locals are preloaded from the controller and zeroes, then Serialize
        // on a reading stream replaces them with the sender's values, so the field order must
        // match the writing branch.
        if (!stream.isWriting)
        {
            position = pc.Position;
            movementDirection = Vector3.zero;
            lookingDirection = Vector3.zero;
            isShooting = pc.Shooting;
            stream.Serialize(ref position);
            stream.Serialize(ref movementDirection);
            stream.Serialize(ref lookingDirection);
            stream.Serialize(ref isShooting);
            // The first state is buffered, and after it only one newer than the newest.
            if (m_TimestampCount == 0 || info.timestamp > m_BufferedState[0].timestamp)
            {
                NetworkState newState = new NetworkState()
                {
                    timestamp = info.timestamp,
                    position = position,
                    movementDirection = movementDirection,
                    lookingDirection = lookingDirection,
                    isShooting = isShooting
                };
                // Shifts older states one slot back, starting from the oldest; a full buffer of 20
                // drops its oldest.
                for (int i = Mathf.Min(m_TimestampCount, m_BufferedState.Length - 1); i >= 1; i--)
                {
                    m_BufferedState[i] = m_BufferedState[i - 1];
                }
                // Example: with 3 states the loop moves slots 2, 1 and 0 into 3, 2 and 1, the new
                // state lands in 0 and the count becomes 4.
                m_BufferedState[0] = newState;
                m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
            }
        }
        else
        {
            // Writing branch: z is zeroed on both directions so only their x and y go out, in the
            // same order the reading branch expects.
            position = pc.Position;
            movementDirection = new Vector3(pc.MovementDirection.x, pc.MovementDirection.y, 0f);
            lookingDirection = new Vector3(pc.LookingDirection.x, pc.LookingDirection.y, 0f);
            isShooting = pc.Shooting;
            stream.Serialize(ref position);
            stream.Serialize(ref movementDirection);
            stream.Serialize(ref lookingDirection);
            stream.Serialize(ref isShooting);
        }
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        // Lerping by deltaTime closes only a fraction of the gap per frame, about 1/60 at 60 fps,
        // so the position eases in rather than snapping.
        if (!lerpTowardsPosition)
        {
            pc.Position = position;
        }
        else
        {
            pc.Position = Vector3.Lerp(pc.Position, position, deltaTime);
        }
        pc.MovementDirection = AverageMovingDirection(20);
        pc.LookingDirection = AverageLookingDirection(20);
        // The latest received flag is re-applied every frame.
        if (!isShooting)
        {
            pc.StopShooting();
        }
        else
        {
            pc.StartShooting();
        }
    }
}
