using DG.Tweening;
using UnityEngine;

public class Loading
{
    /// <summary>
    /// Shows the loading scene at once and loads sceneName half a second later.
    /// </summary>
    public static void LoadScene(string sceneName, string loadingSceneName)
    {
        Application.LoadLevel(loadingSceneName);
        DOVirtual.DelayedCall(0.5f, () =>
        {
            Application.LoadLevel(sceneName);
        });
    }
}
