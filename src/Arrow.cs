using UnityEngine;

/// <summary>
/// Floats above followtarget and points at target on the ground plane.
/// </summary>
public class Arrow : MonoBehaviour
{
    public Transform followtarget;
    public Transform target;
    public bool isloaderTarget;
    public float height = 3;

    public void Update()
    {
        if (followtarget == null || target == null)
        {
            return;
        }
        transform.position = followtarget.position + Vector3.up * height;
        Vector3 direction = target.position - followtarget.position;
        direction.y = 0;
        if (direction != Vector3.zero)
        {
            transform.forward = direction;
        }
    }
}
