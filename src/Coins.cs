using UnityEngine;
using UnityEngine.UI;
public class Coins : MonoBehaviour {

    public Text text;
	// Use this for initialization
	void Start () {
        FreashCoins();
        // Polls every 0.5 s, so balance changes show within half a second.
        InvokeRepeating("FreashCoins", 0.01f, 0.5f);
	}

    void FreashCoins()
    {
        text.text = string.Empty + Main.Sington().GetUserData().money;
    }

    public void OnShop()
    {
        ChangeScene.StartChange("Shop", 2f);
    }

    /// <summary>
    /// Walks left from the decimal point or the end of the string and inserts a separator every
    /// targetSeparatedCount digits, none after a leading minus. For example "1234567.89" becomes
    /// "1,234,567.89" and "-123" stays as it is. Inserting at i only shifts the characters to its
    /// right, so lower indices stay valid.
    /// </summary>
    public static string ToSeparatedNumber(string targetString, int targetSeparatedCount = 3, string targetSeparatedString = ",")
    {
        string tempString = targetString;

        int tempIndex = 0;

        int tempLastIndexOfPoint = targetString.LastIndexOf(".");

        if (tempLastIndexOfPoint == -1)
        {
            tempLastIndexOfPoint = targetString.Length;
        }

        for (int i = tempLastIndexOfPoint - 1; i >= 0; i--)
        {
            tempIndex++;

            if (tempIndex % targetSeparatedCount == 0 && tempIndex != 0 && i != 0 && targetString[i - 1] != '-')
            {
                Debug.Log("temp" + " : " + tempIndex + " Index : " + i);
                tempString = tempString.Insert(i, targetSeparatedString);
            }
        }

        Debug.Log("OldCount");

        return tempString;
    }
}
