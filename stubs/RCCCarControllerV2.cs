// Stand-in for the vehicle physics controller (RCC): it drives nothing here; the game reads and sets
// its flags, and the host plays the driving.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public bool canControl = true;
    public bool keepEmitNormalExhaust;
    public bool controlByOther;
}
