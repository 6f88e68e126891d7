/*
 * Keeps one DataManager alive across scenes and owns the player's save data: it builds fresh state
 * for new games and resets, loads the local save (with a backup fallback) and a cloud copy, and
 * writes saves as Base64 text. Local and cloud loads report their outcome to GlobalVars.start,
 * which decides how the game continues, while AfterLoad finishes a loaded save and hands control
 * to the loader and tutorial. The private dataLoaded flag is shared state: LoadData and ResetGame
 * clear it, AfterLoad and ResetGame set it, and SaveData writes nothing while it is false. Scene
 * loads refresh the countries array, which InitData, ResetData and InitStartCountry all index in
 * step with data.countryD.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Chooses between the two server addresses in Awake; editor platforms use the test address
    /// whatever this is set to.
    /// </summary>
    public bool testServer;

    /// <summary>
    /// The active save. InitData replaces it, LoadData fills it from disk, and SaveData serializes
    /// it.
    /// </summary>
    public Data_v4 data;
    /// <summary>
    /// Server copy of the save. LoadCloudSave clears it to null first, so it stays null when no
    /// saveData response decodes.
    /// </summary>
    public Data_v4 cloudData;
    public UnitData[] unitTypes;
    public Country[] countries;

    public string[,] locaKeys;

    /// <summary>
    /// Filled by SetCardResource with every country the player does not own, in shuffled order.
    /// </summary>
    public List<Country> toSet;
    public GameObject musicPrefab;

    /// <summary>
    /// Gates SaveData. It is false from the start of LoadData until AfterLoad reaches its deck
    /// check, and false while ResetGame rebuilds the data, so a half-built save is not written over
    /// the file.
    /// </summary>
    private bool dataLoaded;
    private bool cloudLoaded;

    /// <summary>
    /// Checked by ResetData to decide whether the tutorial's country selection step is shown again.
    /// </summary>
    public bool showCountrySelection;

    // Use this for initialization
    private void Awake()
    {
        // The first instance registers itself globally, survives scene changes and listens for
        // scene loads. Any later copy destroys its own GameObject.
        if (GlobalVars.dm == null)
        {
            GlobalVars.dm = this;
            DontDestroyOnLoad(this.gameObject);
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }
        else if (GlobalVars.dm != this)
        {
            DestroyImmediate(this.gameObject);
        }

        // Localization is loaded before anything else asks Loca for strings, such as the loading
        // text set in AfterLoad.
        LoadLocalization();
        showCountrySelection = true;

        if (testServer)
        {
            GlobalVars.serverURL = "https://test.gameserver.example";
        }
        else
        {
            GlobalVars.serverURL = "https://live.gameserver.example";
        }
        // Editor platforms always override the server choice made from testServer.
        if ((Application.platform == RuntimePlatform.WindowsEditor)
            || (Application.platform == RuntimePlatform.LinuxEditor))
        {
            GlobalVars.serverURL = "https://test.gameserver.example";
        }
    }

    // Use this for initialization
    private void Start()
    {
        // VSYNC
        QualitySettings.vSyncCount = 0;
        // vSyncCount must be 0, otherwise Unity ignores targetFrameRate and follows the display
        // refresh rate.
        Application.targetFrameRate = 30;
        // The music prefab is only spawned while GlobalVars.fl is unset.
        if(GlobalVars.fl == null)
        {
            Instantiate(musicPrefab);
        }
    }

    /// <summary>
    /// Runs on every scene load. It first re-reads the scene's country array from GlobalVars.mc, so
    /// countries always matches the current map before any init or reset indexes it.
    /// </summary>
    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        countries = GlobalVars.mc.countries;
        // if we load the main scene, then data is avaible and we will call LoadFinished to spawn the stuff
        if ((scene.name == "main") && (GlobalVars.fl != null))
        {
            // Only the main scene, and only when GlobalVars.fl is set, triggers spawning and
            // quest-button setup.
            GlobalVars.pl.LoadFinished();

            GlobalVars.qm.SetDM(this);
            GlobalVars.qm.RefreshButtons();
        }
    }

    /// <summary>
    /// Tries the primary file and then the backup. Each failure sends an analytics event, and the
    /// final result is passed to GlobalVars.start.OnLocalLoaded in every case.
    /// </summary>
    public void LoadLocalSave()
    {
        bool worked = true;
        if (File.Exists(Application.persistentDataPath + "/data"))
        {
            Debug.Log("path: " + Application.persistentDataPath);
            // LoadFile returns null when reading or Base64 decoding fails, and LoadData then
            // reports failure.
            worked = LoadData(LoadFile(Application.persistentDataPath + "/data"), false);
        }
        else
        {
            worked = false;
        }

        if (!worked)
        {
            // Analytics Error
            string eventName = "error";
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("type", "loaderror");

            Analytics.CustomEvent(eventName, eventData);

            Debug.Log("LoadError");
            // check backup file
            if (File.Exists(Application.persistentDataPath + "/backup"))
            {
                // The backup is read with the same Base64 and BinaryFormatter path as the primary
                // file, so SaveData with a "backup" file name produces a readable fallback.
                worked = LoadData(LoadFile(Application.persistentDataPath + "/backup"), false);
            }
            if (worked)
            {
                // Analytic: back up worked
                eventName = "error";
                eventData = new Dictionary<string, object>();
                eventData.Add("type", "filebackup");

                Analytics.CustomEvent(eventName, eventData);

                Debug.Log("File Backup Loaded");
            }
        }
        // Called exactly once per attempt, whether the load succeeded or not, so the start screen
        // always gets an answer.
        GlobalVars.start.OnLocalLoaded(worked);
    }

    /// <summary>
    /// Result is only used when it is non-null and its responseCode equals 200000. Each response is
    /// then handled by its type, and any decode failure marks the whole cloud load as failed.
    /// </summary>
    public void LoadCloudSave(JSonObject result)
    {
        bool worked = true;
        cloudData = null;
        if ((result != null) && (result.responseCode == 200000))
        {
            ResponseList rlist = ResponseList.CreateFromJSON(result.data);
            foreach (JSonObject myResp in rlist.responses)
            {
                if (myResp.type == "saveData")
                {
                    try
                    {
                        // The saveData payload is Base64, then LZW-compressed JSON, parsed into
                        // the current Data_v4 layout.
                        string myData = LZW.Decode(Convert.FromBase64String(myResp.data));
                        cloudData = JsonUtility.FromJson<Data_v4>(myData);
                    }
                    catch
                    {
                        Debug.Log("saveData decode failed!");
                        worked = false;
                    }
                }
                if (myResp.type == "eventData")
                {
                    try
                    {
                        // The eventData payload decodes to a string that is itself Base64.
                        // LoadBinaryEvents decodes it a second time.
                        string myData = LZW.Decode(Convert.FromBase64String(myResp.data));
                        // Writes into cloudData, so a saveData entry must come earlier in the
                        // list. Otherwise cloudData is still null, the call throws, and worked
                        // becomes false.
                        LoadBinaryEvents(myData);
                    }
                    catch
                    {
                        worked = false;
                    }
                }
            }
        }
        else
        {
            worked = false;
        }

        GlobalVars.start.OnCloudLoaded(worked);
    }

    /// <summary>
    /// Reads the format SerializeEvents produces. The EventBinder decides which types the
    /// BinaryFormatter may bind to while it rebuilds the EventData, and only its events list is
    /// kept.
    /// </summary>
    private void LoadBinaryEvents(string eventData)
    {
        byte[] bytez = System.Convert.FromBase64String(eventData);
        BinaryFormatter binForm = new BinaryFormatter();
        binForm.Binder = new EventBinder();
        MemoryStream memStream = new MemoryStream(bytez);
        EventData toLoad = binForm.Deserialize(memStream) as EventData;
        cloudData.playerD.events = toLoad.events;
    }

    // ResetGame triggers a complete reset
    // the gamesave is loaded, so the async version will not be used here
    public void StartNewGame()
    {
        PlayerPrefs.SetInt("tutorial", 1);

        InitData();
        GlobalVars.pl.ResetGame();

        // InitData sets the first quest slot to 4. A brand-new game clears it to -1 again, leaving
        // all three slots empty.
        data.playerD.currentQuests[0] = -1;

        // Start tutorial step 1: The Best Country
        GlobalVars.tut.FirstStep();
        GlobalVars.pl.LoadFinished();
    }

    /// <summary>
    /// Completes a loaded save. It adds missing IDs and scenario unlocks, then either sends the
    /// player to country selection, to the deckbuilder when the deck holds an invalid card, or into
    /// the game with tutorial handling.
    /// </summary>
    public void AfterLoad()
    {
        // UUID for ongoing version of server side statistics
        if (string.IsNullOrEmpty(data.playerD.userServerID))
        {
            // Saves from before the server ID existed get one here, so every loaded save has an
            // ID.
            data.playerD.userServerID = System.Guid.NewGuid().ToString();
        }

        // Scenarios 0 and 3 end up unlocked in every case: a missing list is created with both,
        // and an existing list gets whichever is absent, without duplicates.
        if (data.playerD.scenarioUnlocked == null)
        {
            data.playerD.scenarioUnlocked = new List<int>();
            // unlock Classic and Expert on update
            data.playerD.scenarioUnlocked.Add(0);
            data.playerD.scenarioUnlocked.Add(3);
        }
        else
        {
            // classic is unlocked by default
            if (!data.playerD.scenarioUnlocked.Contains(0))
            {
                data.playerD.scenarioUnlocked.Add(0);
            }
            if (!data.playerD.scenarioUnlocked.Contains(3))
            {
                data.playerD.scenarioUnlocked.Add(3);
            }
        }

        GlobalVars.debugLoading.text = Loca.GetString("general.loading.step5");
        // -1 is the marker InitData and ResetData set before a start country is picked.
        if (data.playerD.startCountryID == -1)
        {
            // the player still have to choose a starting country
            GlobalVars.pl.ResetGame();
            GlobalVars.pl.LoadFinished();
        }
        else
        {
            // check dataintegrity
            // when the players deck contains invalid cards, then the DataManager was not able to correct load the game data
            bool dataFail = false;
            // Saving is enabled here, before the deck check, so both the deckbuilder path and the
            // normal path may save.
            dataLoaded = true;
            foreach (int myCard in data.cardD.deck)
            {
                // Any -1 card in the deck counts as a corrupted load.
                if (myCard == -1)
                {
                    dataFail = true;
                }
            }
            if (dataFail)
            {
                // throw player in the deckbuilder
                PlayerPrefs.SetInt("running", 0);
                GlobalVars.pl.LoadDeckbuilder();
            }
            else
            {
                GlobalVars.pl.LoadFinished();

                // Tutorial value 1 resumes at the second step. Any non-zero value starts the
                // tutorial counter and redraws countries so their tooltips show.
                if (PlayerPrefs.GetInt("tutorial") == 1)
                {
                    GlobalVars.tut.SecondStep();
                }
                if (PlayerPrefs.GetInt("tutorial") != 0)
                {
                    // start tut counter
                    GlobalVars.tut.Init();
                    foreach (Country myC in countries)
                    {
                        // to show tooltips
                        myC.RefreshDisplay();
                    }
                }
                else
                {
                    // this will cause button interaction to reactivate
                    PlayerPrefs.SetInt("tutbtns", 2);
                }
                GlobalVars.qm.RefreshButtons();
            }
        }
    }

    public void SaveData()
    {
        SaveData("data");
    }

    /// <summary>
    /// Each save adds one second to playedTime and increments playedIndex, then writes the
    /// BinaryFormatter bytes as Base64 text. LoadFile reverses that text encoding.
    /// </summary>
    public void SaveData(string filename)
    {
        // Skipped entirely while dataLoaded is false, so calls during loading or a reset write
        // nothing.
        if (dataLoaded)
        {
            data.playedTime = data.playedTime.Add(TimeSpan.FromSeconds(1));
            data.playedIndex++;

            BinaryFormatter binForm = new BinaryFormatter();
            MemoryStream memStream = new MemoryStream();
            binForm.Serialize(memStream, data);
            string serial = Convert.ToBase64String(memStream.GetBuffer());

            using (StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/" + filename))
            {
                sw.Write(serial);
            }
        }
    }

    /// <summary>
    /// Reads the whole file as one Base64 string. A missing file, a read error or invalid Base64
    /// gives null instead of throwing.
    /// </summary>
    private byte[] LoadFile(string file)
    {
        byte[] fileData;
        try
        {
            using (StreamReader sr = new StreamReader(file))
            {
                string line = sr.ReadToEnd();

                sr.Close();
                fileData = Convert.FromBase64String(line);
            }
        }
        catch
        {
            fileData = null;
        }
        return fileData;
    }

    /// <summary>
    /// Deserializes any save version as the Data base type. Version 1.3 is cast straight to
    /// Data_v4, and other non-zero versions are converted through UpdateVersion. The cloud flag
    /// picks cloudData or data as the target.
    /// </summary>
    private bool LoadData(byte[] file, bool cloud)
    {
        // Saving stays blocked after this point until AfterLoad or ResetGame sets the flag again.
        dataLoaded = false;
        bool worked = true;
        Data loader = new Data();
        try
        {
            BinaryFormatter binForm = new BinaryFormatter();
            MemoryStream memStream = new MemoryStream(file);
            loader = binForm.Deserialize(memStream) as Data;
        }
        catch
        {
            worked = false;
        }

        // A version of 0 assigns neither target, so the result then only reflects whether
        // deserialization itself succeeded.
        if (loader.version != 0)
        {
            // Exact float comparison. It matches because the stored value and the literal are the
            // same 1.3f float.
            if (loader.version == 1.3f)
            {
                try
                {
                    if (cloud)
                    {
                        cloudData = (Data_v4)loader;
                    }
                    else
                    {
                        data = (Data_v4)loader;
                    }
                    Debug.Log("Data version: " + data.version);
                }
                catch
                {
                    worked = false;
                }
            }
            else
            {
                Data_v4 myData = new Data_v4();
                try
                {
                    myData.UpdateVersion(loader);
                    if (cloud)
                    {
                        cloudData = myData;
                    }
                    else
                    {
                        data = myData;
                    }
                }
                catch
                {
                    worked = false;
                }
            }
        }
        return worked;
    }

    /// <summary>
    /// Starts over after an unreadable save while keeping what PlayerPrefs still holds: gold, and a
    /// '~'-separated card collection. Analytics events record the reset, the gold amount, and a
    /// lost collection.
    /// </summary>
    public void ResetAfterCoruption()
    {
        PlayerPrefs.SetInt("tutorial", 1);

        InitData();
        GlobalVars.pl.ResetGame();
        data.playerD.currentQuests[0] = -1;
        data.playerD.gold = PlayerPrefs.GetInt("gold");

        // Analytics corrupt data reset
        string eventName = "error";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("type", "corruptreset");
        Analytics.CustomEvent(eventName, eventData);

        // Analytics gold transfered
        eventName = "goldrecovered";
        eventData = new Dictionary<string, object>();
        eventData.Add("amount", data.playerD.gold);
        Analytics.CustomEvent(eventName, eventData);

        Debug.Log("Reset after Corruption with " + data.playerD.gold + " gold");

        string collectionRec = PlayerPrefs.GetString("collection");
        int[] coll = new int[500];

        if (collectionRec != string.Empty)
        {
            string[] split = collectionRec.Split('~');
            for (int i = 0; i < coll.Length; i++)
            {
                // Each slot that does not parse stays 0, so the slot count is 0 for that card. For
                // example, "3~x~5" gives 3, 0 and 5 in the first three slots.
                int.TryParse(split[i], out coll[i]);
            }
            data.cardD.unlockedCards = coll;
        }
        else
        {
            // Analytics collection data lost
            eventName = "error";
            eventData = new Dictionary<string, object>();
            eventData.Add("type", "collectionlost");
            Analytics.CustomEvent(eventName, eventData);

            Debug.Log("Unable to recover Collection.");
        }

        GlobalVars.tut.CorruptStep();
        GlobalVars.pl.LoadFinished();
    }

    private void LoadLocalization()
    {
        // Only German gets its own key file. English and every other system language fall back to
        // "keys_en".
        string language = "en";
        if(Application.systemLanguage == SystemLanguage.English)
        {
            language = "en";
        }
        if(Application.systemLanguage == SystemLanguage.German)
        {
            language = "de";
        }
        TextAsset customText = Resources.Load("keys_" + language) as TextAsset;
        Loca.InitLoca(customText.text);
    }

    /// <summary>
    /// Builds a complete new save: player defaults, one Country_Data per current country, an empty
    /// 500-slot collection with the starter deck, and scenarios 0 and 3 unlocked with 3 selected.
    /// It needs countries to be set already, because countryD is sized from it.
    /// </summary>
    private void InitData()
    {
        data = new Data_v4();
        data.playerD = new Player_Data_v2();
        data.countryD = new Country_Data[countries.Length];
        data.playerD.events = new List<BaseEvent>();
        data.playerD.cash = 110L;
        data.playerD.cmdMax = 20;
        data.playerD.cmdPoints = 0;
        data.playerD.talents = new int[11];
        // UUID for ongoing version of server side statistics
        if (string.IsNullOrEmpty(data.playerD.userServerID))
        {
            data.playerD.userServerID = System.Guid.NewGuid().ToString();
        }

        data.playerD.spyAvailable = new bool[3];
        data.playerD.spyAvailable[0] = false;
        data.playerD.spyAvailable[1] = false;
        data.playerD.spyAvailable[2] = false;
        data.playerD.cardResources = new int[3];

        data.playerD.treasureAvailable = true;
        data.playerD.treasureActive = false;
        GlobalVars.treasure.treasureActive = false;

        data.playerD.currentQuests = new int[3];
        data.playerD.rewardAvailable = new bool[3];
        data.playerD.questProgres = new int[3];

        // Fixed at 43 entries, independent of countries.Length. CountCountriesWon counts across
        // all of them.
        data.playerD.countriesWon = new bool[43];
        for (int i = 0; i < 3; i++)
        {
            data.playerD.currentQuests[i] = -1;
            data.playerD.cardResources[i] = 70;
        }
        data.playerD.currentQuests[0] = 4;

        data.playerD.campaignStarted = DateTime.Now.Ticks;
        // The local Ticks value is stored first. The coroutine runs afterward and may fill in an
        // online start time.
        StartCoroutine(GlobalVars.com.GetOnlineStartStamp());

        // Schedules the ad 120 to 299 minutes ahead in .NET ticks. The integer Range excludes 300,
        // and minutes × 60 × 1000 × 10000 gives ticks, so 120 minutes adds 72,000,000,000 ticks.
        data.playerD.adTimestamp = DateTime.Now.Ticks + UnityEngine.Random.Range(120, 300) * 60 * 1000L * 10000L;

        data.playerD.startCountryID = -1;
        for (int i = 0; i < countries.Length; i++)
        {
            data.countryD[i] = new Country_Data();
            data.countryD[i].cardType = UnityEngine.Random.Range(0, 3);

            float rndJitter;
            rndJitter = UnityEngine.Random.Range(0f, 1f);
            // Jitter is used to represent different economic behavior/growth per country
            data.countryD[i].growthMultiplier = 1f;
            // Later checks overwrite earlier ones, so the lowest matching band wins. Below 0.05
            // gives 1.15, 0.05 to 0.1 gives 0.6, 0.1 to 0.3 gives 0.8, 0.3 to 0.4 gives 0.9, and
            // the rest keep 1.0: 5%, 5%, 20%, 10% and 60%.
            if (rndJitter < 0.4f)
            {
                data.countryD[i].growthMultiplier = 0.9f;
            }
            if (rndJitter < 0.3f)
            {
                data.countryD[i].growthMultiplier = 0.8f;
            }
            if (rndJitter < 0.1f)
            {
                data.countryD[i].growthMultiplier = 0.6f;
            }
            if (rndJitter < 0.05f)
            {
                data.countryD[i].growthMultiplier = 1.15f;
            }

            data.countryD[i].incomeLevel = 1;
            data.countryD[i].income = 25;
            // Base income is 25, raised to 26 by perk 4 and lowered to 24 by perk 10. When both
            // perks are present, perk 10 wins because it is checked last.
            if (countries[i].hasPerk(4))
            {
                data.countryD[i].income = 26;
            }
            if (countries[i].hasPerk(10))
            {
                data.countryD[i].income = 24;
            }
            data.countryD[i].buildingLevels = new int[3];

            data.countryD[i].effects = new List<CountryEffect>();
        }
        foreach (Country myCountry in countries)
        {
            myCountry.InitCountryData();
        }

        // A new Card_Data replaces any earlier one, so the collection and deck start empty before
        // InitStartCollection fills them.
        data.cardD = new Card_Data();
        data.cardD.deck = new List<int>();
        data.cardD.currentHand = new int[3];
        data.cardD.unlockedCards = new int[500];
        data.cardD.boosters = 0;

        data.playerD.lastCamX = 45f;
        data.playerD.lastCamY = 166f;
        data.playerD.lastCamZ = -90f;

        data.playerD.scenarioUnlocked = new List<int>();
        // unlock Classic and Expert on update
        data.playerD.scenarioUnlocked.Add(0);
        data.playerD.scenarioUnlocked.Add(3);
        data.playerD.currentScenario = 3;

        PlayerPrefs.SetInt("notification", 12);
        PlayerPrefs.SetInt("tutbtns", 0);
        InitStartCollection();

        GlobalVars.cm.HideCardPanels();
        GlobalVars.mm.HideMenuBtns();
    }

    /// <summary>
    /// Soft reset for a new campaign. Unlike InitData it keeps cardD's deck and collection, the
    /// selected scenario, scenario unlocks and countriesWon, and it rolls new country armies and
    /// growth based on the current scenario.
    /// </summary>
    private void ResetData()
    {
        data.playerD.events = new List<BaseEvent>();
        data.playerD.cash = 110L;
        data.playerD.cmdMax = 20;
        data.playerD.cmdPoints = 0;
        data.playerD.turn = 0;
        data.cardD.subversionPlayed = 0;
        data.cardD.enlistPlayed = 0;
        data.cardD.cthulhuPlayedEarly = false;

        data.playerD.spyAvailable = new bool[3];
        data.playerD.spyAvailable[0] = false;
        data.playerD.spyAvailable[1] = false;
        data.playerD.spyAvailable[2] = false;
        data.playerD.cardResources = new int[3];

        data.playerD.treasureAvailable = true;
        data.playerD.treasureActive = false;
        data.playerD.treasureLevel = 0;

        data.playerD.cmdChance = 0.15f;

        data.playerD.startCountryID = -1;

        data.playerD.currentQuests = new int[3];
        data.playerD.rewardAvailable = new bool[3];
        data.playerD.questProgres = new int[3];

        data.playerD.countriesConquered = 0;
        data.playerD.natoFormed = false;

        for (int i = 0; i < 3; i++)
        {
            data.playerD.currentQuests[i] = -1;
            data.playerD.cardResources[i] = 70;
        }
        // Runs before quest slot 0 is set back to 4, so the buttons redraw while all three quest
        // slots are still -1.
        GlobalVars.qm.RefreshButtons();
        data.playerD.currentQuests[0] = 4;

        data.playerD.campaignStarted = DateTime.Now.Ticks;
        data.playerD.campaignID = string.Empty;
        StartCoroutine(GlobalVars.com.GetOnlineStartStamp());

        // the first AI attack timestamp
        data.playerD.firstAIAttack = 0;
        data.playerD.chanceAIAttack = 0.1f;

        data.playerD.adTimestamp = DateTime.Now.Ticks + UnityEngine.Random.Range(120, 300) * 60 * 1000L * 10000L;

        data.countryD = new Country_Data[countries.Length];
        for (int i = 0; i < countries.Length; i++)
        {
            data.countryD[i] = new Country_Data();
            // The integer Range excludes its maximum, so the default army is 60 to 69. Scenario 1
            // replaces it with 100–499 (40%) or 1000–4999. Scenario 2 uses 100–299 (40%) or
            // 600–1499.
            data.countryD[i].army1 = UnityEngine.Random.Range(60, 70);
            if (data.playerD.currentScenario == 1)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.4f)
                {
                    data.countryD[i].army1 = UnityEngine.Random.Range(100, 500);
                }
                else
                {
                    data.countryD[i].army1 = UnityEngine.Random.Range(1000, 5000);
                }
            }
            if (data.playerD.currentScenario == 2)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.4f)
                {
                    data.countryD[i].army1 = UnityEngine.Random.Range(100, 300);
                }
                else
                {
                    data.countryD[i].army1 = UnityEngine.Random.Range(600, 1500);
                }
            }

            float rndJitter;
            rndJitter = UnityEngine.Random.Range(0f, 1f);
            // Jitter is used to represent different economic behavior/growth per country
            data.countryD[i].growthMultiplier = 1f;
            if (rndJitter < 0.4f)
            {
                data.countryD[i].growthMultiplier = 0.9f;
            }

            if (rndJitter < 0.3f)
            {
                data.countryD[i].growthMultiplier = 0.8f;
            }
            if (rndJitter < 0.1f)
            {
                data.countryD[i].growthMultiplier = 0.6f;
            }
            if (rndJitter < 0.05f)
            {
                data.countryD[i].growthMultiplier = 1.15f;
            }
            // Scenario 1 overrides the default bands with the same thresholds: 2.5 below 0.05, 0.6
            // up to 0.1, 1.0 up to 0.3, and 1.5 up to 0.4. A roll of 0.4 or above keeps the 1.0
            // set earlier.
            if (data.playerD.currentScenario == 1)
            {
                if (rndJitter < 0.4f)
                {
                    data.countryD[i].growthMultiplier = 1.5f;
                }

                if (rndJitter < 0.3f)
                {
                    data.countryD[i].growthMultiplier = 1f;
                }
                if (rndJitter < 0.1f)
                {
                    data.countryD[i].growthMultiplier = 0.6f;
                }
                if (rndJitter < 0.05f)
                {
                    data.countryD[i].growthMultiplier = 2.5f;
                }
            }
            if (data.playerD.currentScenario == 3)
            {
                // Scenario 3 scales whichever band was rolled, for example 0.8 × 2.1 = 1.68.
                data.countryD[i].growthMultiplier = data.countryD[i].growthMultiplier * 2.1f;
            }

            data.countryD[i].incomeLevel = 1;
            data.countryD[i].income = 25;
            if (countries[i].hasPerk(4))
            {
                data.countryD[i].income = 26;
            }
            if (countries[i].hasPerk(10))
            {
                data.countryD[i].income = 24;
            }
            data.countryD[i].buildingLevels = new int[3];

            data.countryD[i].effects = new List<CountryEffect>();
            data.countryD[i].playerCountry = false;
            data.countryD[i].hasBonusCmd = false;

            // Build timestamps kept on the scene Country objects are cleared here too, not only
            // the save data.
            countries[i].buildTimestamp = new List<long>();
        }
        foreach (Country myCountry in countries)
        {
            myCountry.InitCountryData();
        }

        data.cardD.currentHand = new int[3];
        data.cardD.deckPosition = 0;
        data.cardD.cardsPlayed = 0;

        if (showCountrySelection)
        {
            GlobalVars.tut.FirstStep(true);
        }

        GlobalVars.treasure.treasureActive = false;
    }

    /// <summary>
    /// Must run after startCountryID has been set. It sets up the start country, its perk-based
    /// events and every other country's card resources. It then sets the scenario's difficulty by
    /// distance, reports the campaign start, and continues into the tutorial or the deckbuilder.
    /// </summary>
    public void InitStartCountry()
    {
        // For the start country
        data.countryD[data.playerD.startCountryID].army1 = 130;
        data.countryD[data.playerD.startCountryID].cardResource = 0;
        countries[data.playerD.startCountryID].RefreshDisplay();

        // Event Start
        GlobalVars.eh.StartHandler();

        if (countries[data.playerD.startCountryID].hasPerk(16))
        {
            GlobalVars.eh.AddDevelopmentEvent(data.playerD.startCountryID);
        }

        if (countries[data.playerD.startCountryID].hasPerk(11))
        {
            GlobalVars.eh.AddTroopLossEvent(data.playerD.startCountryID);
        }
        if (countries[data.playerD.startCountryID].hasPerk(18))
        {
            GlobalVars.eh.AddBonusCMDEvent(data.playerD.startCountryID, DateTime.Now.Ticks);
        }
        // Resources are set after the start country has been set up, for every country whose
        // playerCountry flag is false.
        SetCardResource();

        if ((data.playerD.currentScenario == 1) || (data.playerD.currentScenario == 2))
        {
            List<Country> sortedCs = Utility.SortCountryDistance(countries, data.playerD.startCountryID);
            // Entries 1 to 6 of the distance-sorted list get 60–149 troops. Entry 0 is skipped and
            // keeps its army.
            for (int i = 1; i < 7; i++)
            {
                sortedCs[i].data.army1 = UnityEngine.Random.Range(60, 150);
            }
        }
        if (data.playerD.currentScenario == 2)
        {
            List<Country> sortedCs = Utility.SortCountryDistance(countries, data.playerD.startCountryID);
            // Infect the farest country
            sortedCs[countries.Length - 1].data.infection = 0.3f;
            sortedCs[countries.Length - 1].RefreshDisplay();
            sortedCs[countries.Length - 1].data.army1 = UnityEngine.Random.Range(8000, 8200);
        }

        if (data.playerD.currentScenario == 3)
        {
            List<Country> sortedCs = Utility.SortCountryDistance(countries, data.playerD.startCountryID);
            for (int i = 1; i < sortedCs.Count; i++)
            {
                // Exponent defensive formula per distance from the start country, progressive strength
                if(i <= 7)
                {
                    continue;
                }
                else if(i <= 16)
                {
                    sortedCs[i].data.army1 = Mathf.RoundToInt(50 * Mathf.Pow(i - 7, 1.15f)) + 50;
                }
                else if(i <= 39)
                {
                    sortedCs[i].data.army1 = Mathf.RoundToInt(75 * Mathf.Pow(i - 7, 1.2f));
                }
                else
                {
                    sortedCs[i].data.army1 = Mathf.RoundToInt(100 * Mathf.Pow(i - 7, 1.7f));
                }
                
            }
        }

        StartCoroutine(GlobalVars.com.SendCampaignStart());
        if (PlayerPrefs.GetInt("tutorial") == 1)
        {
            GlobalVars.tut.SecondStep();
            GlobalVars.qm.RefreshButtons();
            GlobalVars.mm.ShowMenuBtns();
        }
        else
        {
            // Outside tutorial step 1, the save is written and the deckbuilder opens. SaveData
            // only writes if dataLoaded is already true.
            data.playerD.treasureActive = true;
            SaveData();
            GlobalVars.pl.LoadDeckbuilder();
        }
    }

    /// <summary>
    /// The starter deck has exactly the unlocked copies: 3 Diversity, 5 Mobilization and 2 Recon,
    /// 10 cards in all.
    /// </summary>
    private void InitStartCollection()
    {
        data.cardD.unlockedCards[(int)AllCards.Diversity] = 3;
        data.cardD.unlockedCards[(int)AllCards.Mobilization] = 5;
        data.cardD.unlockedCards[(int)AllCards.Recon] = 2;

        data.cardD.deck.Add((int)AllCards.Diversity);
        data.cardD.deck.Add((int)AllCards.Mobilization);
        data.cardD.deck.Add((int)AllCards.Recon);
        data.cardD.deck.Add((int)AllCards.Mobilization);

        data.cardD.deck.Add((int)AllCards.Diversity);
        data.cardD.deck.Add((int)AllCards.Mobilization);
        data.cardD.deck.Add((int)AllCards.Recon);
        data.cardD.deck.Add((int)AllCards.Mobilization);

        data.cardD.deck.Add((int)AllCards.Diversity);
        data.cardD.deck.Add((int)AllCards.Mobilization);

        PlayerPrefs.SetInt("running", 1);
    }

    /// <summary>
    /// Shuffles the countries the player does not own and gives them card types 0, 1, 2 in
    /// rotation. Countries that share a type are paired in order: the first gets a random 80–109,
    /// and its partner gets 190 minus that, so each pair averages 95. For example, 85 is paired
    /// with 105.
    /// </summary>
    private void SetCardResource()
    {
        toSet = new List<Country>();
        foreach (Country myC in countries)
        {
            if (!myC.data.playerCountry)
            {
                toSet.Add(myC);
            }
        }
        Utility.Shuffle(toSet);
        int typeCount = 0;

        // Holds the first roll of a pair for each type and is cleared back to 0 once the partner
        // has used it.
        int[] twin = new int[3];
        foreach (Country myC in toSet)
        {
            if (twin[typeCount] == 0)
            {
                twin[typeCount] = UnityEngine.Random.Range(80, 110);
                myC.data.cardResource = twin[typeCount];
            }
            else
            {
                myC.data.cardResource = (95 + (95 - twin[typeCount]));
                twin[typeCount] = 0;
            }
            if (myC.hasPerk(6))
            {
                // Perk 6 scales the paired value by 1.5 after pairing, so 105 becomes 158 and the
                // pair no longer averages 95.
                myC.data.cardResource = Mathf.RoundToInt(myC.data.cardResource * 1.5f);
            }
            myC.data.cardType = typeCount;
            typeCount++;
            if (typeCount > 2)
            {
                typeCount = 0;
            }
        }
    }

    /// <summary>
    /// Writes an EventData as BinaryFormatter bytes in Base64, the format LoadBinaryEvents decodes.
    /// </summary>
    public string SerializeEvents(EventData toSerialize)
    {
        BinaryFormatter binForm = new BinaryFormatter();
        MemoryStream memStream = new MemoryStream();
        binForm.Serialize(memStream, toSerialize);
        return System.Convert.ToBase64String(memStream.GetBuffer());
    }

    /// <summary>
    /// Status true means the app is being paused. It then stores the logout time, stores the camera
    /// position when the world canvas exists, and saves, except while GlobalVars.ma has a
    /// selection.
    /// </summary>
    private void OnApplicationPause(bool status)
    {
        GameObject world = GameObject.Find("CanvasWorld");
        if (status && (data != null))
        {
            if (GlobalVars.fl != null)
            {// not on intro scene which caused bugs before
                data.playerD.lastLogout = System.DateTime.Now.Ticks;
                if (world != null)
                {
                    MoveArmy ma = GlobalVars.ma;
                    // store camera pos
                    data.playerD.lastCamX = Camera.main.transform.position.x;
                    data.playerD.lastCamY = Camera.main.transform.position.y;
                    data.playerD.lastCamZ = Camera.main.transform.position.z;
                    if (!ma.selected)
                    {
                        SaveData();
                    }
                }
                else
                {
                    SaveData();
                }
            }
        }
    }

    /// <summary>
    /// Saves on quit if a save exists, skipping the save while an army is selected in the world
    /// view. Unlike pause, it does not check GlobalVars.fl or store the camera.
    /// </summary>
    private void OnApplicationQuit()
    {
        GameObject world = GameObject.Find("CanvasWorld");
        if (data != null)
        {
            if (world != null)
            {
                MoveArmy ma = GlobalVars.ma;
                if (!ma.selected)
                {
                    SaveData();
                }
            }
            else
            {
                SaveData();
            }
        }
    }

    private void OnDestroy()
    {
        // Removes the scene-load handler that Awake added.
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// A hard reset rebuilds everything through InitData. A soft reset clears the command
    /// notification and runs ResetData. Either way saving is blocked during the rebuild and allowed
    /// again afterward.
    /// </summary>
    public void ResetGame(bool hardReset)
    {
        dataLoaded = false;
        if (hardReset)
        {
            InitData();
        }
        else
        {
            GlobalVars.nh.ClearCMDNotification();
            ResetData();
        }
        dataLoaded = true;
    }

    public int CountriesLeft()
    {
        // Leaves out the conquered countries and one more country. For example, 43 countries with
        // 10 conquered gives 32.
        return (countries.Length - data.playerD.countriesConquered - 1);
    }

    public int CountCountriesWon()
    {
        int ret = 0;
        foreach (bool myC in data.playerD.countriesWon)
        {
            if (myC)
            {
                ret++;
            }
        }
        return ret;
    }

    // Update is called once per frame
    private void Update()
    {
        // Only the Windows player build handles Cancel: it saves, then quits.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetAxis("Cancel") > 0f)
            {
                SaveData();
                Application.Quit();
            }
        }
    }
}
