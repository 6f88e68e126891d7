/*
 * Drives the three-slot quest panel. It reads the quest held in each of the player's currentQuests
 * slots, shows the filled slots as packed buttons and opens a details popup for one of them. It
 * counts progress up to each quest's goal and pays the reward when it is claimed.
 * RefreshQuestInfos stores savedID, savedSlot and savedButton, and RewardQuest, StartAD and
 * FinishAdQuest all act on those, so the popup must be opened before they run. Chains and tutorial
 * steps follow nextQuestID, and every follow-up quest is put into slot 0; treasure quests 9 to 12
 * can instead be advanced by a video ad, with a timed fallback when no ad is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

/// <summary>
/// One quest definition, edited in the Inspector through questConfig. Quests are addressed by their
/// index in that array, and id is read only by the special reward check for quest 8.
/// </summary>
[System.Serializable]
public class Quest
{
    public int id;
    public string keyTitle;
    public string keyDesc;
    public int rewardType; //0 gold, 1 cash, 2 cmd, 3 spy, 4 treasure, 5 booster, 6-8 card, 9 all cards
    public int rewardAmount;
    /// <summary>
    /// Number of progress steps needed. Progress stops at this value, and the reward becomes
    /// claimable when it is reached exactly.
    /// </summary>
    public int progressGoal;
    /// <summary>
    /// 0 means the quest is not chained and shows no tutorial button. -1 ends the tutorial chain
    /// and starts the timed quest 15. Any other value is the questConfig index put into slot 0
    /// after claiming.
    /// </summary>
    public int nextQuestID;
    public bool randomQuest;
}

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by quest number as stored in currentQuests. RefreshQuestInfos and RewardQuest also
    /// overwrite entries at runtime (the reward of quest 8, the nextQuestID of quest 6), and those
    /// changes last for the session.
    /// </summary>
    public Quest[] questConfig;
    /// <summary>
    /// Three buttons and three placeholders, filled from the left with the non-empty slots, so
    /// button index and slot index differ whenever an earlier slot is empty.
    /// </summary>
    public GameObject[] questBtns;
    public GameObject[] questPlaceHolders;
    public GameObject[] particleGlows;
    public Sprite[] rewardSprites;
    /// <summary>
    /// Index 0 is a quest in progress, 1 a claimable quest, 2 a chained quest in progress and 3 a
    /// claimable chained quest (see RefreshButtons).
    /// </summary>
    public Sprite[] questIcons;
    /// <summary>
    /// One sprite per treasure quest 9 to 12, looked up as quest number minus 9.
    /// </summary>
    public Sprite[] treasureIcons;
    public GameObject questInfos;
    public GameObject blockClicks;
    public GameObject claimBtn;
    public GameObject tutBtn;
    public Text questTitle;
    public Text questDescription;
    public Text questProgress;
    public Image rewardIcon;
    public Text rewardAmount;
    public GameObject adBtn;
    public Text adText;
    public GameObject treasureImg;
    public Tutorial tutorial;
    public GameObject questFinished;
    public Button bBtn;

    /// <summary>
    /// Set by RefreshQuestInfos: the questConfig index, the save-data slot 0 to 2, and the packed
    /// button index the popup was opened from.
    /// </summary>
    private int savedID;
    private int savedSlot;
    private int savedButton;
    /// <summary>
    /// Set once the no-ad countdown runs out; it lets the ad button finish the quest without
    /// showing an ad.
    /// </summary>
    private bool skipAd;
    /// <summary>
    /// Countdown in seconds. -10 is the idle marker and is compared exactly in Update and
    /// RefreshQuestInfos.
    /// </summary>
    private float noAdDelay = -10;

    private DataManager dm;

    private void Awake()
    {
        // Registered in Awake, before any Start runs, so other components can reach this manager
        // and the tutorial from their own Start.
        GlobalVars.qm = this;
        GlobalVars.tut = tutorial;
    }

    // Start is called before the first frame update
    void Start()
    {
        // dm is taken from GlobalVars here, so anything passed to SetDM before the first frame is
        // replaced.
        dm = GlobalVars.dm;
        StartCoroutine(InitAds());
    }

    public void OpenInfos(int whichQuest)
    {
        // Does nothing while GlobalVars.ma reports a selection. Otherwise it plays the open sound,
        // shows the popup behind a click blocker that calls HideInfos on an outside click, and
        // fills the popup.
        if (!GlobalVars.ma.selected)
        {
            ScriptableObject.CreateInstance<SoundPlayer>().Init("open", true);
            questInfos.SetActive(true);
            blockClicks.SetActive(true);
            blockClicks.GetComponent<CloseClick>().BlockClicks(HideInfos);
            RefreshQuestInfos(whichQuest);
        }
    }

    /// <summary>
    /// whichQuest is a packed button index: j counts the non-empty slots seen so far, and the last
    /// slot visited while j equals whichQuest wins. Example: with currentQuests [-1, 7, 3] and
    /// whichQuest 0, slot 0 (-1) is picked first and then slot 1, giving quest 7 in slot 1.
    /// whichQuest is expected to be below the number of non-empty slots, matching the buttons
    /// RefreshButtons shows.
    /// </summary>
    private void RefreshQuestInfos(int whichQuest)
    {
        int realQuest = -1;
        int j = 0;
        for (int i = 0; i < 3; i++)
        {
            if (j == whichQuest)
            {
                realQuest = dm.data.playerD.currentQuests[i];
                savedSlot = i;
            }
            if(dm.data.playerD.currentQuests[i] != -1)
            {
                j++;
            }
        }

        // The reward for quest 8 depends on the tutorial flag: 500 gold when PlayerPrefs
        // "tutorial" is non-zero, otherwise the spy reward (type 3). The config entry itself is
        // changed, so RewardQuest pays what is shown here.
        if(questConfig[realQuest].id == 8)
        {
            if(PlayerPrefs.GetInt("tutorial") != 0)
            {
                questConfig[realQuest].rewardType = 0;
                questConfig[realQuest].rewardAmount = 500;
            }
            else
            {
                questConfig[realQuest].rewardType = 3;
                questConfig[realQuest].rewardAmount = 3;
            }
        }

        questTitle.text = Loca.GetString(questConfig[realQuest].keyTitle);
        questDescription.text = Loca.GetString(questConfig[realQuest].keyDesc);
        rewardIcon.sprite = rewardSprites[questConfig[realQuest].rewardType];
        rewardAmount.text = questConfig[realQuest].rewardAmount.ToString("N0");
        // Progress comes from the slot and the goal from the config, e.g. "label 2/5".
        questProgress.text = Loca.GetString("quest.progress") + " " + dm.data.playerD.questProgres[savedSlot] + "/" + questConfig[realQuest].progressGoal;
        savedButton = whichQuest;
        savedID = realQuest;

        // Quests 9 to 12 are the treasure quests, and each shows its own treasure image.
        if (realQuest > 8 && realQuest < 13 )
        {
            treasureImg.SetActive(true);
            treasureImg.GetComponent<Image>().sprite = treasureIcons[realQuest - 9];
        }else
        {
            treasureImg.SetActive(false);
        }

        // A finished quest shows the claim button instead of any ad option.
        if (dm.data.playerD.rewardAvailable[savedSlot] == true)
        {
            claimBtn.SetActive(true);
            questFinished.SetActive(true);
            adBtn.SetActive(false);
        }else
        {
            claimBtn.SetActive(false);
            questFinished.SetActive(false);
            if(realQuest > 8 && realQuest < 13)
            {
                adBtn.SetActive(true);
                adBtn.GetComponentInChildren<Text>().text = Loca.GetString("questad.button" + (realQuest - 9));
                // With no ad ready, the button starts disabled and a 20-second countdown is armed
                // once. When Update turns that into skipAd, the next refresh enables the button
                // with the skip text, and StartAD then completes the quest without an ad.
                if (!Advertisement.IsReady())
                {
                    if (skipAd)
                    {
                        adText.text = Loca.GetString("quest.skipad");
                        adBtn.GetComponent<Button>().interactable = true;
                    }else
                    {
                        adText.text = Loca.GetString("quest.noad");
                        adBtn.GetComponent<Button>().interactable = false;
                        if (noAdDelay == -10) noAdDelay = 20;
                    }
                }else
                {
                    // A ready ad cancels any pending countdown or skip.
                    skipAd = false;
                    noAdDelay = -10;
                    adText.text = Loca.GetString("quest.watchad");
                    adBtn.GetComponent<Button>().interactable = true;
                }
            }else
            {
                adBtn.SetActive(false);
            }
        }
        // Chained quests (nextQuestID not 0) get the tutorial help button. This reads the slot
        // again, which yields the same quest as realQuest.
        if (questConfig[dm.data.playerD.currentQuests[savedSlot]].nextQuestID != 0)
        {
            tutBtn.SetActive(true);
        }
        else
        {
            tutBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the popup and starts the tutorial step that matches the quest last opened. The checks
    /// are separate ifs, not an else chain.
    /// </summary>
    public void ShowTutorialInfo()
    {
        questInfos.SetActive(false);
        
        if (questConfig[savedID].nextQuestID == 5)
        {
            tutorial.SecondStep(true);
        }

        if (questConfig[savedID].nextQuestID == 6)
        {
            tutorial.ThirdStep(true);
        }

        if(savedID == 6)
        {
            tutorial.FourthStep(true);
        }
        if(savedID == 7)
        {
            tutorial.SixthStep(true);
        }

        if (savedID == 13)
        {
            tutorial.PlayCardStep(true);
        }

        if (savedID == 14)
        {
            tutorial.WarRoomStep();
        }

        if (questConfig[savedID].nextQuestID == -1)
        {
            tutorial.SeventhStep(true);
        }
    }

    public void HideInfos()
    {
        questInfos.SetActive(false);
    }

    /// <summary>
    /// Hides all three buttons first, then reveals one button per non-empty slot from the left.
    /// This keeps the buttons packed and matches the index mapping in RefreshQuestInfos; claimable
    /// quests also get the glow.
    /// </summary>
    public void RefreshButtons()
    {
        int j = 0;
        for (int k = 0; k < 3; k++)
        {
            questBtns[k].SetActive(false);
            questPlaceHolders[k].SetActive(true);
        }
        for (int i = 0; i < 3; i++)
        {
            if (dm.data.playerD.currentQuests[i] != -1)
            {
                questBtns[j].SetActive(true);
                questPlaceHolders[j].SetActive(false);
                if (dm.data.playerD.rewardAvailable[i] == true)
                {
                    particleGlows[j].SetActive(true);
                    if (dm.data.playerD.currentQuests[i] != -1 && questConfig[dm.data.playerD.currentQuests[i]].nextQuestID != 0)
                    {
                        // The icon sits on the second Image found in the button's hierarchy. Index
                        // 3 marks a claimable chained quest, and 1 a claimable plain one.
                        questBtns[j].GetComponentsInChildren<Image>()[1].sprite = questIcons[3];
                    }else
                    {
                        questBtns[j].GetComponentsInChildren<Image>()[1].sprite = questIcons[1];
                    }
                }else
                {
                    particleGlows[j].SetActive(false);
                    if (dm.data.playerD.currentQuests[i] != -1 && questConfig[dm.data.playerD.currentQuests[i]].nextQuestID != 0)
                    {
                        // Index 2 is used for a chained quest still in progress, and 0 for a plain
                        // one.
                        questBtns[j].GetComponentsInChildren<Image>()[1].sprite = questIcons[2];
                    }
                    else
                    {
                        questBtns[j].GetComponentsInChildren<Image>()[1].sprite = questIcons[0];
                    }
                }
                j++;
            }
        }
    }

    /// <summary>
    /// Adds one step to the slot holding questID, the last match if several slots hold it; a quest
    /// not in any slot gets nothing. Progress is capped at progressGoal, so calls after the goal
    /// change nothing. Example: with goal 3, progress 2 becomes 3 and the quest turns claimable.
    /// </summary>
    public void FullfilQuest(int questID)
    {
        int whichQuest = -1;

        for(int i = 0; i < 3; i++)
        {
            if(dm.data.playerD.currentQuests[i] == questID)
            {
                whichQuest = i;
            }
        }

        if(whichQuest != -1)
        {
            if (dm.data.playerD.questProgres[whichQuest] < questConfig[questID].progressGoal)
            {
                dm.data.playerD.questProgres[whichQuest]++;
            }

            if (dm.data.playerD.questProgres[whichQuest] == questConfig[questID].progressGoal)
            {
                dm.data.playerD.rewardAvailable[whichQuest] = true;
            }
        }

        // Buttons, and the popup if open, are redrawn so the new progress and any claim button
        // show at once.
        RefreshButtons();
        if (questInfos.activeSelf)
        {
            RefreshQuestInfos(savedButton);
        }
    }

    /// <summary>
    /// Same counting as FullfilQuest but addressed by slot. The ad path uses it, because it already
    /// knows savedSlot.
    /// </summary>
    private void FullfilQuestBySlot(int slot)
    {
        if (dm.data.playerD.questProgres[slot] < questConfig[dm.data.playerD.currentQuests[slot]].progressGoal)
        {
            dm.data.playerD.questProgres[slot]++;
        }
        if (dm.data.playerD.questProgres[slot] == questConfig[dm.data.playerD.currentQuests[slot]].progressGoal)
        {
            dm.data.playerD.rewardAvailable[slot] = true;
        }

        RefreshButtons();
    }

    /// <summary>
    /// Pays the quest stored by the last RefreshQuestInfos, empties its slot, closes the popup and
    /// clears the popup flag on GlobalVars.eh, then advances the chain and the tutorial. Types 3
    /// and 4 ignore rewardAmount: type 3 makes all three spies available with their events removed.
    /// Type 9 gives rewardAmount of each of the three card resources.
    /// </summary>
    public void RewardQuest()
    {
        Player pl = GlobalVars.pl;

        switch(questConfig[savedID].rewardType)
        {
            case 0:
                pl.ChangeGold(questConfig[savedID].rewardAmount);
                break;
            case 1:
                pl.ChangeCash(questConfig[savedID].rewardAmount);
                break;
            case 2:
                pl.ChangeCmdPoints(questConfig[savedID].rewardAmount);
                break;
            case 3:
                pl.data.spyAvailable[0] = true;
                pl.data.spyAvailable[1] = true;
                pl.data.spyAvailable[2] = true;
                GlobalVars.eh.RemoveAllEvents("spy");
                pl.RefreshSpyCDs();
                break;
            case 4:
                pl.ActivateTreasure();
                break;
            case 5:
                dm.data.cardD.boosters += questConfig[savedID].rewardAmount;
                break;
            case 6:
                pl.ChangeCardRes(0, questConfig[savedID].rewardAmount);
                break;
            case 7:
                pl.ChangeCardRes(1, questConfig[savedID].rewardAmount);
                break;
            case 8:
                pl.ChangeCardRes(2, questConfig[savedID].rewardAmount);
                break;
            case 9:
                pl.ChangeCardRes(0, questConfig[savedID].rewardAmount);
                pl.ChangeCardRes(1, questConfig[savedID].rewardAmount);
                pl.ChangeCardRes(2, questConfig[savedID].rewardAmount);
                break;
        }

        // The slot is cleared before follow-ups are assigned, because the next quest is written
        // into slot 0.
        pl.data.currentQuests[savedSlot] = -1;
        pl.data.questProgres[savedSlot] = 0;
        pl.data.rewardAvailable[savedSlot] = false;

        questInfos.SetActive(false);
        blockClicks.SetActive(false);
        GlobalVars.eh.popupOpen = false;

        if (questConfig[savedID].nextQuestID != 0)
        {
            if (questConfig[savedID].nextQuestID == -1)
            {
                // End of the tutorial chain. The "quest" event is added from now with 10800, and
                // the notification comes 108000000000 ticks later, which at 100 ns per tick is
                // 10800 s (3 hours). Slot 0 then holds quest 15.
                GlobalVars.eh.AddBaseEvent("quest", System.DateTime.Now.Ticks , 10800);
                GlobalVars.nh.ScheduleQuestNotification(System.DateTime.Now.Ticks + 108000000000);
                dm.data.playerD.currentQuests[0] = 15;
            }

            // With a non-zero tutorial flag, the claimed quest drives the next tutorial step, and
            // quest 6 is redirected to 13 first so the checks below see 13. With the flag at 0,
            // quest 6 instead grants a treasure and leads to quest 7.
            if (PlayerPrefs.GetInt("tutorial") != 0)
            {
                if (savedID == 6)
                {
                    questConfig[savedID].nextQuestID = 13;
                }

                if (questConfig[savedID].nextQuestID == 5)
                {
                    tutorial.ThirdStep();
                }

                if (questConfig[savedID].nextQuestID == 6)
                {
                    tutorial.FourthStep();
                }

                if(questConfig[savedID].nextQuestID == 13)
                {
                    tutorial.PlayCardStep();
                }

                if (questConfig[savedID].nextQuestID == 8)
                {
                    tutorial.SeventhStep();
                    GlobalVars.pl.JumpToPlayerCountry();
                }

                if (savedID == 13)
                {
                    tutorial.SixthStep();
                    GlobalVars.hq.RefreshAll();
                }

                if(savedID == 14)
                {
                    tutorial.SixthStep();
                }

                if (questConfig[savedID].nextQuestID == -1)
                {
                    tutorial.EighthStep();
                    // The tutorial flag becomes 2 after the last step.
                    PlayerPrefs.SetInt("tutorial", 2);
                    GlobalVars.mm.ShowMenuBtns();
                }
            }else
            {
                if (savedID == 6)
                {
                    pl.ActivateTreasure();
                    questConfig[savedID].nextQuestID = 7;
                }
            }
            // -1 has no follow-up, so slot 0 keeps the quest 15 set above.
            if (questConfig[savedID].nextQuestID != -1)
            {
                
                dm.data.playerD.currentQuests[0] = questConfig[savedID].nextQuestID;
            }
        }

        // Quests 15 and 16 chain by ID here, regardless of nextQuestID: 15 leads to 16, and 16
        // leads to 17, in slot 0.
        if (savedID == 15)
        {
            dm.data.playerD.currentQuests[0] = 16;
        }
        if (savedID == 16)
        {
            dm.data.playerD.currentQuests[0] = 17;
        }

        RefreshButtons();
    }

    /// <summary>
    /// Polls every 0.5 s until the ad system is initialized and an ad is ready, then ends. It
    /// stores nothing; RefreshQuestInfos checks readiness again itself.
    /// </summary>
    private IEnumerator InitAds()
    {
        while (!Advertisement.isInitialized || !Advertisement.IsReady())
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// With skipAd set, clears the flag and completes the quest directly. Otherwise it shows the
    /// default ad placement (null id), and only a Finished result in AdWatched counts.
    /// </summary>
    public void StartAD()
    {
        if (skipAd)
        {
            skipAd = false;
            FinishAdQuest();
        }else
        {
            var options = new ShowOptions { resultCallback = AdWatched };
            Advertisement.Show(null, options);
        }
    }

    /// <summary>
    /// Treasure quests report their achievement as 100 % complete, and quest 12 also sets
    /// bermudaUnlocked and enables bBtn. The popup is then hidden, the stored slot is advanced, and
    /// the popup is reopened from the same button so it shows the new progress or the claim button.
    /// </summary>
    private void FinishAdQuest()
    {
        switch (savedID)
        {
            case 9: Social.ReportProgress("YOUR_ACHIEVEMENT_ID_FIGHTER", 100.0, (bool success) => {
            });
                break;
            case 10: Social.ReportProgress("YOUR_ACHIEVEMENT_ID_VETERAN", 100.0, (bool success) => {
            });
                break;
            case 11: Social.ReportProgress("YOUR_ACHIEVEMENT_ID_WARGOD", 100.0, (bool success) => {
            });
                break;
            case 12: Social.ReportProgress("YOUR_ACHIEVEMENT_ID_BERMUDACOMMAND", 100.0, (bool success) => {
            });
                dm.data.playerD.bermudaUnlocked = true;
                bBtn.interactable = true;
                break;
        }

        
        HideInfos();


        FullfilQuestBySlot(savedSlot);

        OpenInfos(savedButton);
    }

    public void SetDM(DataManager toSet)
    {
        dm = toSet;
    }

    /// <summary>
    /// Skipped or failed ads give nothing.
    /// </summary>
    void AdWatched(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            FinishAdQuest();
        }
    }

    /// <summary>
    /// Counts the no-ad delay down each frame; once it reaches 0 or below, skipAd is set and the
    /// timer returns to the idle -10. Example: armed at 20, it goes negative after about 20 s of
    /// frames and the skip unlocks.
    /// </summary>
    void Update()
    {
        if (noAdDelay > 0)
        {
            noAdDelay -= Time.deltaTime;
        }
        if (noAdDelay <= 0 && noAdDelay != -10)
        {
            skipAd = true;
            noAdDelay = -10;
        }
    }
}
