/*
 * Opens a pair of doors when any collider on the trigger mask is within triggerRadius of this
 * object, and closes them when none is. Each frame the sphere test is compared with the previous
 * result, and a change starts movement. The doors then slide along local x at moveAmount/moveTime
 * units per second until they are clamped at the open or the closed position.
 */
using UnityEngine;

public class SlidingDoor : MonoBehaviour
{
    [SerializeField]
    private LayerMask triggerMask;

    [SerializeField]
    private float triggerRadius;

    [SerializeField]
    private Transform rightDoor;

    [SerializeField]
    private Transform leftDoor;

    [SerializeField]
    private float moveAmount;

    [SerializeField]
    private float moveTime;

    private bool isTriggered = false;

    private bool isMoving = false;

    /// <summary>
    /// Closed x positions captured in Start; the open positions are rPos - moveAmount and lPos +
    /// moveAmount.
    /// </summary>
    private float rPos;

    private float lPos;

    void Start()
    {
        rPos = rightDoor.localPosition.x;
        lPos = leftDoor.localPosition.x;
    }

    void Update()
    {
        bool wasTriggered = isTriggered;
        isTriggered = Physics.CheckSphere(transform.position, triggerRadius, triggerMask);

        if (wasTriggered != isTriggered)
        {
            isMoving = true;
        }


        if (isMoving) 
        {
            if (isTriggered)
            {
                // Max and Min clamp the step so that each door lands exactly on its target, which
                // lets the equality test end the motion. Example: moveAmount 1 and moveTime 0.5
                // give 2 units per second, opening in 0.5 s.
                rightDoor.localPosition = new Vector3(Mathf.Max(rightDoor.localPosition.x - Time.deltaTime * moveAmount / moveTime, rPos - moveAmount),
                    rightDoor.localPosition.y,
                    rightDoor.localPosition.z);

                leftDoor.localPosition = new Vector3(Mathf.Min(leftDoor.localPosition.x + Time.deltaTime * moveAmount / moveTime, lPos + moveAmount),
                    leftDoor.localPosition.y,
                    leftDoor.localPosition.z);

                // Only the left door is tested; both doors move by the same step each frame.
                if (leftDoor.localPosition.x == lPos + moveAmount)
                {
                    isMoving = false;
                }
            }
            else
            {
                rightDoor.localPosition = new Vector3(Mathf.Min(rightDoor.localPosition.x + Time.deltaTime * moveAmount / moveTime, rPos),
                    rightDoor.localPosition.y,
                    rightDoor.localPosition.z);

                leftDoor.localPosition = new Vector3(Mathf.Max(leftDoor.localPosition.x - Time.deltaTime * moveAmount / moveTime, lPos),
                    leftDoor.localPosition.y,
                    leftDoor.localPosition.z);

                if (leftDoor.localPosition.x == lPos)
                {
                    isMoving = false;
                }
            }
        }
    }
}
