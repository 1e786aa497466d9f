/*
 * Holds a level's arrow and exit point, and can point the arrow at the exit.
 */
using UnityEngine;

public class ArrowTriger : MonoBehaviour
{
    public Arrow arrow;
    public Transform exitTarget;

    public Arrow GetArrowComponent
    {
        get
        {
            return arrow;
        }
    }

    public void ChangeTargetToExit()
    {
        arrow.target = exitTarget;
    }
}
