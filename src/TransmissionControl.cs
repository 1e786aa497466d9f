using UnityEngine;

/// <summary>
/// A conveyor: while inMoving it moves toward endPoint at speed, and stops there.
/// </summary>
public class TransmissionControl : MonoBehaviour
{
    private static TransmissionControl instance;
    public bool inMoving;
    public Transform endPoint;
    public float speed = 2;

    void Awake()
    {
        instance = this;
    }

    public static TransmissionControl GetInstance()
    {
        return instance;
    }

    void Update()
    {
        if (!inMoving)
        {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, endPoint.position, speed * Time.deltaTime);
        if (transform.position == endPoint.position)
        {
            inMoving = false;
        }
    }
}
