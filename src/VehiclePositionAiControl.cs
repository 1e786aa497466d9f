/*
 * Slides the root of this object's hierarchy toward a target at moveSpeed units per second,
 * keeping the root's own height. Once the root is within the condition's reachDistance of the
 * target, it calls back. BeginMoveTargetPosition arms the move, and Update does nothing while no
 * target is set.
 */
using System;
using UnityEngine;

[Serializable]
public class AiPointCondition
{
    public float reachDistance = 0.1f;
}

/// <summary>
/// Drives the vehicle (its root) to a target point on the ground plane and calls back once there.
/// </summary>
public class VehiclePositionAiControl : MonoBehaviour
{
    public Transform anchorPosition;
    public float moveSpeed = 3;
    private Transform target;
    private AiPointCondition condition;
    private Action callBack;

    public void BeginMoveTargetPosition(Transform target, AiPointCondition condition, Action callBack)
    {
        this.target = target;
        this.condition = condition;
        this.callBack = callBack;
    }

    void Update()
    {
        if (target == null)
        {
            return;
        }
        Transform vehicle = transform.root;
        Vector3 goal = target.position;
        goal.y = vehicle.position.y;
        vehicle.position = Vector3.MoveTowards(vehicle.position, goal, moveSpeed * Time.deltaTime);
        if (Vector3.Distance(vehicle.position, goal) <= condition.reachDistance)
        {
            // The target and callback are cleared before the call, so a callback that starts a new
            // move keeps that move.
            Action reached = callBack;
            target = null;
            callBack = null;
            reached();
        }
    }
}
