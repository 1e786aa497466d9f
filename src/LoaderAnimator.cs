/*
 * Drives a car a set distance forward or backward under AI control for a loader sequence, spins
 * its wheels to match, and can hold the car in place. Init must run first: it finds the car
 * controller and wheel adjusters from the transform root, along with the car's Rigidbody.
 * CarForward and CarBackward compute a goal and a duration from loaderJointAnimator, move
 * targetAiPosition there, start the wheel animation and hand the goal to aiControl. On completion,
 * the wheels stop, loaderJointAnimator is notified and then the caller's callback runs. While
 * lockIsKinematicFlag is set, Update zeroes the car's velocities each frame and either records its
 * pose during a move or snaps it back to the last recorded pose.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class LoaderAnimator : MonoBehaviour
{
    public RCCCarControllerV2 targetCar;
    public List<Vector3> carClampFrameHeightAdjust = new List<Vector3>();
    public CarParkGameRule gameRule;
    public Rigidbody carRigidbody;
    public bool carForwardOrBackward;

    public bool lockIsKinematicFlag;
    public Vector3 oldPosition;
    public Quaternion oldRotation;
    public Transform trashMasterRoot;
    public LoaderJointAnimator loaderJointAnimator;
    public WheelRotationAdjust[] wheelRotationAdjustList;

    public Transform currentStopStageTransform;
    public Vector3 targetOpenContainerPosition;
    public Transform clampFrameTransform;
    public Material fill;
    private float alpha;
    public AiPointCondition forwardAndBackwardPointCondition;

    public AiPointCondition tempPosition;
    public Transform targetAiPosition;


    public void Awake()
    {
       
    }

    public void Init()
    {
        // Searches from the transform root, so the RCCCarControllerV2 is expected on the root
        // object of this hierarchy.
        wheelRotationAdjustList = transform.root.gameObject.GetComponentsInChildren<WheelRotationAdjust>();
        targetCar = transform.root.GetComponent<RCCCarControllerV2>();

        carRigidbody = targetCar.gameObject.GetComponent<Rigidbody>();
        trashMasterRoot = targetCar.transform;
        AdjustClampFrameLocalPosition(Main.Sington().GetUserCarIndex());
    }

    public void AdjustClampFrameLocalPosition(int index)
    {
    }

    public void Update()
    {
        if (lockIsKinematicFlag == true)
        {
            carRigidbody.velocity = Vector3.zero;
            carRigidbody.angularVelocity = Vector3.zero;
        }

        if (lockIsKinematicFlag == true)
        {
            // During a move the stored pose follows the car, so the hold takes effect at wherever
            // the move ends; otherwise the car is put back each frame.
            if (carForwardOrBackward)
            {
                StoreTransformInfo();
            }
            else
            {
                ReplaceWithOldTransformInfo();
            }
        }
    }

    void ReplaceWithOldTransformInfo()
    {
        trashMasterRoot.position = oldPosition;
        trashMasterRoot.rotation = oldRotation;
    }

    void StoreTransformInfo()
    {
        oldPosition = trashMasterRoot.position;
        oldRotation = trashMasterRoot.rotation;
    }

    /// <summary>
    /// The distance and time go to every wheel adjuster, and CarBackward passes a negative
    /// distance; the car's controlByOther and keepEmitNormalExhaust flags stay raised until
    /// EndRotationWheel.
    /// </summary>
    public void RotationWheel(float distance, float time)
    {
        targetCar.keepEmitNormalExhaust = true;
        targetCar.controlByOther = true;
        for (int i = 0; i < wheelRotationAdjustList.Length; i++)
        {
            wheelRotationAdjustList[i].AdjustRotation(distance, time);
        }
    }

    public void EndRotationWheel()
    {
        targetCar.keepEmitNormalExhaust = false;
        targetCar.controlByOther = false;
        for (int i = 0; i < wheelRotationAdjustList.Length; i++)
        {
            wheelRotationAdjustList[i].AdjustRotation(0);
        }
    }

    /// <summary>
    /// Fills the wheel list from the editor using the same search that Init uses.
    /// </summary>
    [ContextMenu("GetWheelRotationAdjustList")]
    public void GetWheelRotationAdjustList()
    {
        wheelRotationAdjustList = transform.root.gameObject.GetComponentsInChildren<WheelRotationAdjust>();
    }

    /// <summary>
    /// 自动前进测试
    /// </summary>
    /// <param name="callBack"></param>
    public void CarForward(System.Action callBack)
    {
        // Example in load state with carMoveOffset 2, carMoveDuration 4 and loaderForwardOffset 1:
        // the duration grows by 4 × 2 / 1 to 12 before the offset grows to 3, so the order of
        // these two lines matters.
        float targetOffset = loaderJointAnimator.carMoveOffset;
        float moveDuration = loaderJointAnimator.carMoveDuration;
        if (loaderJointAnimator.inLoadState)
        {
            moveDuration += moveDuration * targetOffset / loaderJointAnimator.loaderForwardOffset;
            targetOffset += loaderJointAnimator.loaderForwardOffset;
        }
        carForwardOrBackward = true;
        // The goal is detached after placement, so later moves of its former parent don't carry it
        // along.
        targetAiPosition.position = trashMasterRoot.position + trashMasterRoot.forward * targetOffset;
        targetAiPosition.parent = null;
        RotationWheel(targetOffset, moveDuration);
        // The completion callback runs FinishCarForward before the caller's callback, so the
        // wheels stop and loaderJointAnimator is told first.
        loaderJointAnimator.aiControl.BeginMoveTargetPosition(targetAiPosition, forwardAndBackwardPointCondition, () =>
        {
            FinishCarForward();
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    public void FinishCarForward()
    {
        EndRotationWheel();
        loaderJointAnimator.FinishCarForward();
        carForwardOrBackward = false;
    }

    public void CarBackward(System.Action callBack)
    {
        float targetOffset = loaderJointAnimator.carMoveOffset;
        float moveDuration = loaderJointAnimator.carMoveDuration;
        if (loaderJointAnimator.inLoadState)
        {
            moveDuration += moveDuration * targetOffset / loaderJointAnimator.loaderBackwardOffset;
            targetOffset += loaderJointAnimator.loaderBackwardOffset;
        }
        // The car's own transform stands in for a missing stop stage, and also for one more than 5
        // units away on the horizontal plane, because y is zeroed before measuring.
        if(currentStopStageTransform == null)
        {
            currentStopStageTransform = trashMasterRoot;
        }
        Vector3 targetDis = currentStopStageTransform.position - trashMasterRoot.position;
        targetDis.y = 0;
        Debug.Log("Doistance With StopStaage" + targetDis.magnitude);
        if (targetDis.magnitude > 5)
        {
            currentStopStageTransform = trashMasterRoot;
        }

        // Example: a stage at (0, 0, 10) facing +z with an offset of 3 gives a goal of (0, car
        // height, 7); the goal always takes the car's current height.
        targetOpenContainerPosition = currentStopStageTransform.position - currentStopStageTransform.forward * targetOffset;

        targetOpenContainerPosition.y = trashMasterRoot.position.y;
        targetAiPosition.position = targetOpenContainerPosition;
        targetAiPosition.parent = null;
        RotationWheel(-targetOffset, moveDuration);
        loaderJointAnimator.aiControl.BeginMoveTargetPosition(targetAiPosition, forwardAndBackwardPointCondition, () =>
        {
            FinishCarBackward();
            if (callBack != null)
            {
                callBack();
            }
        });
        carForwardOrBackward = true;
    }

    public void FinishCarBackward()
    {
        EndRotationWheel();
        loaderJointAnimator.FinishCarBackward();
        carForwardOrBackward = false;
    }

    /// <summary>
    /// Holding stores the pose first, so that Update's snap-back has a current pose, and turns off
    /// canControl; it does not change Rigidbody.isKinematic itself, since the hold comes from
    /// Update.
    /// </summary>
    void ToggleCarRigidbodyIsKinematic(bool isKinematicFlag)
    {
        if (isKinematicFlag)
        {
            StoreTransformInfo();
            lockIsKinematicFlag = true;
            targetCar.canControl = false;
        }
        else
        {
            lockIsKinematicFlag = false;
            targetCar.canControl = true;
        }
    }
}
