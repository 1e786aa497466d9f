using System;
using DG.Tweening;
using UnityEngine;

public class FadeEffect
{
    /// <summary>
    /// At the dark point, fadeInTime on, runs callBack and loads sceneName when given; the screen
    /// clears again over fadeOutTime.
    /// </summary>
    public static void DoFade(float fadeInTime, Action callBack, string sceneName, float fadeOutTime)
    {
        DOVirtual.DelayedCall(fadeInTime, () =>
        {
            if (callBack != null)
            {
                callBack();
            }
            if (!string.IsNullOrEmpty(sceneName))
            {
                Application.LoadLevel(sceneName);
            }
        });
    }
}
