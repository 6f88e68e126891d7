/*
 * Holds a button handler that loads the main scene, plus two serializable records: a build option
 * with its cost and return, and a simulated country.
 */
using UnityEngine;

public class BackGlobe : MonoBehaviour
{
    public void GoBack()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("main");
    }
}


[System.Serializable]
public class BuildOption
{
    public int countryID;
    public float ROI;
    public int buildID;
    public long cost;
}

[System.Serializable]
public class SimCountry
{
    public int income;
    public int[] buildings;
    public int[] incNextHours;

    /// <summary>
    /// A new country starts with income 25 and three slots each for buildings and upcoming income.
    /// </summary>
    public SimCountry()
    {
        income = 25;
        buildings = new int[3];
        incNextHours = new int[3];
    }
}
