using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's car start positions; Load picks one.
/// </summary>
public class ManyPos : MonoBehaviour
{
    public List<GameObject> positions = new List<GameObject>();
    public GameObject carstarPositionObject;
    public Vector3 carPos;
    public Vector3 carRotation;

    public void Load()
    {
        carstarPositionObject = positions[Random.Range(0, positions.Count)];
        carPos = carstarPositionObject.transform.position;
        carRotation = carstarPositionObject.transform.eulerAngles;
    }

    /// <summary>
    /// Casts down from rayHeight above position, rayLength below it; the ground point hit, or
    /// position unchanged.
    /// </summary>
    public static Vector3 GetTargetPosition(Vector3 position, float rayHeight, float rayLength, int layer)
    {
        RaycastHit hit;
        if (Physics.Raycast(position + Vector3.up * rayHeight, Vector3.down, out hit, rayLength + rayHeight, 1 << layer))
        {
            return hit.point;
        }
        return position;
    }
}
