/*
 * Drives the highscore panel. Start builds an all-countries button plus one button per country
 * sorted by localized name, and fills the scenario dropdown; OnEnable resets the filters and
 * routes clicks outside the panel to CloseScore. Changing the country, scenario or day range
 * stores the filter and calls FetchHighscore, which runs CommunicationManager.GetHighscore as a
 * coroutine with ShowHighscore as its callback. ShowHighscore builds TextMeshPro strings with
 * medal sprites, ranks and the player's own rows in green, and CloseScore restores the menu, card
 * panels and map zoom and releases the click blocker.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Highscore : MonoBehaviour
{
    public GameObject countryParent;
    public GameObject countryPrefab;
    public Sprite[] countryIMGs;
    public Sprite allCountries;
    public TextMeshProUGUI nameTxt;
    public TextMeshProUGUI scoreTxt;
    public Dropdown scenSelect;
    public Image[] dayOptions;

    /// <summary>
    /// -1 means all countries, the same id the first button passes to Init.
    /// </summary>
    int currentCountryID = -1;
    int currentScenarioID = 0;
    /// <summary>
    /// Only ChangeDays sets this, to 30 or 0.
    /// </summary>
    int currentDays = 0;
    List<GameObject> createdCountries;
    Image lastCountry;

    private void Start()
    {
        //first is the all countries button
        GameObject createdCountry = Instantiate(countryPrefab);
        createdCountry.GetComponentInChildren<Text>().text = Loca.GetString("highscore.all");
        // Index 1 takes the second Image in the prefab's hierarchy, so the prefab needs at least
        // two.
        createdCountry.GetComponentsInChildren<Image>()[1].sprite = allCountries;
        // Parented before the sorted buttons, so it keeps the first place in the list.
        createdCountry.transform.SetParent(countryParent.transform, false);
        createdCountry.GetComponent<SelectHighscoreCountry>().Init(-1, this);

        //fill all country buttons with country names in array + flags
        createdCountries = new List<GameObject>();
        for (int i = 0; i < GlobalVars.dm.countries.Length; i++)
        {
            createdCountry = Instantiate(countryPrefab);
            createdCountry.GetComponentInChildren<Text>().text = Loca.GetString(GlobalVars.dm.countries[i].countryName);
            // countryIMGs must follow the same order as dm.countries, since both use index i.
            createdCountry.GetComponentsInChildren<Image>()[1].sprite = countryIMGs[i];
            createdCountry.GetComponent<SelectHighscoreCountry>().Init(i, this);
            createdCountries.Add(createdCountry);
        }

        //Needs to be alphabetical AFTER translation!
        createdCountries.Sort(CompareCountry);
        // Parenting in sorted order sets the sibling order after the all-countries button.
        foreach (GameObject button in createdCountries)
        {
            button.transform.SetParent(countryParent.transform, false);
        }

        //Init scenario select and set to current scenario
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        for (int i = 0; i < GlobalVars.scenarioOrder.Length; i++)
        {
            Dropdown.OptionData newOption = new Dropdown.OptionData();
            newOption.text = Loca.GetString("scenario.name" + GlobalVars.scenarioOrder[i]);
            options.Add(newOption);
        }
        scenSelect.ClearOptions();
        scenSelect.AddOptions(options);
        // Indexing with a scenario id gives the dropdown position only because scenarioOrder is
        // its own inverse: scenario 3 sits at position 0.
        scenSelect.value = GlobalVars.scenarioOrder[GlobalVars.dm.data.playerD.currentScenario];

    }

    void OnEnable()
    {
        // Each opening resets to all countries and the player's current scenario.
        currentCountryID = -1;
        currentScenarioID = GlobalVars.dm.data.playerD.currentScenario;
        // ChangeDays(0) selects the 30-day option and already starts a fetch itself.
        ChangeDays(0);
        GlobalVars.mm.blockClicks.SetActive(true);
        // Registers CloseScore as the blocker's callback; CloseScore clears it again.
        GlobalVars.mm.blockClicks.GetComponent<CloseClick>().BlockClicks(CloseScore);
        FetchHighscore();
    }

    public void ChangeCountry(int id)
    {
        currentCountryID = id;
        FetchHighscore();
    }

    public void ChangeScenario()
    {
        // The dropdown value is a position that scenarioOrder turns into an id, so position 0
        // requests scenario 3.
        currentScenarioID = GlobalVars.scenarioOrder[scenSelect.value];
        FetchHighscore();
    }

    /// <summary>
    /// btnID 0 picks 30 days and 1 picks 0; the other option is dimmed to 30% alpha and the chosen
    /// one tinted green. Other ids leave the days unchanged but still must index dayOptions.
    /// </summary>
    public void ChangeDays(int btnID)
    {
        if(btnID == 0)
        {
            currentDays = 30;
            dayOptions[1].color = new Color(1f,1f,1f,0.3f);
        }
        if (btnID == 1)
        {
            currentDays = 0;
            dayOptions[0].color = new Color(1f, 1f, 1f, 0.3f);
        }

        dayOptions[btnID].color = new Color(0.6f, 1f, 0.6f,0.9f);

        FetchHighscore();
    }

    public void ShowHighscore(HighscoreObject toDisplay)
    {
        // A null result shows the not-found text, and nothing is drawn while the panel is
        // inactive.
        if(toDisplay != null && gameObject.activeSelf)
        {
            string getNames = string.Empty;
            string getScores = string.Empty;

            int i = 0;
            // top10Points is read with the same index as top10Names, so it must be at least as
            // long.
            if (toDisplay.top10Names.Length > 0)
            {
                foreach (string name in toDisplay.top10Names)
                {
                    // Every row whose name equals playerName is highlighted, including another
                    // player's row that shares the name.
                    if(name == toDisplay.playerName)
                    {
                        if (i == 0)
                        {
                            // <pos=60> starts the name at a fixed offset after sprite and rank, so
                            // rank 1 renders as the first-place sprite, "1.", then the name.
                            getNames += "<sprite name=\":first:\">" + (i + 1) + ".<pos=60><color=#03ed7a>" + name + "</color>\n";
                        }
                        if (i == 1)
                        {
                            getNames += "<sprite name=\":second:\">" + (i + 1) + ".<pos=60><color=#03ed7a>" + name + "</color>\n";
                        }
                        if (i == 2)
                        {
                            getNames += "<sprite name=\":third:\">" + (i + 1) + ".<pos=60><color=#03ed7a>" + name + "</color>\n";
                        }
                        if (i > 2)
                        {
                            getNames += "<sprite name=\":rest:\">" + (i + 1) + ".<pos=60><color=#03ed7a>" + name + "</color>\n";
                        }
                        getScores += "<color=#03ed7a>" + Utility.FormatSeconds(toDisplay.top10Points[i]) + "</color>\n";
                    }
                    else
                    {
                        if (i == 0)
                        {
                            getNames += "<sprite name=\":first:\">" + (i + 1) + ".<pos=60>" + name + "\n";
                        }
                        if (i == 1)
                        {
                            getNames += "<sprite name=\":second:\">" + (i + 1) + ".<pos=60>" + name + "\n";
                        }
                        if (i == 2)
                        {
                            getNames += "<sprite name=\":third:\">" + (i + 1) + ".<pos=60>" + name + "\n";
                        }
                        if (i > 2)
                        {
                            getNames += "<sprite name=\":rest:\">" + (i + 1) +".<pos=60>" + name + "\n";
                        }
                        getScores += Utility.FormatSeconds(toDisplay.top10Points[i]) + "\n";
                    }
                    i++;
                }
                
            }
            // A separator row goes into both columns so names and scores stay on matching lines.
            getNames += "   <size=20>...</size><pos=60><size=20>...</size>\n";
            getScores += " <size=20>...</size>\n";
            i = 0;
            if (toDisplay.playerScoreNames.Length > 0)
            {
                foreach (string name in toDisplay.playerScoreNames)
                {
                    // Window rows show the server rank instead of a position and carry no sprite;
                    // playerScoreRanks and playerScorePoints are read by the same index as the
                    // names.
                    string rankString = toDisplay.playerScoreRanks[i].ToString() +".<pos=60>";
                    if (name == toDisplay.playerName)
                    {
                        getNames += rankString + "<color=#03ed7a>" + name + "</color>\n";
                        getScores += "<color=#03ed7a>" + Utility.FormatSeconds(toDisplay.playerScorePoints[i]) + "</color>\n";
                    }
                    else
                    {
                        getNames += rankString + name + "\n";
                        getScores += Utility.FormatSeconds(toDisplay.playerScorePoints[i]) + "\n";
                    }
                    i++;
                }
                
            }
            nameTxt.text = getNames;
            scoreTxt.text = getScores;
            // responseCode 0 replaces only the name column; the score column built above stays.
            if (toDisplay.responseCode == 0)
            {
                nameTxt.text = Loca.GetString("highscore.noscore");
            }
        }
        else if (gameObject.activeSelf)
        {
            nameTxt.text = Loca.GetString("highscore.notfound");
        }
    }

    public void FetchHighscore()
    {
        nameTxt.text = Loca.GetString("general.loadingscores");
        // The coroutine runs on this component, so deactivating the panel stops it.
        StartCoroutine(GlobalVars.com.GetHighscore(currentScenarioID, currentCountryID, currentDays, ShowHighscore));
    }

    public void CloseScore()
    {
        GlobalVars.cm.ShowCardPanels();
        GlobalVars.mm.ShowMenuBtns();
        Camera.main.GetComponent<ZoomMap>().enabl = true;
        GlobalVars.mm.blockClicks.SetActive(false);
        GlobalVars.eh.popupOpen = false;
        // Clears the callback registered in OnEnable along with the blocker itself.
        GlobalVars.mm.blockClicks.GetComponent<CloseClick>().ClearCallbacks();
        gameObject.SetActive(false);
    }

    public static int CompareCountry(GameObject o1, GameObject o2)
    {
        // Looks up the localized name through each button's countryID; the all-countries button
        // (-1) is never in the sorted list, where it would index out of range.
        string n1 = Loca.GetString(GlobalVars.dm.countries[o1.GetComponent<SelectHighscoreCountry>().countryID].countryName);
        string n2 = Loca.GetString(GlobalVars.dm.countries[o2.GetComponent<SelectHighscoreCountry>().countryID].countryName);
        // string.Compare uses the current culture, so the order follows the device's culture
        // rules.
        return string.Compare(n1, n2);
    }

    public void ReportUser()
    {
        // Hands a mailto link to the platform's default handler.
        Application.OpenURL("mailto:support@altano.example");
    }
}
