/*
 * Holds the player's saved data and drives the main HUD: the loading screen, command points, cash,
 * gold, income, card resources, spy cooldowns, and the win and name-entry panels. Loading is a
 * timed chain: Start shows the loading image, an outside caller runs LoadFinished, and timed
 * Invokes then run FadeLoading, DelayedFade and HideLoading in turn. HideLoading fetches the
 * timers and sets checkDelay, which lets Update tick the countdowns once per second. A win runs
 * GameWon, then the online score check in ScoresChecked, then SetRankText, then ClaimReward, which
 * resets the game and starts a new campaign, possibly after name entry. Most mutators end with
 * RefreshDisplay, which also recomputes overallIncome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;    // TextMeshPro
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;   // Text

/// <summary>
/// Holds the player's state and drives the main HUD.
/// </summary>
public class Player : MonoBehaviour
{
    // Cash + CMD
    public Player_Data_v2 data;

    public Text cmdText;

    public Text cashText;

    public TextMeshProUGUI incomeText;

    public Text goldText;

    public Text[] spyCDsText;

    public Image[] spyImgs;

    public GameObject[] jailImgs;

    public Text nextTurnTxt;

    public Text cmdCostTxt;

    public Text[] cardResTxt;

    public Text fpsTxt;

    public TreasureHunter treasure;

    public GameObject wonPanel;

    public Text goldReward;

    public GameObject blockClicks;

    public Text wonScore;

    public Text wonCountryTxt;

    public Image loadingImg;

    public Text loadingHint;
    public GameObject scoreLoadingSpinner;
    public GameObject testServerWarning;

    public GameObject enterNamePanel;

    public InputField nameField;

    public Text errorText;

    public Button confirmName;

    private Country[] countries;
    /// <summary>
    /// Seconds until the next "cmd" event. Update counts it down locally and refetches it from the
    /// event handler once it passes zero.
    /// </summary>
    private int incomeTime;
    private EventHandler eHandler;
    /// <summary>
    /// Cooldown seconds for the three spies. Update counts them down, and RefreshSpyCDs reloads
    /// them from the event handler.
    /// </summary>
    private int[] spyCDs;
    private DataManager dm;
    /// <summary>
    /// 999 is a sentinel. Update does not decrement it, so the per-second tick and the spy refresh
    /// in RefreshDisplay stay off until HideLoading sets it to 0.1.
    /// </summary>
    private float checkDelay = 999f;

    public bool loadFinished;

    /// <summary>
    /// Set by ScoresChecked while the win panel is open, and paid out by ClaimReward.
    /// </summary>
    private int savedReward;

    private long savedSeconds;

    /// <summary>
    /// Remembered from LoadFinished so that HideLoading can open the deckbuilder instead of dealing
    /// a hand.
    /// </summary>
    private bool saveNewGame;

    /// <summary>
    /// True when the game is already won on load. ScoresChecked then skips sending the campaign
    /// end.
    /// </summary>
    private bool wonFromAppStart;
    public Material zombieMat;
    public GameObject[] zombieShields;

    private void Awake() => GlobalVars.pl = this;

    private void Start()
    {
        // The int overload of Random.Range excludes the upper bound, so hint keys 0 through 10 are
        // used.
        int hintNum = UnityEngine.Random.Range(0, 11);
        this.loadingHint.text = Loca.GetString("general.loading.hint" + hintNum);

        this.loadingImg.gameObject.SetActive(true);

        if (GlobalVars.dm.testServer)
        {
            this.testServerWarning.SetActive(true);
        }
    }

    private void LoadedFlag() => PlayerPrefs.SetInt("firstLoad", 1);

    public void LoadFinished(bool newGame = false)
    {
        GlobalVars.debugLoading.text = Loca.GetString("general.loading");
        this.dm = GlobalVars.dm;
        // data must be assigned before JumpToSavedCam, which reads the saved camera position from
        // it.
        this.data = this.dm.data.playerD;
        this.countries = this.dm.countries;
        this.JumpToSavedCam();
        GlobalVars.iap.Init();

        this.saveNewGame = newGame;

        GlobalVars.mm.CheckTalentPoints();

        foreach (Country country in this.countries)
        {
            country.InitCountryData();
            country.SetZombies();
        }
        // First step of the timed chain: 0.5 s to FadeLoading, 1 s more to DelayedFade, then 0.5 s
        // more to HideLoading.
        this.Invoke("FadeLoading", 0.5f);
    }

    public void JumpToPlayerCountry()
    {
        Vector3 v3 = this.dm.countries[this.data.startCountryID].transform.position;
        // Centres on the start country's x and y but uses a fixed depth instead of the country's
        // own z.
        v3.z = -90f;
        Camera.main.transform.position = v3;
    }

    public void JumpToSavedCam()
    {
        Vector3 v3;
        v3 = new Vector3();
        // A zero z is taken to mean no position was saved, so the camera stays where it is.
        if (this.data.lastCamZ != 0f)
        {
            v3 = new Vector3(this.data.lastCamX, this.data.lastCamY, this.data.lastCamZ);
            Camera.main.transform.position = v3;
        }
    }

    private void FadeLoading() => this.Invoke("DelayedFade", 1f);

    private void DelayedFade()
    {
        this.loadingImg.CrossFadeAlpha(0.0f, 0.5f, false);
        // GetComponentsInChildren includes the loading image's own Image first, so index 1 is the
        // first child image, which fades along with it.
        this.loadingImg.GetComponentsInChildren<Image>()[1].CrossFadeAlpha(0.0f, 0.5f, false);

        this.eHandler = GlobalVars.eh;
        this.eHandler.StartHandler();
        for (int i = 0; i < this.countries.Length; i++)
        {
            // A startCountryID of -1 means no campaign is running, so countries get the reset look
            // instead of their saved state.
            if (this.data.startCountryID != -1)
            {
                this.countries[i].RefreshDisplay();
            }
            else
            {
                this.countries[i].ResetDisplay();
            }
        }

        this.Invoke("HideLoading", 0.5f);
    }

    private void HideLoading()
    {
        this.loadingImg.gameObject.SetActive(false);
        this.incomeTime = this.eHandler.GetSecondsOfEventType("cmd");
        this.spyCDs = this.eHandler.GetSpyCooldowns();
        this.RefreshDisplay();

        this.treasure.treasureActive = this.dm.data.playerD.treasureActive;

        this.loadFinished = true;

        // A new game goes to the deckbuilder scene. Otherwise a hand is dealt only when a campaign
        // is running.
        if (this.saveNewGame)
        {
            this.Invoke("LoadDeckbuilder", 0.5f);
        }
        else if (this.dm.data.playerD.startCountryID != -1)
        {
            this.GetComponent<CardManager>().CreateHand();
        }

        this.RefreshDisplay();
        // Enables the per-second tick in Update now that incomeTime and spyCDs are loaded.
        this.checkDelay = 0.1f;
        // CountriesLeft returning 0 means the game was won while the app was closed. Returning -1
        // forces a reset.
        if (GlobalVars.dm.CountriesLeft() == 0)
        {
            this.wonFromAppStart = true;
            Debug.Log("fromstart");
            this.GameWon();
        }

        if (GlobalVars.dm.CountriesLeft() == -1)
        {
            this.ResetGame();
        }
    }

    public void LoadDeckbuilder() => SceneManager.LoadSceneAsync("deckbuilder");

    public void LoadGlobe() => SceneManager.LoadSceneAsync("globe");

    public void ResetGame()
    {
        if (this.eHandler != null)
        {
            this.eHandler.active = false;
        }

        this.dm = GlobalVars.dm;
        // The "running" flag is cleared only when the "tutorial" preference is 0 or 2.
        if (PlayerPrefs.GetInt("tutorial") == 2 || PlayerPrefs.GetInt("tutorial") == 0)
        {
            PlayerPrefs.SetInt("running", 0);
        }

        // With no loaded data, the full reset path is taken. Otherwise ResetGame(false) keeps the
        // flags.
        if (this.dm.data == null)
        {
            this.dm.ResetGame(true);
        }
        else
        {
            this.dm.ResetGame(false); // keeps flags
        }

        this.dm.SaveData();
        this.countries = this.dm.countries;
        if (this.dm != null)
        {
            foreach (Country country in this.countries)
            {
                country.data.hasBonusCmd = false;
                country.RefreshDisplay();
                country.ResetDisplay();
            }
        }

        this.GetComponent<CardManager>().DestroyHand();
        // Re-read after the reset so the HUD shows the player data the reset left in dm.
        this.data = this.dm.data.playerD;

        this.RefreshDisplay();
    }

    public void ChangeCmdPoints(int delta)
    {
        this.data.cmdPoints += delta;
        // Any error from the notification update is swallowed, so the point change and the display
        // refresh still happen.
        try
        {
            this.RefreshNotifications();
        }
        catch
        {
        }

        this.RefreshDisplay();
    }

    private void RefreshNotifications()
    {
        // The preference holds a target command point count, with 0 meaning no notification. A
        // target at or below the current points clears the notification.
        int notificationAt = PlayerPrefs.GetInt("notification");
        if (notificationAt != 0 && notificationAt > this.data.cmdPoints)
        {
            int secondsLeft = 0;
            if (notificationAt == this.data.cmdPoints + 1)
            {
                secondsLeft = GlobalVars.eh.GetSecondsOfEventType("cmd");
            }
            else
            {
                // Each further point takes 1200 s. Example: target 5, current 2, next event in 300
                // s, gives 1200*(5-2-1)+300 = 2700 s.
                secondsLeft = (1200 * (notificationAt - this.data.cmdPoints - 1)) + GlobalVars.eh.GetSecondsOfEventType("cmd");
            }

            GlobalVars.nh.SendCMDNotification(secondsLeft);
        }
        else
        {
            GlobalVars.nh.ClearCMDNotification();
        }
    }

    public void SetCmdPoints(int toSet)
    {
        this.data.cmdPoints = toSet;
        this.RefreshNotifications();
        this.RefreshDisplay();
    }

    public void ChangeCash(long delta)
    {
        this.data.cash += delta;
        this.RefreshDisplay();
    }

    public void ChangeGold(int delta)
    {
        this.data.gold += delta;
        // Gold is mirrored to PlayerPrefs. It is saved online only while a campaign is running.
        PlayerPrefs.SetInt("gold", this.data.gold);
        if (this.dm.data.playerD.startCountryID != -1)
        {
            this.StartCoroutine(GlobalVars.com.SaveGame());
        }

        this.RefreshDisplay();
    }

    public void RefreshSpyCDs() => this.spyCDs = this.eHandler.GetSpyCooldowns();

    public void ChangeCardRes(int type, int amount)
    {
        // type indexes the three card resources (0..2), matching cardResTxt.
        this.data.cardResources[type] += amount;
        if (amount > 0)
        {
            // Speed 1 restarts the bounce that StopCardResAni froze with speed 0.
            this.cardResTxt[type].transform.parent.GetComponent<UnityEngine.Animation>()["cardres_bounce"].speed = 1f;
            this.cardResTxt[type].transform.parent.GetComponent<UnityEngine.Animation>().Play();
        }

        this.RefreshDisplay();
    }

    public void StopCardResAni()
    {
        for (int i = 0; i < 3; i++)
        {
            // Time 0 with speed 0, then Play, holds each bounce on its first frame.
            this.cardResTxt[i].transform.parent.GetComponent<UnityEngine.Animation>()["cardres_bounce"].time = 0f;
            this.cardResTxt[i].transform.parent.GetComponent<UnityEngine.Animation>()["cardres_bounce"].speed = 0f;
            this.cardResTxt[i].transform.parent.GetComponent<UnityEngine.Animation>().Play();
        }
    }

    public void ActivateTreasure()
    {
        this.data.treasureActive = true;
        this.treasure.treasureActive = true;
    }

    public void RefreshDisplay()
    {
        this.cmdText.text = this.data.cmdPoints + "/" + this.data.cmdMax;
        this.cashText.text = this.data.cash.ToString("N0") + "$";
        this.goldText.text = this.data.gold.ToString("N0");
        // overallIncome is rebuilt on every refresh. Only player countries count, and effect 1
        // adds 25%. Example: income 100 with the effect gives RoundToInt(125) = 125.
        this.data.overallIncome = 0;
        foreach (Country c in this.dm.countries)
        {
            float factor = 1f;
            if (c.hasEffect(1))
            {
                factor += 0.25f;
            }

            if (c.data.playerCountry)
            {
                this.data.overallIncome += Mathf.RoundToInt(c.data.income * factor);
            }
        }

        this.incomeText.text = Loca.GetString("general.income") + ": <sprite name=\":income:\"> " + this.data.overallIncome.ToString("N0") + "$";
        // Forces layout so firstOverflowCharacterIndex reflects the new text. If the text
        // overflows, the localized label is dropped.
        Canvas.ForceUpdateCanvases();
        if (this.incomeText.firstOverflowCharacterIndex != -1)
        {
            this.incomeText.text = "<sprite name=\":income:\"> " + this.data.overallIncome.ToString("N0") + "$";
        }

        // Spies are redrawn only after loading, because spyCDs is null until HideLoading fills it.
        if (this.checkDelay <= 0f)
        {
            this.RefreshSpies();
        }

        this.cardResTxt[0].text = this.data.cardResources[0].ToString("N0");
        this.cardResTxt[1].text = this.data.cardResources[1].ToString("N0");
        this.cardResTxt[2].text = this.data.cardResources[2].ToString("N0");
    }

    public void JailAnimation(int which) => this.jailImgs[which].SetActive(true);

    /// <summary>
    /// Redraws the three spy slots. A slot on cooldown shows the time and is dimmed to alpha 0.2.
    /// Otherwise its text is cleared, its jail image is hidden, and it is fully white only if the
    /// spy is available.
    /// </summary>
    private void RefreshSpies()
    {
        for (int i = 0; i < 3; i++)
        {
            if (this.spyCDs[i] > 0)
            {
                this.spyCDsText[i].text = Utility.FormatSeconds(this.spyCDs[i]);
                this.spyImgs[i].color = new Color(1f, 1f, 1f, 0.2f);
            }
            else
            {
                this.spyCDsText[i].text = string.Empty;
                this.jailImgs[i].SetActive(false);
                if (this.data.spyAvailable[i])
                {
                    this.spyImgs[i].color = Color.white;
                }
                else
                {
                    this.spyImgs[i].color = new Color(1f, 1f, 1f, 0.2f);
                }
            }
        }
    }

    public void BuyCMD()
    {
        // A point costs 80% of income, rounded. Example: income 1000 costs 800. Nothing happens if
        // cash is short.
        long cmdCost = Mathf.RoundToInt(this.data.overallIncome * 0.8f);
        if (this.data.cash >= cmdCost)
        {
            this.ChangeCmdPoints(1);
            this.ChangeCash(-cmdCost);
        }
    }

    private bool allCountriesWon()
    {
        bool all = true;
        // Checks 43 entries of countriesWon. The result is false if any one of them is false.
        for (int i = 0; i < 43; i++)
        {
            if (this.dm.data.playerD.countriesWon[i] == false)
            {
                all = false;
            }
        }

        return all;
    }

    public void GameWon()
    {
        this.scoreLoadingSpinner.SetActive(true);
        this.wonPanel.SetActive(true);
        this.eHandler.active = false;
        this.blockClicks.GetComponent<CloseClick>().BlockClicks(null, true);
        this.wonCountryTxt.text = "-" + Loca.GetString(this.dm.countries[this.dm.data.playerD.startCountryID].countryName) + "-";
        Camera.main.GetComponent<ZoomMap>().enabl = false;

        // Achievements are reported when the start country had not been won before, or when every
        // country is already won. The start country is marked won and saved first.
        if (this.dm.data.playerD.countriesWon[this.dm.data.playerD.startCountryID] == false || this.allCountriesWon())
        {
            this.dm.data.playerD.countriesWon[this.dm.data.playerD.startCountryID] = true;
            this.dm.SaveData();
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_1", 100, (bool success) =>
           {
           });
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_2", 1, (bool success) =>
            {
            });
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_3", 1, (bool success) =>
            {
            });
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_4", 1, (bool success) =>
            {
            });

            if (this.dm.data.cardD.cthulhuPlayedEarly)
            {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_5", 100, (bool success) =>
                {
                });
            }
        }

        this.wonScore.text = Loca.GetString("general.postingscore") + "...";
        // Starts the async chain: the score check calls ScoresChecked, which calls SetRankText.
        this.StartCoroutine(GlobalVars.com.CheckOnlineScore(new CommunicationManager.CommunicationResult(this.ScoresChecked)));
    }

    public void ScoresChecked(JSonObject result)
    {
        bool onlineScoreOk = false;

        long onlineSeconds = 0;
        long serverTimeCheck = 0;
        // Code 200000 counts as success. The second '~'-separated field is read as the server time
        // in seconds, and a failed parse leaves it 0.
        if (result != null && result.responseCode == 200000)
        {
            string[] resultSplit = result.data.Split('~');

            long.TryParse(resultSplit[1], out serverTimeCheck);
        }

        // The server duration is used only when it is more than 86400 s (one day) and below the
        // upper bound.
        if (serverTimeCheck != 0 && this.dm.data.playerD.onlineCampaignStarted != 0 && (serverTimeCheck - this.dm.data.playerD.onlineCampaignStarted) > 86400 && (serverTimeCheck - this.data.onlineCampaignStarted) < 1296000)
        {
            // 15 days
            onlineScoreOk = true;
            onlineSeconds = serverTimeCheck - this.data.onlineCampaignStarted;
        }

        if (this.wonPanel.activeSelf)
        {
            if (!onlineScoreOk)
            {
                // Local fallback: DateTime ticks are 100 ns, so dividing by 1000 and then 10000
                // gives seconds. Example: 36,000,000,000 ticks gives 3600 s.
                onlineSeconds = ((System.DateTime.Now.Ticks - this.dm.data.playerD.campaignStarted) / 1000) / 10000;
            }

            this.savedSeconds = onlineSeconds;
            // The base reward of 250 is raised by talent 10's percentage. Example: talents[10] = 2
            // and talentValues[10] = 5 give 250*1.10 = 275.
            int reward = Mathf.RoundToInt(250f * ((1f + (GlobalVars.dm.data.playerD.talents[10] * GlobalVars.talentValues[10]) / 100f)));
            this.goldReward.text = reward.ToString("N0");
            this.savedReward = reward;
        }

        try
        {
            // Without a campaign id, or after a win found on load, SetRankText(null) runs directly
            // and shows the not-found text. Exceptions are swallowed.
            if (this.wonFromAppStart == false && this.dm.data.playerD.campaignID != string.Empty)
            {
                this.StartCoroutine(GlobalVars.com.SendCampaignEnd(new CommunicationManager.CommunicationResult(this.SetRankText)));
            }
            else
            {
                this.SetRankText(null);
            }
        }
        catch
        {
        }
    }

    public void SetRankText(JSonObject rankText)
    {
        if (this.wonPanel.activeSelf)
        {
            // rank stays -1 when rankText is null. The later responseCode check is then
            // short-circuited and never dereferences null.
            int rank = -1;

            if (rankText != null)
            {
                // Response code 200104 clears the stored player name, so name entry is shown after
                // ClaimReward.
                if (rankText.responseCode == 200104)
                {
                    this.data.playerName = string.Empty; // reset when name is removed anywhere
                }

                if (!int.TryParse(rankText.data, out rank))
                {
                    rank = -1;
                }
            }

            // Code 200102 shows the not-found text even when a rank parsed.
            if (rank != -1 && rankText.responseCode != 200102)
            {
                this.wonScore.text = Loca.GetString("general.wonrank") + " " + rank;
            }
            else
            {
                this.wonScore.text = Loca.GetString("highscore.notfound");
            }

            this.scoreLoadingSpinner.SetActive(false);
        }
    }

    public void ClaimReward()
    {
        // This runs before startCountryID is cleared, so ChangeGold also saves online.
        GlobalVars.pl.ChangeGold(this.savedReward);
        this.dm.data.cardD.boosters += 3; // free booster every win
        this.dm.data.playerD.countWins++;
        this.dm.data.playerD.countriesConquered = 43; // force correct counter, should already be
        this.dm.SaveData();
        Camera.main.GetComponent<ZoomMap>().enabl = true;
        this.blockClicks.SetActive(false);
        GlobalVars.eh.popupOpen = false;
        this.wonPanel.SetActive(false);
        string myEvent = "gameWon";
        var parameters = new Dictionary<string, object>();
        parameters.Add("country", this.dm.data.playerD.startCountryID.ToString());
        parameters.Add("duration", this.savedSeconds);
        parameters.Add("winstotal", this.dm.data.playerD.countWins);

        Analytics.CustomEvent(myEvent, parameters);
        // Cleared before ResetGame so the refreshes that follow treat the game as having no
        // campaign.
        this.data.startCountryID = -1;
        GlobalVars.dm.showCountrySelection = false;
        this.ResetGame();
        this.RefreshDisplay();
        if (string.IsNullOrEmpty(this.dm.data.playerD.playerName))
        {
            this.ShowEnterName();
        }
        else
        {
            GlobalVars.mm.NewCampaign(true);
        }
    }

    public void ShowEnterName()
    {
        this.confirmName.interactable = true;
        this.blockClicks.SetActive(true);
        this.blockClicks.GetComponent<CloseClick>().BlockClicks(new CloseClick.Closed(this.CloseNameEnter));
        this.enterNamePanel.SetActive(true);
    }

    public void ConfirmNameEnter()
    {
        // The server reply arrives in NameEntered.
        this.StartCoroutine(GlobalVars.com.SendPlayerName(this.nameField.text, new CommunicationManager.CommunicationName(this.NameEntered)));
    }

    public void NameEntered(string result)
    {
        if (result != null)
        {
            // "0" means success. Codes 1 to 5 get localized messages, and any other reply is shown
            // as is. A null reply changes nothing and leaves the panel open.
            if (result == "0")
            {
                this.data.playerName = this.nameField.text;
                this.enterNamePanel.SetActive(false);
                this.blockClicks.GetComponent<CloseClick>().ClearCallbacks();
                this.blockClicks.SetActive(false);
                GlobalVars.mm.NewCampaign(true);
            }
            else
            {
                this.errorText.text = result;
                if (result == "1")
                {
                    this.errorText.text = Loca.GetString("error.user.nametaken");
                }

                if (result == "2")
                {
                    this.errorText.text = Loca.GetString("error.user.toolong");
                }

                if (result == "3")
                {
                    this.errorText.text = Loca.GetString("error.user.tooshort");
                }

                if (result == "4")
                {
                    this.errorText.text = Loca.GetString("error.user.specialchars");
                }

                if (result == "5")
                {
                    this.errorText.text = Loca.GetString("error.user.notallowed");
                }
            }
        }
    }

    public void CloseNameEnter()
    {
        this.enterNamePanel.SetActive(false);
        // Closing without a name still starts the new campaign.
        GlobalVars.mm.NewCampaign(true);
    }

    /// <summary>
    /// Refresh counters.
    /// </summary>
    /// <param name="status">Pause or resume.</param>
    private void OnApplicationPause(bool status)
    {
        // On resume, the timers are refetched, since Update did not count them down while paused.
        if (status == false && this.loadFinished)
        {
            this.incomeTime = this.eHandler.GetSecondsOfEventType("cmd");
            this.nextTurnTxt.text = Utility.FormatSeconds(this.incomeTime);
            this.RefreshSpyCDs();
        }
    }

    public int SpiesAvailable()
    {
        int i = 0;
        // Counts how many of the first three spies are available, from 0 to 3.
        if (this.data.spyAvailable[0])
        {
            i++;
        }

        if (this.data.spyAvailable[1])
        {
            i++;
        }

        if (this.data.spyAvailable[2])
        {
            i++;
        }

        return i;
    }

    /// <summary>
    /// experience = 315 + (level - 1)^1.9 * 185
    /// level = ((xp-315) / 185)^(1/1.9).
    /// </summary>
    /// <returns>The player level, at least 1.</returns>
    public int GetLevel()
    {
        int levelCalc = 0;

        // Inverse of the XP formula, floored. Example: xp 500 gives (185/185)^(1/1.9) = 1, so
        // level 2. xp 315 gives level 1.
        levelCalc = Mathf.FloorToInt(Mathf.Pow((this.data.xp - 315) / 185f, 1f / 1.9f));
        return Mathf.Max(levelCalc + 1, 1);
    }

    public int GetSpentPoints()
    {
        // A missing or short array is replaced by 11 zeros, dropping any values it held.
        if (this.data.talents == null || this.data.talents.Length < 11)
        {
            this.data.talents = new int[11];
        }

        int pointsSpent = 0;
        for (int i = 0; i < 11; i++)
        {
            pointsSpent += this.data.talents[i];
        }

        // Levels above maxLevel count as spent points. Example: maxLevel + 3 adds 3.
        if (this.GetLevel() > GlobalVars.maxLevel)
        {
            pointsSpent += this.GetLevel() - GlobalVars.maxLevel;
        }

        return pointsSpent;
    }

    /// <summary>
    /// Unity Update method.
    /// </summary>
    private void Update()
    {
        // While the 999 sentinel is set, the timer is frozen and the tick below cannot run.
        if (this.checkDelay != 999f)
        {
            this.checkDelay -= Time.deltaTime;
        }

        if (this.dm != null && this.checkDelay <= 0f && this.dm.data.playerD.startCountryID != -1)
        {
            // Adding 1 after each pass, instead of resetting to 1, keeps the tick at about once
            // per second even when frames vary.
            this.checkDelay++;
            this.incomeTime--;
            // incomeTime is an int, so this fires at -1 and refetches the time for the next cmd
            // event.
            if (this.incomeTime < -0.2f)
            {
                this.incomeTime = this.eHandler.GetSecondsOfEventType("cmd");
            }

            if (this.spyCDs[0] > 0)
            {
                this.spyCDs[0]--;
            }

            if (this.spyCDs[1] > 0)
            {
                this.spyCDs[1]--;
            }

            if (this.spyCDs[2] > 0)
            {
                this.spyCDs[2]--;
            }

            // spy cd out = refresh
            if (this.spyCDs[0] < 0 || this.spyCDs[1] < 0 || this.spyCDs[2] < 0)
            {
                this.RefreshSpyCDs();
            }

            this.nextTurnTxt.text = Utility.FormatSeconds(this.incomeTime);

            this.RefreshSpies();
        }
    }
}
