public class ChangeScene
{
    /// <summary>
    /// A fade of time seconds in all that loads sceneName at its dark point.
    /// </summary>
    public static void StartChange(string sceneName, float time)
    {
        FadeEffect.DoFade(time / 2, null, sceneName, time / 2);
    }
}
