/*
 * Stretches and aims a scaled transform from itemRoot toward targetConnect. On a timer of
 * actionTargetTime seconds, it measures the distance, divides it by unitLenght to get the scale on
 * the selected axis, and turns that axis toward the target. It refreshes only while at least one
 * RotationItem in targetRotationItem reports a non-zero actionDirection, and because its
 * BeginAction and EndAction do nothing, any callback passed to it is not used.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class LineItem : JointItem
{
    public Transform itemRoot;
    public Transform targetConnect;
    public float unitLenght;
    public float freshLeftTime;
    public RotationItem[] targetRotationItem;

    private void Reset()
    {
        itemRoot = this.transform;
    }

    private void Start()
    {
        // Starting at 0 makes the first timed tick refresh immediately.
        freshLeftTime = 0;
    }

    private void Update()
    {
        if(updateType == UpdateType.Normal)
        {
            freshLeftTime -= Time.deltaTime;
            if(freshLeftTime < 0)
            {
                // The timer restarts from actionTargetTime, e.g. 0.1 refreshes about ten times a
                // second and 0 refreshes every frame.
                freshLeftTime = actionTargetTime;
                FreshItem();
            }
        }
    }

    private void FixedUpdate()
    {
        if(updateType == UpdateType.Fixed)
        {
            freshLeftTime -= Time.fixedDeltaTime;
            if (freshLeftTime < 0)
            {
                freshLeftTime = actionTargetTime;
                FreshItem();
            }
        }
    }

    public override void FreshItem()
    {
        if (CheckTargetRotation())
        {
            if (xAxis)
            {
                // Example: a target 3 units away with unitLenght 0.5 gives a scale of 6 on this
                // axis; a negative actionDirection turns the axis away from the target.
                actionCurrentValue.x = (targetConnect.position - itemRoot.position).magnitude / unitLenght;
                itemRoot.right = (targetConnect.position - itemRoot.position) * actionDirection;
            }
            else if (yAxis)
            {
                actionCurrentValue.y = (targetConnect.position - itemRoot.position).magnitude / unitLenght;
                itemRoot.up = (targetConnect.position - itemRoot.position) * actionDirection;
            }
            else if (zAxis)
            {
                actionCurrentValue.z = (targetConnect.position - itemRoot.position).magnitude / unitLenght;
                itemRoot.forward = (targetConnect.position - itemRoot.position) * actionDirection;
            }
            // The other two scale components come from Init, which copies the current local scale.
            itemRoot.localScale = actionCurrentValue;
        }
    }

    public bool CheckTargetRotation()
    {
        bool result = false;
        for (int i = 0; i < targetRotationItem.Length; i++)
        {
            if(targetRotationItem[i].actionDirection != 0)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public override void Init()
    {
        actionCurrentValue = itemRoot.localScale;
    }

    public override void BeginAction(int direction, Action<GameObject> callBack)
    {
      
    }

    public override void EndAction()
    {
       
    }
}
