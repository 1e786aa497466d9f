using UnityEngine;

/// <summary>
/// Marks a vehicle on the minimap; enabled says whether it shows.
/// </summary>
public class MiniMapPoint : MonoBehaviour
{
}
