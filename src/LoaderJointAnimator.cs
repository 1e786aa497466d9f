using UnityEngine;

/// <summary>
/// Runs the loader's work: on LoadObject or UnloadObject it drives forward to the stop stage, runs
/// the load or unload sequence of joints, drives back and posts EndLoaderLoad or EndLoaderUnload.
/// </summary>
public class LoaderJointAnimator : MonoBehaviour
{
    public bool lockPositionFlag;
    public VehiclePositionAiControl aiControl;
    public ArrowTriger arrowTrigger;
    public Transform targetUnloadPosition;
    public Transform targetLoadPosition;
    public float carMoveOffset = 2;
    public float carMoveDuration = 1;
    public bool inLoadState;
    public float loaderForwardOffset = 2;
    public float loaderBackwardOffset = 2;

    public LoaderAnimator loaderAnimator;
    public JointItemSequenceAction loadSequence;
    public JointItemSequenceAction unloadSequence;

    void Start()
    {
        loaderAnimator.Init();
        loadSequence.Init();
        unloadSequence.Init();
        NotificationCenter.DefaultCenter.AddObserver(this, "LoadObject");
        NotificationCenter.DefaultCenter.AddObserver(this, "UnloadObject");
        SetLockPosition(lockPositionFlag);
    }

    /// <summary>
    /// The flag reaches the LoaderAnimator through its ToggleCarRigidbodyIsKinematic, which stores
    /// the pose before it pins the car.
    /// </summary>
    private void SetLockPosition(bool flag)
    {
        lockPositionFlag = flag;
        loaderAnimator.SendMessage("ToggleCarRigidbodyIsKinematic", flag);
    }

    void LoadObject()
    {
        BeginAction(true, targetLoadPosition, ActionFlags.LoadObject);
    }

    void UnloadObject()
    {
        BeginAction(false, targetUnloadPosition, ActionFlags.UnloadObject);
    }

    private void BeginAction(bool load, Transform stopStage, ActionFlags actionFlag)
    {
        inLoadState = load;
        SetLockPosition(true);
        loaderAnimator.currentStopStageTransform = stopStage;
        CarParkGameRule.instanse.ToggleActionCameraView(actionFlag);
        loaderAnimator.CarForward(null);
    }

    public void FinishCarForward()
    {
        JointItemSequenceAction sequence = inLoadState ? loadSequence : unloadSequence;
        sequence.BeginSequenceAction(() =>
        {
            if (!inLoadState)
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "UnloadOres");
            }
            loaderAnimator.CarBackward(null);
        });
    }

    public void FinishCarBackward()
    {
        SetLockPosition(false);
        CarParkGameRule.instanse.ToggleActionCameraView(ActionFlags.None);
        NotificationCenter.DefaultCenter.PostNotification(this, inLoadState ? "EndLoaderLoad" : "EndLoaderUnload");
    }
}
