/// <summary>
/// The loader's current action, handed to the camera switch; None ends it.
/// </summary>
public enum ActionFlags
{
    None,
    LoadObject,
    UnloadObject,
}
