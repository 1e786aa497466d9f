using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A UI piece that shows and hides by its tweenName; it is known from its Awake on.
/// </summary>
public class UITween : MonoBehaviour
{
    public string tweenName;
    private static List<UITween> tweens = new List<UITween>();

    void Awake()
    {
        tweens.Add(this);
    }

    public static void ShowTween(string name)
    {
        SetActive(name, true);
    }

    public static void HideTween(string name)
    {
        SetActive(name, false);
    }

    public static void SetTweenHide(string name)
    {
        HideTween(name);
    }

    private static void SetActive(string name, bool active)
    {
        foreach (UITween tween in tweens.FindAll(tween => tween != null && tween.tweenName == name))
        {
            tween.gameObject.SetActive(active);
        }
    }
}
