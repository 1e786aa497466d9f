// Stand-in for the store's rating prompt: no store can ask for a rating here, so it logs and calls
// back at once.
using System;
using UnityEngine;

public class RatemeLevelHandler
{
    static RatemeLevelHandler instance = new RatemeLevelHandler();

    public static RatemeLevelHandler GetInstance() => instance;

    public void CompleteLevel(string level, Action callBack)
    {
        Debug.Log("[rate] level " + level);
        callBack();
    }
}
