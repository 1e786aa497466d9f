/*
 * Cycles this object's material colour through half-intensity red, green and yellow, 0.3 s each,
 * restarting from red forever with linear easing.
 */
using UnityEngine;
using DG.Tweening;

public class ColorDoor : MonoBehaviour
{
    private Material mat;

    // Use this for initialization
    void Start()
    {
        mat = GetComponent<Renderer>().material;

        Sequence _Seq = DOTween.Sequence();
        _Seq.Append(mat.DOColor(Color.red * 0.5f, 0.3f));
        _Seq.Append(mat.DOColor(Color.green * 0.5f, 0.3f));
        _Seq.Append(mat.DOColor(Color.yellow * 0.5f, 0.3f));

        _Seq.SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
    }
}
