/*
 * Each frame, steps a HydraulicItem and/or a RotationItem one frame-step toward
 * targetPercentValue, comparing it with the item's truncated integer percent, and keeps isInAction
 * true while the two differ. SetTargetValue changes the goal and can optionally jump there at
 * once, while SetSpeedByTime sets how long a full sweep takes.
 */
using UnityEngine;

public class JointItemTargetPercentControl : MonoBehaviour
{
    public int targetPercentValue;
    public int currentPercentValue;

    public HydraulicItem hydraulicItem;
    public RotationItem rotationItem;

    public bool isInAction;

    /// <summary>
    /// Editor setup picks up whichever joint components sit on this GameObject; either one may be
    /// missing.
    /// </summary>
    private void Reset()
    {
        hydraulicItem = this.gameObject.GetComponent<HydraulicItem>();
        rotationItem = this.gameObject.GetComponent<RotationItem>();
    }

    private void Update()
    {
        if (hydraulicItem != null)
        {
            // Movement stops once the truncated percent matches, e.g. for a target of 40 with
            // limits (0, 2), a value of 0.79 reads 39 and steps up, while 0.8 reads 40 and stops.
            currentPercentValue = hydraulicItem.GetCurrentValuePercent();
            if (targetPercentValue != currentPercentValue)
            {
                if (targetPercentValue > currentPercentValue)
                {
                    // Passes the direction straight to StepAction; the item's actionDirection is
                    // left unchanged.
                    hydraulicItem.StepAction(1);
                }
                else if (targetPercentValue < currentPercentValue)
                {
                    hydraulicItem.StepAction(-1);
                }
                isInAction = true;
            }
            else
            {
                isInAction = false;
            }
        }

        // When both items are set, the rotation item's percent and state overwrite the hydraulic
        // item's in currentPercentValue and isInAction.
        if (rotationItem != null)
        {
            currentPercentValue = rotationItem.GetCurrentValuePercent();
            if (targetPercentValue != currentPercentValue)
            {
                if (targetPercentValue > currentPercentValue)
                {
                    rotationItem.StepAction(1f);
                }
                else if (targetPercentValue < currentPercentValue)
                {
                    rotationItem.StepAction(-1f);
                }
                isInAction = true;
            }
            else
            {
                isInAction = false;
            }
        }
    }

    public void SetTargetValue(int targetValue,bool immediately = false)
    {
        targetPercentValue = targetValue;
        if (immediately)
        {
            if (hydraulicItem != null)
            {
                hydraulicItem.SetPercentValue(targetValue);
            }

            if (rotationItem != null)
            {
                rotationItem.SetPercentValue(targetValue);
            }
        }
    }

    /// <summary>
    /// The speed is made positive whatever the order of the limits, e.g. limits (0, 3) and a time
    /// of 2 give 1.5 units per second.
    /// </summary>
    public void SetSpeedByTime(float time)
    {
        if (hydraulicItem != null)
        {
            hydraulicItem.actionTargetTime = time;
            hydraulicItem.actionSpeed = Mathf.Abs(((hydraulicItem.actionLimit.y - hydraulicItem.actionLimit.x) / hydraulicItem.actionTargetTime));

        }

        if (rotationItem != null)
        {
            rotationItem.actionTargetTime = time;
            rotationItem.actionSpeed = Mathf.Abs(((rotationItem.actionLimit.y - rotationItem.actionLimit.x) / rotationItem.actionTargetTime));
        }
    }
}
