using UnityEngine;

/// <summary>
/// Lays the level's road: a "Road/" tile for every character of roadMap but '.', row r and column c
/// at local (c * tileSize, 0, -r * tileSize).
/// </summary>
public class RoadMapCreator : MonoBehaviour
{
    public string[] roadMap;
    public float tileSize = 10;

    public void CreatLevel()
    {
        for (int r = 0; r < roadMap.Length; r++)
        {
            for (int c = 0; c < roadMap[r].Length; c++)
            {
                if (roadMap[r][c] == '.')
                {
                    continue;
                }
                GameObject tile = Instantiate(Resources.Load("Road/" + roadMap[r][c])) as GameObject;
                tile.transform.parent = transform;
                tile.transform.localPosition = new Vector3(c * tileSize, 0, -r * tileSize);
            }
        }
    }
}
