using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// HydraulicItem's twin for a turning joint: the value is the local Euler angle on the first enabled
/// axis, clamped to actionLimit and written to the local rotation.
/// </summary>
public class RotationItem : JointItem
{
    public float actionSpeed;

    private void Update()
    {
        if (updateType == UpdateType.Normal)
        {
            Step(actionDirection, Time.deltaTime);
        }
    }

    private void FixedUpdate()
    {
        if (updateType == UpdateType.Fixed)
        {
            Step(actionDirection, Time.fixedDeltaTime);
        }
    }

    public void StepAction(float action)
    {
        Step(action, Time.deltaTime);
    }

    /// <summary>
    /// Moves at actionSpeed degrees per second and ends the action on reaching either limit.
    /// </summary>
    private void Step(float action, float deltaTime)
    {
        if (action == 0)
        {
            return;
        }
        SetCurrentValue(Mathf.Clamp(GetCurrentValue() + actionSpeed * action * deltaTime, actionLimit.x, actionLimit.y));
        if (GetCurrentValue() <= actionLimit.x || GetCurrentValue() >= actionLimit.y)
        {
            EndAction();
        }
    }

    /// <summary>
    /// Angles above 180 read as negative, so limits below zero hold.
    /// </summary>
    public override void Init()
    {
        Vector3 euler = transform.localRotation.eulerAngles;
        actionCurrentValue = new Vector3(Signed(euler.x), Signed(euler.y), Signed(euler.z));
    }

    private float Signed(float angle)
    {
        return angle > 180 ? angle - 360 : angle;
    }

    public override void BeginAction(int direction, Action<GameObject> callBack)
    {
        if (actionTargetTime != 0)
        {
            actionSpeed = (actionLimit.y - actionLimit.x) / actionTargetTime;
        }
        endActionCallBack = callBack;
        actionDirection = direction;
    }

    public override void EndAction()
    {
        actionDirection = 0;
        Action<GameObject> callBack = endActionCallBack;
        endActionCallBack = null;
        if (callBack != null)
        {
            callBack(this.gameObject);
        }
    }

    public override void FreshItem()
    {
        transform.localRotation = Quaternion.Euler(actionCurrentValue);
    }

    public void SetCurrentValue(float targetValue)
    {
        if (xAxis)
        {
            actionCurrentValue.x = targetValue;
        }
        else if (yAxis)
        {
            actionCurrentValue.y = targetValue;
        }
        else
        {
            actionCurrentValue.z = targetValue;
        }
        FreshItem();
    }

    public void SetPercentValue(int percent)
    {
        SetCurrentValue((actionLimit.y - actionLimit.x) * Mathf.Clamp(percent, 0, 100) / 100 + actionLimit.x);
    }
}
