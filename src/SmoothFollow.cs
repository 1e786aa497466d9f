using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SmoothFollowData
{
    public string name;
    public bool isFirstPerson;
    public float distance;
    public float height;
}

/// <summary>
/// The game camera: follows target from the current view's distance behind and height above.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public List<SmoothFollowData> cameraDatas = new List<SmoothFollowData>();
    public SmoothFollowData currentData;

    public SmoothFollowData ReturnCamera(string name)
    {
        return cameraDatas.Find(data => data.name == name);
    }

    /// <summary>
    /// An unknown name keeps the current view.
    /// </summary>
    public void ChangeCameraByName(string name)
    {
        SmoothFollowData data = ReturnCamera(name);
        if (data != null)
        {
            currentData = data;
        }
    }

    void LateUpdate()
    {
        if (target == null || currentData == null)
        {
            return;
        }
        transform.position = target.position - target.forward * currentData.distance + Vector3.up * currentData.height;
    }
}
