/*
 * Stores a country ID and the Highscore that created this entry, and passes the ID back to that
 * Highscore when selected.
 */
using UnityEngine;

public class SelectHighscoreCountry : MonoBehaviour
{
    public int countryID;

    private Highscore saveCaller;

    public void Init(int id, Highscore caller)
    {
        countryID = id;
        saveCaller = caller;
    }
    
    public void Selected()
    {
        saveCaller.ChangeCountry(countryID);
    }
}
