using UnityEngine;

/// <summary>
/// The truck's tipper: Open runs it and posts MissionComplete when it ends.
/// </summary>
public class TruckAni : MonoBehaviour
{
    public JointItemSequenceAction tipper;

    void Start()
    {
        tipper.Init();
    }

    public void Open()
    {
        tipper.BeginSequenceAction(() =>
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "MissionComplete");
        });
    }
}
