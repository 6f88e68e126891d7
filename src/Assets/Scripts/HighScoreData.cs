/*
 * Holds one highscore response as parallel arrays, a top-ten list and a window of entries around
 * the player with their ranks, parsed from JSON by CreateFromJSON or filled with random test data
 * by CreateRandom. Highscore.ShowHighscore reads it and highlights entries whose name equals
 * playerName.
 */
using UnityEngine;

[System.Serializable]
public class HighscoreObject
{
    public int responseCode; //no score = 0
    public string playerName;
    public string[] top10Names;
    public string[] playerScoreNames;

    public int[] top10Points;
    public int[] playerScorePoints;

    public int[] playerScoreRanks;

    public static HighscoreObject CreateFromJSON(string jsonString)
    {
        // Any exception from JsonUtility is caught and turned into null, which Highscore shows as
        // its not-found message.
        try
        {
            return JsonUtility.FromJson<HighscoreObject>(jsonString);
        }
        catch
        {
            return null;
        }
        
    }

    /// <summary>
    /// Returns a new object and ignores this instance's fields: ten top entries and eleven window
    /// entries. The loop fills window indexes 0–9, index 10 is set after it, and index 5 is given
    /// the test player's name so it comes out highlighted.
    /// </summary>
    public HighscoreObject CreateRandom()
    {
        HighscoreObject newHigh = new HighscoreObject();
        newHigh.playerName = "TestPlayer";

        newHigh.top10Names = new string[10];
        newHigh.top10Points = new int[10];
        newHigh.playerScoreNames = new string[11];
        newHigh.playerScorePoints = new int[11];
        newHigh.playerScoreRanks = new int[11];
        for(int i = 0; i < 10; i++)
        {
            if(Random.Range(0.0f,1.0f) < 0.1f)
            {
                newHigh.top10Names[i] = "TestPlayer";
            }
            else
            {
                newHigh.top10Names[i] = "OtherGuy";
            }
            newHigh.top10Points[i] = Random.Range(1000, 115000);

            newHigh.playerScoreNames[i] = "Awesome Dude";
            newHigh.playerScorePoints[i] = Random.Range(1000, 115000);
            newHigh.playerScoreRanks[i] = Random.Range(11, 20000);
        }
        newHigh.playerScoreNames[5] = "TestPlayer";
        newHigh.playerScoreNames[10] = "Awesome Dude";
        newHigh.playerScorePoints[10] = Random.Range(1000, 115000);
        newHigh.playerScoreRanks[10] = Random.Range(11, 20000);
        return newHigh;
    }
}
