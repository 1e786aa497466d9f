/*
 * Keeps the player's progress and the level table in one Main object, made on first request; Awake
 * fills the table from the LevelData text resource.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UserData
{
    public int nowlevel = 1;
    public int nowcar = 0;
    public int nowScene = 1;
    public int money = 0;
}

public class LevelData
{
    public int level;
    public int belongscene;
    public float Time;
    public float g1st;
    public float g2st;
    public float g3st;
    public int money;
    public int itemBounsRatio;
    public int nowStars = 0;
    public bool isunlcok;
}

/// <summary>
/// The one holder of the player's data and the level table, read from Resources/LevelData.csv.
/// </summary>
public class Main : MonoBehaviour
{
    /// <summary>
    /// Filled by the first Sington call.
    /// </summary>
    private static Main sington;
    public UserData userData = new UserData();
    public List<LevelData> levelDatas = new List<LevelData>();

    public static Main Sington()
    {
        if (sington == null)
        {
            // AddComponent runs Awake at once on this active object, so the table is read before
            // Sington returns.
            sington = new GameObject("Main").AddComponent<Main>();
        }
        return sington;
    }

    void Awake()
    {
        // Splitting on both '\r' and '\n' and dropping empty entries handles either line ending,
        // and blank lines or a trailing newline add no rows.
        string[] rows = Resources.Load<TextAsset>("LevelData").text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        // The first row is the header: level, belongscene, Time, g1st, g2st, g3st, money, itemBounsRatio.
        for (int i = 1; i < rows.Length; i++)
        {
            // A row with fewer than eight cells throws IndexOutOfRangeException, and a cell that
            // isn't a number throws FormatException.
            string[] cells = rows[i].Split(',');
            LevelData data = new LevelData();
            data.level = int.Parse(cells[0]);
            data.belongscene = int.Parse(cells[1]);
            data.Time = float.Parse(cells[2], CultureInfo.InvariantCulture);
            data.g1st = float.Parse(cells[3], CultureInfo.InvariantCulture);
            data.g2st = float.Parse(cells[4], CultureInfo.InvariantCulture);
            data.g3st = float.Parse(cells[5], CultureInfo.InvariantCulture);
            data.money = int.Parse(cells[6]);
            data.itemBounsRatio = int.Parse(cells[7]);
            // Only level 1 starts unlocked.
            data.isunlcok = data.level == 1;
            levelDatas.Add(data);
        }
    }

    public UserData GetUserData()
    {
        return userData;
    }

    public LevelData GetNowLevelData(int level)
    {
        // Find returns null for a level not in the table.
        return levelDatas.Find(data => data.level == level);
    }

    public int GetUserCarIndex()
    {
        return userData.nowcar;
    }
}
