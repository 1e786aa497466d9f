using UnityEngine;

/// <summary>
/// Turns a wheel about its local x axis at the rate that rolls a distance in a time.
/// </summary>
public class WheelRotationAdjust : MonoBehaviour
{
    public float radius = 0.5f;
    public float rotationSpeed;

    public void AdjustRotation(float distance, float time = 1)
    {
        rotationSpeed = distance / time / (2 * Mathf.PI * radius) * 360;
    }

    void Update()
    {
        transform.Rotate(Vector3.right * rotationSpeed * Time.deltaTime, Space.Self);
    }
}
