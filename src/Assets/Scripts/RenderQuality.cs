/*
 * Toggles between a lighter and a normal render setting, and opens a saved-game picker after five
 * taps. Each SwitchQuality call flips the state after a short delay, and the first call lowers the
 * quality.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RenderQuality : MonoBehaviour
{
    public GameObject[] toHide;
    int currentQuality = 0;
    int countTaps = 0;

    private void OnEnable()
    {
        // The tap count restarts each time the object is enabled.
        countTaps = 0;
    }

    public void TapSavegames()
    {
        countTaps++;
        // Fires only on exactly the fifth tap; later taps do nothing until a reset. It opens the
        // Google Play Games saved-game list with up to 5 entries, no create option and deletion
        // allowed.
        if (countTaps == 5)
        {
            GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.ShowSelectSavedGameUI("Select saved game",
                5,
                false,
                true,
                OnSavedGameSelected);
        }
    }

    public void OnSavedGameSelected(GooglePlayGames.BasicApi.SavedGame.SelectUIStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
        // Only resets the tap count, so five more taps reopen the list.
        countTaps = 0;
    }

    public void SwitchQuality()
    {
        StartCoroutine(ChangeQuality());
    }

    private IEnumerator ChangeQuality()
    {
        yield return new WaitForSeconds(0.05f);
        // currentQuality goes 0, 1, -1, 0. Reaching 1 means low (objects hidden, 20 fps, one level
        // down) and is stored as -1. The next call reaches 0 and restores them with 30 fps and one
        // level up.
        currentQuality++;

        if (currentQuality == 0)
        {
            foreach (GameObject g in toHide)
            {
                g.SetActive(true);
            }
            Application.targetFrameRate = 30;
            QualitySettings.IncreaseLevel();
        }
        if(currentQuality == 1)
        {
            foreach (GameObject g in toHide)
            {
                g.SetActive(false);
            }
            Application.targetFrameRate = 20;
            QualitySettings.DecreaseLevel();
            currentQuality = -1;
        }
    }
}
