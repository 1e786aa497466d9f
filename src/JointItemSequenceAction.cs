/*
 * Runs a chain of joint moves strictly one after another. Step i of sequenceAction starts only
 * when step i-1 reports through SequenceActionFinish, while the entries at the same index in the
 * two synchronization lists start alongside it without a callback, so they never hold up the
 * chain. currentActionList both counts finished steps and indexes the next one, and
 * inSequenceActionState blocks a new run until the last step reports and the caller's callback has
 * run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JointItemSequenceAction : MonoBehaviour
{
    public bool inSequenceActionState;

    private Action sequenceActionCallBack;
    public List<JointItemConfigure> sequenceAction = new List<JointItemConfigure>();
    public List<JointItemConfigure> sequenceActionSynchronization = new List<JointItemConfigure>();
    public List<JointItemConfigure> sequenceActionSynchronization2 = new List<JointItemConfigure>();
    public List<GameObject> currentActionList = new List<GameObject>();

    /// <summary>
    /// Initializes every configured item in all three lists, skipping empty slots, so that each
    /// item starts from its current transform before a run.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < sequenceAction.Count; i++)
        {
            if(sequenceAction[i].item != null)
            {
                sequenceAction[i].item.Init();
            }
        }

        for (int i = 0; i < sequenceActionSynchronization.Count; i++)
        {
            if (sequenceActionSynchronization[i].item != null)
            {
                sequenceActionSynchronization[i].item.Init();
            }
        }

        for (int i = 0; i < sequenceActionSynchronization2.Count; i++)
        {
            if (sequenceActionSynchronization2[i].item != null)
            {
                sequenceActionSynchronization2[i].item.Init();
            }
        }
    }

    /// <summary>
    /// A parameterless overload so the run can be started from the inspector's context menu.
    /// </summary>
    [ContextMenu("BeginSequenceAction")]
    public void BeginSequenceAction()
    {
        BeginSequenceAction(null);
    }

    public void BeginSequenceAction(Action callBack)
    { 
        if(inSequenceActionState)
        {
            return;
        }

        // Reset before starting, so finish reports from an earlier run don't count.
        currentActionList.Clear();
        inSequenceActionState = true;
        sequenceActionCallBack = callBack;
        if(sequenceAction.Count > 0)
        {
            // Each configure entry starts with parentDirection 0, so its targetDirection alone
            // sets the direction.
            sequenceAction[0].BeginAction(SequenceActionFinish);
            if(sequenceActionSynchronization.Count > 0)
            {
                if(sequenceActionSynchronization[0].item != null)
                {
                    sequenceActionSynchronization[0].BeginAction(null);
                }
            }
            if (sequenceActionSynchronization2.Count > 0)
            {
                if (sequenceActionSynchronization2[0].item != null)
                {
                    sequenceActionSynchronization2[0].BeginAction(null);
                }
            }
        }
        else
        {
            // With no steps to wait for, the run ends at once.
            inSequenceActionState = false;
            if (sequenceActionCallBack != null)
            {
                sequenceActionCallBack();
            }
        }
    }

    public void SequenceActionFinish(GameObject item)
    {
        if(sequenceAction.Count < 1)
        {
           Debug.LogError("closeCapClamp List Error!");
            return;
        }
        // Example with three steps: the first report makes the count 1 and starts
        // sequenceAction[1], plus index 1 of each synchronization list that is long enough; the
        // third report brings the count to 3 and ends the run. Reports from synchronization items
        // never arrive here, because they start without a callback.
        currentActionList.Add(item);
        if(currentActionList.Count >= sequenceAction.Count)
        {
            inSequenceActionState = false;
            if (sequenceActionCallBack != null)
            {
                sequenceActionCallBack();
            }
        }
        else
        {
            sequenceAction[currentActionList.Count].BeginAction(SequenceActionFinish);
            if (sequenceActionSynchronization.Count > currentActionList.Count)
            {
                if (sequenceActionSynchronization[currentActionList.Count].item != null)
                {
                    sequenceActionSynchronization[currentActionList.Count].BeginAction(null);
                }
            }

            if (sequenceActionSynchronization2.Count > currentActionList.Count)
            {
                if (sequenceActionSynchronization2[currentActionList.Count].item != null)
                {
                    sequenceActionSynchronization2[currentActionList.Count].BeginAction(null);
                }
            }
        }
    }
}
