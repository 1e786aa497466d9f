/*
 * Moves mechanical joints in two ways. A sliding item with no itemSupportRotationTarget steps
 * actionCurrentValue along one axis between the actionLimit bounds and writes it to its root's
 * local position. On reaching a bound, EndAction records the item in its own finish list, and the
 * callback given to BeginAction fires once the item and every sub joint it started have reported.
 * An item linked to rotation items instead re-aims its root and target transforms whenever one of
 * their values changes, then refreshes connectedItems after itself. JointItemConfigure pushes
 * limits, time and a signed direction into any JointItem before starting it, and Init should run
 * before stepping so the value starts from the root's current pose.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An inspector entry that configures and starts one joint; BeginAction writes targetLimit and
/// targetTime into the item first, so the item's own BeginAction derives its speed from these
/// values.
/// </summary>
[Serializable]
public class JointItemConfigure
{
    public JointItem item;
    public Vector2 targetLimit;
    public int targetDirection = 1;
    public float targetTime = 1;

    /// <summary>
    /// The final direction is targetDirection times the parent's, e.g. targetDirection -1 under a
    /// parent moving at -1 gives +1; a parentDirection of 0, which is also the default, counts as
    /// 1, so the entry's own sign is used.
    /// </summary>
    public void BeginAction(Action<GameObject> callBack,int parentDirection = 0)
    {
        item.actionLimit = targetLimit;
        item.actionTargetTime = targetTime;

        if (parentDirection == 0)
        {
            parentDirection = 1;
        }
        item.BeginAction(targetDirection * parentDirection, callBack);
    }
}

/// <summary>
/// Chooses how a rotation-linked HydraulicItem re-aims in FreshItem: Plane uses TowardPlane and
/// Word3D uses TowardWord3D.
/// </summary>
public enum HydraulicType:int
{
    Plane = 0,
    Word3D,
}

/// <summary>
/// Shared state for joints driven by sequences and percent controls. Only one axis is used: every
/// axis check tests xAxis, then yAxis, then zAxis, and the first true flag wins.
/// </summary>
public abstract class JointItem:MonoBehaviour
{
    public float actionTargetTime;
    /// <summary>
    /// The sign of motion: with a positive actionSpeed, positive moves toward actionLimit.y and
    /// negative toward actionLimit.x, while 0 leaves a sliding item still.
    /// </summary>
    public int actionDirection;
    /// <summary>
    /// For sliding items this mirrors the root's local position; for Word3D rotation-linked items
    /// it holds the root's local Euler angles instead.
    /// </summary>
    public Vector3 actionCurrentValue;
    /// <summary>
    /// Lower and upper bounds (x, y) on the selected axis; GetCurrentValuePercent maps x to 0 and y
    /// to 100.
    /// </summary>
    public Vector2 actionLimit;
    public bool xAxis;
    public bool yAxis;
    public bool zAxis;
    public UpdateType updateType;
    public Action<GameObject> endActionCallBack;
    public abstract void Init();
    public abstract void BeginAction(int direction, Action<GameObject> callBack);
    public abstract void EndAction();
    public abstract void FreshItem();

    /// <summary>
    /// Reads the selected component, falling back to z when neither xAxis nor yAxis is set.
    /// </summary>
    public float GetCurrentValue()
    {
        if (xAxis)
        {
            return actionCurrentValue.x;
        }else if (yAxis)
        {
            return actionCurrentValue.y;
        }
        else
        {
            return actionCurrentValue.z;
        }
    }

    /// <summary>
    /// 当前位置百分比
    /// </summary>
    /// <returns></returns>
    public int GetCurrentValuePercent()
    {
        // Truncates rather than rounds after clamping to 0..1, e.g. limits (1, 3) and a value of
        // 2.49 give 0.745, reported as 74; values outside the limits report 0 or 100.
        return (int)(Mathf.Clamp01((GetCurrentValue() - actionLimit.x) / (actionLimit.y - actionLimit.x)) * 100);
    }
}

public class HydraulicItem : JointItem
{
    public Transform itemSupportRoot;
    public Transform itemSupportTarget;
    public HydraulicType hydraulicType;
    public Vector3 targetNormal;
    public float angleOffset;
    public float angleSignOffset;

    /// <summary>
    /// Tuning for GetAngleOffset: corrections wider than useLerpAngleOffset degrees are lerped
    /// down, and smaller ones are clamped to ten times word3dRotationMaxAngleDeltaOffset.
    /// </summary>
    public float word3dRotationMaxAngleDeltaOffset = 2.5f;
    public float useLerpAngleOffset = 5f;
    public float useLerpAngleOffsetLerpSpeed = 40;
    public RotationItem[] itemSupportRotationTarget;
    /// <summary>
    /// The last value read from each rotation target, indexed like itemSupportRotationTarget; it
    /// must be at least as long, since FreshItemSupportRotationCurrentValue indexes both arrays
    /// together.
    /// </summary>
    public float[] itemSupportRotationTargetCurrentValue;
    /// <summary>
    /// Units per second along the selected axis; BeginAction sets it so that a full sweep from one
    /// limit to the other takes actionTargetTime seconds.
    /// </summary>
    public float actionSpeed;
    public bool rotationAdjust;
    /// <summary>
    /// An extra twist in degrees about the aimed axis, which TowardPlane applies to both transforms
    /// after aiming.
    /// </summary>
    public float rotationAdjustValue;

    public List<JointItemConfigure> subJointItem;
    /// <summary>
    /// Finish reports for the current action: sub joints add themselves through FinishItem, and
    /// this item adds its own GameObject in EndAction.
    /// </summary>
    public List<GameObject> subJointItemFinishGameObject = new List<GameObject>();
    public JointItem[] connectedItems;//用于render 先后顺序

    /// <summary>
    /// Editor setup: the root is this transform, and the target is a sibling whose name swaps
    /// "Root" for "Target", e.g. ArmRoot looks for ArmTarget; the target is left unassigned when
    /// the object has no parent.
    /// </summary>
    private void Reset()
    {
        itemSupportRoot = this.transform;

        if (this.transform.parent != null)
        {
            itemSupportTarget = this.transform.parent.Find(this.name.Replace("Root", "Target"));
        }
      
    }

    private void Start()
    {
        // A Word3D item linked to rotations accumulates Euler angles in TowardWord3D, so its
        // starting value is the current local rotation rather than a position.
        if(itemSupportRotationTarget.Length > 0 && hydraulicType == HydraulicType.Word3D)
        {
            actionCurrentValue = this.transform.localRotation.eulerAngles;
        }
    }

    private void Update()
    {
        // Only one of Update or FixedUpdate acts, chosen by updateType; a rotation-linked item
        // never steps and only follows its rotation targets.
        if(updateType == UpdateType.Normal)
        {
            if (itemSupportRotationTarget.Length > 0)
            {
                FreshItem();
                return;
            }
            StepAction(actionDirection);
        }
    }

    private void FixedUpdate()
    {
        if (updateType == UpdateType.Fixed)
        {
            if (itemSupportRotationTarget.Length > 0)
            {
                FreshItem();
                return;
            }
            StepActionFixed(actionDirection);
        }
    }

    [ContextMenu("FreshItem")]
    public override void FreshItem()
    {
        if(itemSupportRotationTarget.Length < 1)
        {
            return;
        }
        
        
        // Re-aiming happens only after a rotation target's value has changed since the last check,
        // so a still rig makes no transform writes, and connected items are refreshed only then,
        // after this one.
        if (FreshItemSupportRotationCurrentValue())
        {
            if(hydraulicType == HydraulicType.Plane)
            {
                TowardPlane();
            }else if(hydraulicType == HydraulicType.Word3D)
            {
                TowardWord3D();
            }

            for (int i = 0; i < connectedItems.Length; i++)
            {
                connectedItems[i].FreshItem();
            }
        }
    }

    /// <summary>
    /// 如果有改变，说明旋转物件发生改变了
    /// </summary>
    /// <returns></returns>
    public bool FreshItemSupportRotationCurrentValue()
    { 
        bool result = false;

        for (int i = 0; i < itemSupportRotationTarget.Length; i++)
        {
            // Compares exactly and stores the new value, so the next call returns false until a
            // target moves again; the result is true if any one target changed, and every changed
            // entry is updated in the same pass.
            if  (itemSupportRotationTargetCurrentValue[i] != itemSupportRotationTarget[i].GetCurrentValue())
            {
                itemSupportRotationTargetCurrentValue[i] = itemSupportRotationTarget[i].GetCurrentValue();
                result = true;
            }
        }
        return result;
    }

    private void TowardPlane()
    {
        // A unit direction from root to target, flipped when actionDirection is negative.
        targetNormal = ((itemSupportTarget.position - itemSupportRoot.position) * actionDirection).normalized;
      
        if (xAxis)
        {
            // The target's axis is aimed first and the root copies it, so both transforms share
            // one axis direction; the optional twist then rotates each about that axis in local
            // space.
            itemSupportTarget.right = targetNormal;
            itemSupportRoot.right = itemSupportTarget.right;

            if (rotationAdjust)
            {
                itemSupportTarget.Rotate(Vector3.right * rotationAdjustValue, Space.Self);
                itemSupportRoot.Rotate(Vector3.right * rotationAdjustValue, Space.Self);
            }
        }
        else if (yAxis)
        {

            itemSupportTarget.up = targetNormal;
            itemSupportRoot.up = itemSupportTarget.up;

            if (rotationAdjust)
            {
                itemSupportTarget.Rotate(Vector3.up * rotationAdjustValue, Space.Self);
                itemSupportRoot.Rotate(Vector3.up * rotationAdjustValue, Space.Self);
            }
        }
        else if (zAxis)
        {
            itemSupportTarget.forward = targetNormal;
            itemSupportRoot.forward = itemSupportTarget.forward;

            if (rotationAdjust)
            {
                itemSupportTarget.Rotate(Vector3.forward * rotationAdjustValue, Space.Self);
                itemSupportRoot.Rotate(Vector3.forward * rotationAdjustValue, Space.Self);
            }
        }
    }

    /// <summary>
    /// Word3D aiming works incrementally. It measures the angle between the root's chosen axis and
    /// the target-to-root direction, signs it by which side of a second axis that direction lies
    /// on, shrinks it with GetAngleOffset, adds it to one Euler component, applies the result as
    /// the root's local rotation and copies the world rotation to the target. Each branch runs this
    /// correction twice per call.
    /// </summary>
    private void TowardWord3D()
    {
        if (xAxis)
        {
            targetNormal = ((itemSupportRoot.position - itemSupportTarget.position) * actionDirection).normalized;
            angleOffset = Vector3.Angle(itemSupportRoot.right, targetNormal);

            angleSignOffset = Vector3.Angle(itemSupportRoot.up, targetNormal);

            // Vector3.Angle returns unsigned values from 0 to 180; an angle under 90 to the root's
            // up axis means the direction leans toward up, and the correction is made negative.
            if (angleSignOffset < 90f)
            {
                angleOffset *= -1;
            }
            angleOffset =GetAngleOffset();
            // In the x and y branches the correction accumulates in the Euler z component.
            actionCurrentValue.z += angleOffset;

            itemSupportRoot.localRotation = Quaternion.Euler(actionCurrentValue);
            itemSupportTarget.rotation = itemSupportRoot.rotation;

            targetNormal = ((itemSupportRoot.position - itemSupportTarget.position) * actionDirection).normalized;
            angleOffset = Vector3.Angle(itemSupportRoot.right, targetNormal);

            angleSignOffset = Vector3.Angle(itemSupportRoot.up, targetNormal);
            if (angleSignOffset < 90f)
            {
                angleOffset *= -1;
            }
            angleOffset = GetAngleOffset();
            actionCurrentValue.z += angleOffset;

            itemSupportRoot.localRotation = Quaternion.Euler(actionCurrentValue);
            itemSupportTarget.rotation = itemSupportRoot.rotation;
        }
        else if (yAxis)
        {
            targetNormal = ((itemSupportRoot.position - itemSupportTarget.position) * actionDirection).normalized;
            angleOffset = Vector3.Angle(itemSupportRoot.up, targetNormal);

            angleSignOffset = Vector3.Angle(itemSupportRoot.right, targetNormal);

            // Unlike the x branch, the y and z branches negate when the angle to the sign axis is
            // over 90.
            if (angleSignOffset > 90f)
            {
                angleOffset *= -1;
            }

            angleOffset = GetAngleOffset();
            actionCurrentValue.z += angleOffset;

            itemSupportRoot.localRotation = Quaternion.Euler(actionCurrentValue);
            itemSupportTarget.rotation = itemSupportRoot.rotation;

            targetNormal = ((itemSupportRoot.position - itemSupportTarget.position) * actionDirection).normalized;
            angleOffset = Vector3.Angle(itemSupportRoot.up, targetNormal);

            angleSignOffset = Vector3.Angle(itemSupportRoot.right, targetNormal);
            if (angleSignOffset > 90f)
            {
                angleOffset *= -1;
            }

            angleOffset = GetAngleOffset();
            actionCurrentValue.z += angleOffset;
            itemSupportRoot.localRotation = Quaternion.Euler(actionCurrentValue);
            itemSupportTarget.rotation = itemSupportRoot.rotation;
        }
        else if (zAxis)
        {
            targetNormal = ((itemSupportRoot.position - itemSupportTarget.position) * actionDirection).normalized;
            angleOffset = Vector3.Angle(itemSupportRoot.forward, targetNormal);

            angleSignOffset = Vector3.Angle(itemSupportRoot.up, targetNormal);

            if (angleSignOffset > 90f)
            {
                angleOffset *= -1;
            }
            //增加数值过大使用
            angleOffset = GetAngleOffset();
            // Here the correction accumulates in the Euler x component.
            actionCurrentValue.x += angleOffset;

            itemSupportRoot.localRotation = Quaternion.Euler(actionCurrentValue);
            itemSupportTarget.rotation = itemSupportRoot.rotation;

            targetNormal = ((itemSupportRoot.position - itemSupportTarget.position) * actionDirection).normalized;
            angleOffset = Vector3.Angle(itemSupportRoot.forward, targetNormal);

            angleSignOffset = Vector3.Angle(itemSupportRoot.up, targetNormal);
            if (angleSignOffset > 90f)
            {
                angleOffset *= -1;
            }

            angleOffset = GetAngleOffset();
            actionCurrentValue.x += angleOffset;
            itemSupportRoot.localRotation = Quaternion.Euler(actionCurrentValue);
            itemSupportTarget.rotation = itemSupportRoot.rotation;
        }
    }

    /// <summary>
    /// The same step as StepAction, but scaled by Time.fixedDeltaTime for FixedUpdate. With
    /// actionSpeed 0.5 and fixedDeltaTime 0.02, each call moves 0.01, so a value of 1.995 under an
    /// upper limit of 2 is clamped to 2 and ends the action.
    /// </summary>
    public void StepActionFixed(int action)
    {
        // A direction of 0 means idle: nothing moves and the root's position is not rewritten.
        if (action == 0)
        {
            return;
        }
        if (xAxis)
        {
            actionCurrentValue.x +=actionSpeed *action* Time.fixedDeltaTime;
            // Clamping before the check makes landing exactly on a bound count as reached;
            // stepping toward a bound the item already sits on ends the action on the first call.
            actionCurrentValue.x = Mathf.Clamp(actionCurrentValue.x, actionLimit.x, actionLimit.y);

            if (CheckEndActionFlag(actionCurrentValue.x))
            {
                EndAction();
            }
        }
        else if (yAxis)
        {
            actionCurrentValue.y += actionSpeed * action * Time.fixedDeltaTime;
            actionCurrentValue.y = Mathf.Clamp(actionCurrentValue.y, actionLimit.x, actionLimit.y);

            if (CheckEndActionFlag(actionCurrentValue.y))
            {
                EndAction();
            }
        }
        else if (zAxis)
        {
            actionCurrentValue.z += actionSpeed * action * Time.fixedDeltaTime;
            actionCurrentValue.z = Mathf.Clamp(actionCurrentValue.z, actionLimit.x, actionLimit.y);
            if (CheckEndActionFlag(actionCurrentValue.z))
            {
                EndAction();
            }
        }
        // The whole vector is written, so actionCurrentValue must already hold the root's local
        // position from Init for the other two components to stay put.
        itemSupportRoot.localPosition = actionCurrentValue;
    }

    /// <summary>
    /// The per-frame version, used by Update and by JointItemTargetPercentControl, which passes ±1
    /// directly without touching actionDirection.
    /// </summary>
    public void StepAction(int action)
    {
        if(action == 0)
        {
            return;
        }
        if (xAxis)
        {
            actionCurrentValue.x += actionSpeed * action * (Time.deltaTime);
            actionCurrentValue.x = Mathf.Clamp(actionCurrentValue.x, actionLimit.x, actionLimit.y);

            if (CheckEndActionFlag(actionCurrentValue.x))
            {
                EndAction();
            }
        }
        else if (yAxis)
        {
            actionCurrentValue.y += actionSpeed * action * (Time.deltaTime);
            actionCurrentValue.y = Mathf.Clamp(actionCurrentValue.y, actionLimit.x, actionLimit.y);

            if (CheckEndActionFlag(actionCurrentValue.y))
            {
                EndAction();
            }
        }
        else if (zAxis)
        {
            actionCurrentValue.z += actionSpeed * action * Time.deltaTime;
            actionCurrentValue.z = Mathf.Clamp(actionCurrentValue.z, actionLimit.x, actionLimit.y);

            if (CheckEndActionFlag(actionCurrentValue.z))
            {
                EndAction();
            }
        }
        itemSupportRoot.localPosition = actionCurrentValue;
    }

    /// <summary>
    /// Must run before any stepping or percent setting, because it seeds actionCurrentValue from
    /// the root's local position.
    /// </summary>
    public override void Init()
    {
        actionCurrentValue = itemSupportRoot.localPosition;

        if (itemSupportRotationTarget.Length > 0 )
        {
            // As in Start, a Word3D item continues from its root's rotation, not its position.
            if (hydraulicType == HydraulicType.Word3D)
            {
                actionCurrentValue = itemSupportRoot.localRotation.eulerAngles;
            }
            // A rotation-linked item is aimed at once only if a rotation target's value differs
            // from the cache.
            FreshItem();
        }
    }

    public override void BeginAction( int targetDirect, Action<GameObject> callBack = null)
    {
        // With actionTargetTime 0 the previous actionSpeed is kept; otherwise, e.g., limits (0, 2)
        // and a time of 4 give 0.5 units per second. The speed is signed and is negative when the
        // upper limit is below the lower one.
        if (actionTargetTime != 0)
        {
            actionSpeed = ((actionLimit.y - actionLimit.x) / actionTargetTime); 
        }
        endActionCallBack = callBack;

        // A rotation-linked item records only its speed and callback; direction and sub joints are
        // handled only for sliding items.
        if (itemSupportRotationTarget.Length < 1)
        {
            actionDirection = targetDirect;
            // Cleared before sub joints start, so reports from an earlier run don't count toward
            // this one.
            subJointItemFinishGameObject.Clear();
            for (int i = 0; i < subJointItem.Count; i++)
            {
                // Each sub joint reports to this item's FinishItem and takes this item's direction
                // as its parent direction.
                subJointItem[i].BeginAction(FinishItem, actionDirection);
            }
        }
    }

    public override void EndAction()
    {
        if (itemSupportRotationTarget.Length < 1)
        {
            // Stops further steps, then counts this item as finished alongside its sub joints.
            actionDirection = 0;
            FinishItem(this.gameObject);
        }
    }

    public bool CheckEndActionFlag(float value)
    {
        // True at or beyond either bound, whichever way the item is moving.
        return value <= actionLimit.x || value >= actionLimit.y;
    }

    public void FinishItem(GameObject item)
    {
        subJointItemFinishGameObject.Add(item);
        // With two sub joints, the callback fires on the third report, whichever order the reports
        // arrive in; any report after that fires it again.
        if (subJointItemFinishGameObject.Count >= subJointItem.Count + 1)
        {
            if (endActionCallBack != null)
            {
                endActionCallBack(this.gameObject);
            }
        }
    }

    /// <summary>
    /// The percent is clamped to 0..100 and mapped linearly, e.g. limits (0, 2) and 50 give 1;
    /// rotation-linked items ignore the call.
    /// </summary>
    public void SetPercentValue(int percent)
    {
        if(itemSupportRotationTarget.Length > 0)
        {
            return;
        }
        SetCurrentValue((actionLimit.y - actionLimit.x) * Mathf.Clamp(percent, 0, 100) / 100 + actionLimit.x);
    }


    /// <summary>
    /// Jumps straight to the value without clamping, end checks or callbacks; the selected
    /// component is z when neither xAxis nor yAxis is set.
    /// </summary>
    public void SetCurrentValue(float targetValue)
    {
        if (itemSupportRotationTarget.Length > 0)
        {
            return;
        }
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
        itemSupportRoot.localPosition = actionCurrentValue;
    }

    /// <summary>
    /// Shrinks and time-scales a Word3D correction in degrees. With the defaults and Time.deltaTime
    /// 0.02, an error of 20 exceeds 5 and is lerped with t 0.8 to 16, then multiplied by 0.01 to
    /// give 0.16; an error of 4 falls within the clamp range and becomes 0.04. Mathf.Lerp caps its
    /// factor at 1, and the result is also stored back into angleOffset.
    /// </summary>
    public float GetAngleOffset()
    { 
        if (Mathf.Abs(angleOffset) > useLerpAngleOffset)
        {
            angleOffset = Mathf.Lerp(0, angleOffset, useLerpAngleOffsetLerpSpeed * Time.deltaTime);
        }
        else
        {
            angleOffset = Mathf.Clamp(angleOffset, -word3dRotationMaxAngleDeltaOffset * 10, word3dRotationMaxAngleDeltaOffset * 10);
        }
        angleOffset *= Time.deltaTime / 2;
        return angleOffset;
    }
}
