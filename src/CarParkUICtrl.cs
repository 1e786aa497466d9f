/*
 * Shows the level's HUD and end panels for CarParkGameRule: every frame it writes gameRule.time as
 * minutes and seconds. The rule class calls it to show messages, the goods total, and the pause,
 * fail and win panels with their UITween animations. The black mask is destroyed half a second
 * after Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CarParkUICtrl : MonoBehaviour {
    public CarParkGameRule gameRule;
    public Text gameTimeText;
    public Text goodText;
    public List<Text> additionInfoText = new List<Text>();
    public Text infoText;
    public GameObject pause;
    public GameObject win;
    public GameObject fail;

    public Text starTotalBonue;
    public Text timeTotalBonus;
    public Text totalBonus;

    public Text starCountInfo;
    public Text starRatioInfo;

    public Text timeCountInfo;
    public Text timeRationInfo;

    public GameObject blackmask;

    public bool isShowFail;
	void Start () {
        Destroy(blackmask, 0.5f);
	}
	
    public void OpenPause()
    {
        pause.SetActive(true);
        UITween.ShowTween("Pause");
    }

    /// <summary>
    /// The pause object is deactivated 1 s after its hide tween starts.
    /// </summary>
    public void ClosePause()
    {
        UITween.HideTween("Pause");
        DOVirtual.DelayedCall(1, () =>
        {
            pause.SetActive(false);
        });
    }

    /// <summary>
    /// isShowFail makes the sound and tween play only on the first call.
    /// </summary>
    public void OpenFail()
    {
        if (!isShowFail)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("Fail");
            fail.SetActive(true);
            UITween.ShowTween("Fail");
            isShowFail = true;
        }
    }

    public void OpenWin()
    {
        win.SetActive(true);
        UITween.ShowTween("win");
    }

    public void SetWinInfo(int starB, int timeB,string starCountInfoB,string timeCountInfoB,string starRatioInfoB, string timeRatioInfoB)
    {
        starTotalBonue.text = string.Empty + starB;
        timeTotalBonus.text = string.Empty + timeB;

        // The total is the sum of both bonuses; for example, 100 and 60 show 160.
        totalBonus.text = string.Empty + (starB + timeB);

        starCountInfo.text = starCountInfoB;
        timeCountInfo.text = timeCountInfoB;
        starRatioInfo.text = starRatioInfoB;
        timeRationInfo.text = timeRatioInfoB;
    }
	
	// Update is called once per frame
	void Update () {
        FreashTime();
	}

    public void ShowInfo(string info)
    {
        infoText.text = info;
        UITween.ShowTween("ShowInfo");
    }

    public void FreashGoodData(string info)
    {
        goodText.text = info;
    }

    void FreashTime()
    {
        // 125.7 s gives minutes 2 and seconds 5, shown as "02:05". Casts truncate toward zero, so
        // a slightly negative time reads "00:00".
        int minutes = (int)(gameRule.time / 60);
        int seconds = (int)(gameRule.time - minutes * 60);

        gameTimeText.text = minutes.ToString("00") + ":" + seconds.ToString("00");
    }
}
