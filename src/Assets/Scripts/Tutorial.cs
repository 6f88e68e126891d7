using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

// The advisor of the main scene: leads a new player along the tutorial quests
// 4 -> 5 -> 6 -> 13 -> 14 -> 7 -> 8 (QuestManager.RewardQuest and ShowTutorialInfo call the steps).
// PlayerPrefs "tutorial": 1 running, 2 done here (the deck builder's part is next), 3 deck builder's part running, 0 all done.
// PlayerPrefs "tutbtns": 0 menu hidden and the first attacks guarded, 1 menu shown with only the war room open, 2 all buttons open.
public class Tutorial : MonoBehaviour
{
    public GameObject panel;
    public Text bubble;
    public GameObject[] arrows;     // 0 the map, 1 the quest button, 2 the card hand, 3 the menu button
    public Button[] lockedBtns;     // the menu's buttons that open at the end (HQ, shop, career, new campaign)

    public bool showHand = true;
    public bool showMenuBtns = true;
    public int currentStep = 0;

    private DataManager dm;
    private System.Action onNext;

    private void Awake()
    {
        panel.SetActive(false);
        ShowArrow(-1);
    }

    private void Start()
    {
        dm = GlobalVars.dm;
        // back in the main scene (from the war room) while the tutorial runs
        if (GlobalVars.fl != null && PlayerPrefs.GetInt("tutorial") == 1 && dm.data.playerD.startCountryID != -1)
        {
            Restore();
            if (dm.data.playerD.rewardAvailable[0])
            {
                ShowArrow(1);
            }
        }
    }

    public void SetDM(DataManager toSet)
    {
        dm = toSet;
    }

    // on a load while the tutorial runs: the step counter from the current quest, the flags and the orders again
    public void Init()
    {
        Restore();
        // Outside the running tutorial the counter is set to the last step, and no bubble is
        // restored.
        if (PlayerPrefs.GetInt("tutorial") != 1)
        {
            currentStep = 8;
            return;
        }

        // A bubble that is already up stays as it is, and only the step counter is set.
        bool shown = panel.activeSelf;
        switch (dm.data.playerD.currentQuests[0])
        {
            case 4:
                currentStep = 2;
                if (!shown) SecondStep(true);
                break;
            case 5:
                currentStep = 3;
                if (!shown) ThirdStep(true);
                break;
            case 6:
                currentStep = 4;
                if (!shown) FourthStep(true);
                break;
            case 13:
                currentStep = 5;
                if (!shown) PlayCardStep(true);
                break;
            // Quests 14 and 7 both come after Step(6), so they share the counter.
            case 14:
                currentStep = 6;
                if (!shown) WarRoomStep();
                break;
            case 7:
                currentStep = 6;
                if (!shown) SixthStep(true);
                break;
            case 8:
                currentStep = 7;
                if (!shown) SeventhStep(true);
                break;
        }
        if (dm.data.playerD.rewardAvailable[0])
        {
            ShowArrow(1);
        }
    }

    // choose the start country
    public void FirstStep(bool fromQuest = false)
    {
        ReadFlags();
        if (!fromQuest)
        {
            Step(1);
        }
        Show(Loca.GetString("tutorial.first"));
        ShowArrow(0);
    }

    // quest 4: the advisor's first orders, read when the bubble is closed
    public void SecondStep(bool fromQuest = false)
    {
        if (!fromQuest)
        {
            // -1 means no quest yet. Only that first call sets quest 4 and deals the hand. Once
            // the chain has moved past quest 4, the call returns without a bubble.
            if (dm.data.playerD.currentQuests[0] == -1)
            {
                dm.data.playerD.currentQuests[0] = 4;
                GlobalVars.cm.CreateHand(); // the first campaign stays in this scene: its hand is dealt now, shown at PlayCardStep
            }
            if (dm.data.playerD.currentQuests[0] != 4)
            {
                return;
            }
            Step(2);
        }
        Show(Loca.GetString("tutorial.second"));
        ShowArrow(1);
        // onNext is cleared in Next, so this runs once, when this bubble is closed.
        onNext += FirstOrdersRead;
    }

    // quest 5: spy on a neighbour
    public void ThirdStep(bool fromQuest = false)
    {
        if (!fromQuest)
        {
            Step(3);
        }
        Show(Loca.GetString("tutorial.third"));
        ShowArrow(0);
    }

    // quest 6: conquer a country
    public void FourthStep(bool fromQuest = false)
    {
        if (!fromQuest)
        {
            Step(4);
        }
        Show(Loca.GetString("tutorial.fourth"));
        ShowArrow(0);
    }

    // quest 13: play the card that gives 2 CMD
    public void PlayCardStep(bool fromQuest = false)
    {
        if (!fromQuest)
        {
            Step(5);
            showHand = true;
            GlobalVars.cm.ShowCardPanels();
        }
        Show(Loca.GetString("tutorial.playcard"));
        ShowArrow(2);
    }

    // after quest 13 the menu opens (quest 14, the war room); after quest 14 the treasure hunt (quest 7)
    public void SixthStep(bool fromQuest = false)
    {
        if (!fromQuest)
        {
            Step(6);
            // Only the first pass (tutbtns 0) detours to the war room step. Later calls show the
            // treasure text.
            if (PlayerPrefs.GetInt("tutbtns") == 0)
            {
                PlayerPrefs.SetInt("tutbtns", 1);
                // The flags are read again after the pref is set, so showMenuBtns is already true
                // when the menu is shown.
                ReadFlags();
                GlobalVars.mm.ShowMenuBtns();
                WarRoomStep();
                return;
            }
        }
        Show(Loca.GetString("tutorial.sixth"));
        ShowArrow(0);
    }

    // quest 14: open the war room from the menu
    public void WarRoomStep()
    {
        Show(Loca.GetString("tutorial.warroom"));
        ShowArrow(3);
        GlobalVars.mm.ShowNotification(3);
    }

    // quest 8: the advisor's last orders, read when the bubble is closed
    public void SeventhStep(bool fromQuest = false)
    {
        if (!fromQuest)
        {
            Step(7);
        }
        Show(Loca.GetString("tutorial.seventh"));
        ShowArrow(1);
        onNext += LastOrdersRead;
    }

    // the quest chain is done: every button opens; the timed offer starts, once per player (0 never started, 2 taken)
    public void EighthStep()
    {
        Step(8);
        PlayerPrefs.SetInt("tutbtns", 2);
        ReadFlags();
        showHand = true;
        if (dm.data.playerD.shopOfferTimestamp == 0)
        {
            dm.data.playerD.shopOfferTimestamp = System.DateTime.Now.AddHours(48).Ticks; // the offer lasts two days
        }
        Show(Loca.GetString("tutorial.eighth"));
        ShowArrow(-1);
    }

    // after a corrupt save was reset: the news, then choose the start country
    public void CorruptStep()
    {
        // FirstStep logs step 1 and points at the map, and its text is then replaced by the news.
        // Closing the bubble shows the first text again without logging a second time.
        FirstStep();
        Show(Loca.GetString("tutorial.corrupt"));
        onNext += () => FirstStep(true);
    }

    public void ShowCareerStep()
    {
        Show(Loca.GetString("tutorial.career"));
        if (showMenuBtns)
        {
            ShowArrow(3);
        }
    }

    public void NatoFormed()
    {
        Show(Loca.GetString("tutorial.nato"));
    }

    public void DontAttack()
    {
        Show(Loca.GetString("tutorial.dontattack"));
    }

    public void TooFar()
    {
        Show(Loca.GetString("tutorial.toofar"));
    }

    public void DifferentCountry(int countryID)
    {
        LookAt(dm.countries[countryID]);
        Show(Loca.GetString("tutorial.different", Loca.GetString(dm.countries[countryID].countryName)));
    }

    // the first AI attack of a campaign waits until the player has read about it
    public void EnemyAttack(Country target, long armySize, AIAttack caller)
    {
        // Stamped when the warning is shown, not when the attack lands.
        dm.data.playerD.firstAIAttack = System.DateTime.Now.Ticks;
        LookAt(target);
        Show(Loca.GetString("tutorial.enemyattack", Loca.GetString(target.countryName), armySize.ToString("N0")));
        // The attack stays held until the player closes this bubble.
        onNext += () => caller.waitAttack = false;
    }

    // the bubble's button
    public void Next()
    {
        panel.SetActive(false);
        GlobalVars.eh.popupOpen = false;
        // onNext is copied and cleared before the call, so a handler that opens the next bubble
        // can subscribe again without being wiped.
        System.Action next = onNext;
        onNext = null;
        if (next != null)
        {
            next();
        }
    }

    private void FirstOrdersRead()
    {
        GlobalVars.qm.FullfilQuest(4);
    }

    private void LastOrdersRead()
    {
        GlobalVars.qm.FullfilQuest(8);
    }

    private void Show(string text)
    {
        bubble.text = text;
        panel.SetActive(true);
        // Cleared again only in Next.
        GlobalVars.eh.popupOpen = true;
    }

    private void ShowArrow(int which)
    {
        for (int i = 0; i < arrows.Length; i++)
        {
            // -1 matches no index and hides every arrow.
            arrows[i].SetActive(i == which);
        }
    }

    private void LookAt(Country c)
    {
        Vector3 v3 = c.transform.position;
        // Keeps the camera's own depth, so only x and y move.
        v3.z = Camera.main.transform.position.z;
        Camera.main.transform.position = v3;
    }

    private void Step(int step)
    {
        currentStep = step;
        Analytics.CustomEvent("tutorial", new Dictionary<string, object> { { "step", step.ToString() } });
    }

    // the flags and the locked buttons as "tutorial" and "tutbtns" say
    private void ReadFlags()
    {
        bool running = PlayerPrefs.GetInt("tutorial") == 1;
        int btns = PlayerPrefs.GetInt("tutbtns");
        // With the tutorial not running, everything shows. While it runs, the hand waits for the
        // first conquest. For example, tutbtns 1 with nothing conquered shows the menu, hides the
        // hand and keeps the locked buttons off.
        showMenuBtns = !running || btns != 0;
        showHand = !running || dm.data.playerD.countriesConquered > 0;
        foreach (Button b in lockedBtns)
        {
            b.interactable = !running || btns == 2;
        }
    }

    private void Restore()
    {
        ReadFlags();
        GlobalVars.mm.HideMenuBtns();
        GlobalVars.mm.ShowMenuBtns();
        if (!showHand)
        {
            GlobalVars.cm.HideCardPanels();
        }
    }
}
