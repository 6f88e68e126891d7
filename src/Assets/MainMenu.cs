/*
 * Runs the main menu overlay: the menu itself, the new-campaign, career, HQ and settings panels,
 * the shop, and the sound, battery-saver and notification preferences kept in PlayerPrefs. Most
 * panels follow one pattern: turn off map zoom through the camera's ZoomMap, show the panel, and
 * register a close method with the blockClicks CloseClick so a click outside closes it. The close
 * method turns zoom back on and restores the card panels and menu buttons. Badge ids are kept in
 * mmNotifies, and the menu button's badge stays lit while that list is non-empty. Awake publishes
 * this instance through GlobalVars, Start reads the shared DataManager, and Update refreshes the
 * shop offer countdown about once a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class MainMenu : MonoBehaviour
{
    public GameObject menuPanel;
    public GameObject blockClicks;
    public GameObject shopPrefab;
    public GameObject newCampPanel;
    public GameObject compPanel;
    public GameObject settingsPanel;
    public GameObject hqPanel;
    public GameObject careerPanel;
    public GameObject notifyMenuBtn;
    public GameObject notifyHQ;
    public GameObject notifyShop;
    public GameObject notifyCareer;
    public GameObject notifyWarRoom;
    public GameObject menuBtns;
    public GameObject settingsButton;
    public Text compensationText;
    public Button warRoomBtn;
    public GameObject[] soundToggle;
    public GameObject[] batteryToggle;
    public Text notNumber;
    public Image sliderImg;
    public Slider notSlider;
    public GameObject loadingImg;
    public RenderQuality renderQual;
    public Text versionText;
    public Image googlePlayLoggedIn;
    public Sprite[] checkMarks;
    /// <summary>
    /// Pending badge ids, following ShowNotification's switch: 0 HQ, 1 career, 2 shop, 3 war room.
    /// Opening the matching panel removes the id.
    /// </summary>
    public List<int> mmNotifies;
    public Dropdown scenarioDD;
    public Text debugLoading;
    public GameObject gplaySignin;
    public GameObject otherSettings;
    public GameObject offerBtn;
    public Text offerTimeLeft;


    private DataManager dm;
    /// <summary>
    /// Gold computed by NewCampaign and credited only when ResetGame actually starts the campaign.
    /// </summary>
    private int savedCompensation;
    /// <summary>
    /// Set when the notification slider moves while settings are open; CloseSettings reads it.
    /// </summary>
    private bool notificationChanged;
    /// <summary>
    /// The career panel instance, created in OpenCareer and destroyed in CloseCareer.
    /// </summary>
    private GameObject currentPanel;
    /// <summary>
    /// Seconds left until Update next refreshes the offer countdown.
    /// </summary>
    private float tick = 1.0f;
    

    void Awake ()
    {
        GlobalVars.debugLoading = debugLoading;
        GlobalVars.mm = this;
    }

    // Use this for initialization
    void Start ()
    {
        // Start replaces the list with an empty one.
        mmNotifies = new List<int>();
        dm = GlobalVars.dm;

        // A stored sound value of 1 means muted, the same value SoundOff writes, so the toggle
        // shows its off state.
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            soundToggle[0].SetActive(false);
            soundToggle[1].SetActive(true);
        }

        if (PlayerPrefs.GetInt("battery") == 1)
        {
            // Invoke finds SetRenderQuality by its name string, so renaming that method silently
            // breaks the delayed switch.
            Invoke("SetRenderQuality", 0.2f);
            batteryToggle[0].SetActive(true);
            batteryToggle[1].SetActive(false);
        }

        notSlider.value = PlayerPrefs.GetInt("notification");
    }

    public void CheckTalentPoints()
    {
        int spentPoints = GlobalVars.pl.GetSpentPoints();
        // One talent point is earned per level above 1. For example, level 5 with 3 points spent
        // gives 5 - 1 - 3 = 1, so the career badge is shown.
        if (GlobalVars.pl.GetLevel() - 1 - spentPoints > 0)
        {
            ShowNotification(1);
        }
    }

    void SetRenderQuality()
    {
        renderQual.SwitchQuality();
    }

    public void ShowMenuNotClosable()
    {
        // With the backdrop button disabled, an outside click cannot close the menu. ResetGame
        // makes it interactable again.
        blockClicks.GetComponent<Button>().interactable = false;
        ShowMenu();
    }

    public void ShowMenu()
    {
        // -1 means no start country has been chosen. This method only disables the war room
        // button.
        if (dm.data.playerD.startCountryID == -1)
            warRoomBtn.interactable = false;
        
        Camera.main.GetComponent<ZoomMap>().enabl = false;
        menuPanel.SetActive(true);
        blockClicks.GetComponent<CloseClick>().BlockClicks(new CloseClick.Closed(HideMenu));

        // Each call creates a new SoundPlayer instance to play the "open" sound.
        ScriptableObject.CreateInstance<SoundPlayer>().Init("open", true);

        gameObject.GetComponent<HQ>().RefreshAll();
    }

    public void HideMenu()
    {
        Camera.main.GetComponent<ZoomMap>().enabl = true;
        menuPanel.SetActive(false);
    }

    public void NewCampaign()
    {
        NewCampaign(false);
    }

    public void NewCampaign(bool forceOpen)
    {
        dm.showCountrySelection = true;
        Camera.main.GetComponent<ZoomMap>().enabl = false;

        savedCompensation = 0;
        menuPanel.SetActive(false);
        newCampPanel.SetActive(true);

        // Compensation tiers by overall income: 5000 gives 50, 10000 gives 100, and 250000 gives
        // 150. Income of exactly 1800 or less gives 0 because the first test is strict.
        int comp = 0;
        if (dm.data.playerD.overallIncome > 1800 && dm.data.playerD.overallIncome < 10000)
            comp = 50;
        if (dm.data.playerD.overallIncome >= 10000 && dm.data.playerD.overallIncome < 100000)
            comp = 100;
        if (dm.data.playerD.overallIncome >= 100000)
            comp = 150;
        
        if (comp > 0)
        {
            compensationText.text = comp.ToString("N0");
            compPanel.SetActive(true);
        }
        else
        {
            compPanel.SetActive(false);
        }

        // Held here rather than paid now, so closing through HideNewCampaign pays nothing. The
        // next NewCampaign call overwrites it.
        savedCompensation = comp;
        
        blockClicks.GetComponent<CloseClick>().BlockClicks(new CloseClick.Closed(HideNewCampaign));
        if(forceOpen)
            blockClicks.GetComponent<Button>().interactable = false;

        //Initialize scenario drop down
        List<Dropdown.OptionData> optData = new List<Dropdown.OptionData>();
        // Dropdown index i stands for scenarioOrder[i]; DropDownChanged and ResetGame depend on
        // the same order. Locked scenarios are listed too.
        for (int i = 0; i < GlobalVars.scenarioOrder.Length; i++)
        {
            Dropdown.OptionData option = new Dropdown.OptionData();
            option.text = Loca.GetString("scenario.name" + GlobalVars.scenarioOrder[i], new string[0]);
            optData.Add(option);
        }
        scenarioDD.ClearOptions();
        scenarioDD.AddOptions(optData);
    }

    public bool ScenarioUnlocked(int id)
    {
        return dm.data.playerD.scenarioUnlocked.Contains(id);
    }

    public void DropDownChanged(int value)
    {
        // Picking a locked scenario falls back to the first entry and opens the shop instead.
        if(!ScenarioUnlocked(GlobalVars.scenarioOrder[value]))
        {
            scenarioDD.value = 0;
            scenarioDD.Hide();
            OpenShop();
        }
    }

    public void HideNewCampaign()
    {
        Camera.main.GetComponent<ZoomMap>().enabl = true;
        newCampPanel.SetActive(false);
    }

    public void ResetGame()
    {
        menuPanel.SetActive(false);
        newCampPanel.SetActive(false);
        blockClicks.GetComponent<Button>().interactable = true;
        Camera.main.GetComponent<ZoomMap>().enabl = true;
        blockClicks.SetActive(false);
        // The compensation and the chosen scenario are written before the player reset runs.
        dm.data.playerD.gold += savedCompensation;
        dm.data.playerD.currentScenario = GlobalVars.scenarioOrder[scenarioDD.value];
        GlobalVars.eh.popupOpen = false;

        GlobalVars.pl.ResetGame();
    }

    public void CardCollection()
    {
        notifyWarRoom.SetActive(false);
        // Id 3 is the war room badge.
        if (mmNotifies.Contains(3))
            mmNotifies.Remove(3);
        if (mmNotifies.Count == 0)
            notifyMenuBtn.SetActive(false);

        GlobalVars.qm.FullfilQuest(14);

        // The camera position is saved with the data before the deckbuilder scene loads
        // asynchronously.
        GlobalVars.dm.data.playerD.lastCamX = Camera.main.transform.position.x;
        GlobalVars.dm.data.playerD.lastCamY = Camera.main.transform.position.y;
        GlobalVars.dm.data.playerD.lastCamZ = Camera.main.transform.position.z;
        GlobalVars.dm.SaveData();
        loadingImg.SetActive(true);
        SceneManager.LoadSceneAsync("deckbuilder");
    }

    public void OpenCareer()
    {
        // A fresh copy is made on every open. Passing false to SetParent keeps the prefab's UI
        // layout relative to this object.
        currentPanel = Instantiate(careerPanel);
        currentPanel.transform.SetParent(transform, false);
        blockClicks.GetComponent<CloseClick>().BlockClicks(new CloseClick.Closed(CloseCareer));
        menuPanel.SetActive(false);
        notifyCareer.SetActive(false);

        GlobalVars.cm.HideCardPanels();
        HideMenuBtns();
    }

    public void CloseCareer()
    {
        if (mmNotifies.Contains(1))
            mmNotifies.Remove(1);
        // Runs after id 1 is removed and re-adds it if unspent points remain, so the badge
        // persists until they are spent.
        CheckTalentPoints();
        if (mmNotifies.Count == 0)
            notifyMenuBtn.SetActive(false);

        Camera.main.GetComponent<ZoomMap>().enabl = true;
        GlobalVars.cm.ShowCardPanels();
        blockClicks.SetActive(false);
        GlobalVars.eh.popupOpen = false;
        ShowMenuBtns();

        Destroy(currentPanel);
    }

    public void OpenHQ()
    {
        hqPanel.SetActive(true);
        blockClicks.GetComponent<CloseClick>().BlockClicks(new CloseClick.Closed(CloseHQ));
        menuPanel.SetActive(false);
        // Stores the HQ's current news date as the last one seen.
        dm.data.playerD.lastNewsDate = gameObject.GetComponent<HQ>().saveCurrentNewsDate;
        notifyHQ.SetActive(false);
        if (mmNotifies.Contains(0))
            mmNotifies.Remove(0);
        if (mmNotifies.Count == 0)
            notifyMenuBtn.SetActive(false);

        GlobalVars.cm.HideCardPanels();
        HideMenuBtns();
    }

    public void CloseHQ()
    {
        hqPanel.SetActive(false);
        Camera.main.GetComponent<ZoomMap>().enabl = true;
        GlobalVars.cm.ShowCardPanels();
        blockClicks.SetActive(false);
        GlobalVars.eh.popupOpen = false;
        ShowMenuBtns();
    }

    public void OpenSettings()
    {
        // Off Android, the Google Play sign-in row is hidden and the remaining settings move up to
        // y = 70.
        if(Application.platform != RuntimePlatform.Android)
        {
            gplaySignin.SetActive(false);
            otherSettings.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 70);
        }

        Camera.main.GetComponent<ZoomMap>().enabl = false;
        settingsPanel.SetActive(true);
        menuPanel.SetActive(false);
        blockClicks.GetComponent<CloseClick>().BlockClicks(new CloseClick.Closed(CloseSettings));
        notificationChanged = false;

        // checkMarks[0] marks signed in and checkMarks[1] signed out. UpdateLoginStatus uses the
        // same mapping.
        if(GlobalVars.gpl.SignedIn())
        {
            googlePlayLoggedIn.sprite = checkMarks[0];
        }
        else
        {
            googlePlayLoggedIn.sprite = checkMarks[1];
        }

    }

    public void UpdateLoginStatus(bool loggedIn)
    {
        // Updates only while settings are visible, because OpenSettings sets the mark again on
        // each open.
        if (settingsPanel.activeSelf)
        {
            if (loggedIn)
            {
                googlePlayLoggedIn.sprite = checkMarks[0];
            }
            else
            {
                googlePlayLoggedIn.sprite = checkMarks[1];
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        tick -= Time.deltaTime;
        if(tick <= 0)
        {
            // DateTime ticks are 100 ns, so dividing by 1000 and then 10000 gives seconds. The
            // integer division truncates before RoundToInt. For example, 30,000,000,000 ticks
            // remaining gives 3000 s. The stored timestamp is compared with local DateTime.Now
            // ticks.
            int offerTimeSec = Mathf.RoundToInt((dm.data.playerD.shopOfferTimestamp - DateTime.Now.Ticks)/1000/10000);
            if (offerTimeSec > 0)
            {
                if (!offerBtn.activeSelf)
                    offerBtn.SetActive(true);

                offerTimeLeft.text = Utility.FormatSeconds(offerTimeSec);
            }
            else
            {
                if (offerBtn.activeSelf)
                    offerBtn.SetActive(false);
            }

            // Resets to a full second and drops any overshoot, so the interval is at least one
            // second.
            tick = 1;
        }
	}

    public void GoogleSignin()
    {
        GlobalVars.gpl.SignOut();
    }

    public void CloseSettings()
    {
        Camera.main.GetComponent<ZoomMap>().enabl = true;
        settingsPanel.SetActive(false);
        // Runs only if the slider moved during this visit, calling ChangeCmdPoints with a change
        // of zero.
        if (notificationChanged)
            GlobalVars.pl.ChangeCmdPoints(0);
    }

    public void OpenShop()
    {
        GameObject shopPanel = Instantiate(shopPrefab);
        // Registers the player's RefreshDisplay as the shop's refresh callback.
        shopPanel.GetComponent<Shop>().RegisterCallback(new Shop.RefreshCallback(GlobalVars.pl.RefreshDisplay));
    }

    public void OpenOffer()
    {
        // sending event to analytics
        Analytics.CustomEvent("offerOpened", new Dictionary<string, object> { });

        // Same setup as OpenShop, then the shop goes straight to its offer view.
        GameObject shopPanel = Instantiate(shopPrefab);
        shopPanel.GetComponent<Shop>().RegisterCallback(new Shop.RefreshCallback(GlobalVars.pl.RefreshDisplay));
        shopPanel.GetComponent<Shop>().ShowOffer();
    }

    public void SoundOff()
    {
        // 1 means muted, matching the check in Start.
        PlayerPrefs.SetInt("sound", 1);
        GlobalVars.pm.StopMusic();
        soundToggle[1].SetActive(true);
        soundToggle[0].SetActive(false);
    }

    public void SoundOn()
    {
        PlayerPrefs.SetInt("sound", 0);
        GlobalVars.pm.NextSong();
        soundToggle[0].SetActive(true);
        soundToggle[1].SetActive(false);
    }

    public void BatteryOff()
    {
        // 0 turns the saver off. Both battery methods call the same SwitchQuality.
        PlayerPrefs.SetInt("battery", 0);
        batteryToggle[1].SetActive(true);
        batteryToggle[0].SetActive(false);
        renderQual.SwitchQuality();
    }

    public void BatteryOn()
    {
        PlayerPrefs.SetInt("battery", 1);
        batteryToggle[0].SetActive(true);
        batteryToggle[1].SetActive(false);
        renderQual.SwitchQuality();
    }

    public void OnNotificationChange(float value)
    {
        notNumber.text = value.ToString();

        // The slider image is green for any value above zero and grey at zero.
        if(value > 0)
            sliderImg.color = GlobalVars.cardGreen;
        else
            sliderImg.color = new Color(0.7f, 0.7f, 0.7f);

        // The cast truncates the float slider value before it is stored.
        PlayerPrefs.SetInt("notification", (int)value);
        notificationChanged = true;
    }

    public void HideMenuBtns()
    {
        menuBtns.SetActive(false);
        settingsButton.SetActive(false);
    }

    public void ShowMenuBtns()
    {
        // While the tutorial allows menu buttons, they are shown and the settings button is
        // hidden; otherwise only the settings button appears.
        if (GlobalVars.tut.showMenuBtns)
        {
            menuBtns.SetActive(true);
            settingsButton.SetActive(false);
        }
        else
        {
            settingsButton.SetActive(true);
        }
    }

    public void ShowNotification(int id)
    {
        // Ids are added only once, so repeated calls do not stack.
        if (!mmNotifies.Contains(id))
            mmNotifies.Add(id);
        switch (id)
        {
            case 0:

                // The HQ badge shows only when a first current quest exists and is not 14, the
                // quest CardCollection fulfils. Otherwise the id is dropped.
                if (GlobalVars.dm.data.playerD.currentQuests != null && GlobalVars.dm.data.playerD.currentQuests.Length > 0 && GlobalVars.dm.data.playerD.currentQuests[0] != 14)
                    notifyHQ.SetActive(true);
                else
                    mmNotifies.Remove(id);
                break;

            case 1:
                notifyCareer.SetActive(true);
                break;

            case 2:
                // The shop badge lights, but its id is removed at once, so the shop alone never
                // lights the menu button.
                notifyShop.SetActive(true);
                mmNotifies.Remove(id);
                break;

            case 3:
                notifyWarRoom.SetActive(true);
                break;
        }

        // Only lights the menu badge. Turning it off is left to the panel openers once the list is
        // empty.
        if (mmNotifies.Count > 0)
            notifyMenuBtn.SetActive(true);
    }
}
