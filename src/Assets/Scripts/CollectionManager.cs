/*
 * Runs the card-collection screen, where the player sees owned cards, builds a ten-slot deck,
 * opens three-card boosters and destroys spare copies for resources. Start reads the saved data
 * held by GlobalVars.dm, prunes the deck if no game is running, and then builds the collection,
 * deck and booster views. Each change to the shared deck and unlockedCards arrays is followed by
 * RefreshCollection and/or RefreshDeck, which throw away and rebuild the UI objects. Clicking a
 * card runs OpenCard, which stores the selection in savedCardID and savedSlot. Later actions such
 * as AddCardToDeck, RemoveCardFromDeck and DestroyCard act on that stored selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class CollectionManager : MonoBehaviour
{
    public GameObject smallCardPrefab;
    public GameObject slotPrefab;
    public GameObject[] allCards;
    public GameObject collection;
    public GameObject deck;
    public Button startBtn;
    public Button clearBtn;
    public GameObject detailView;
    public GameObject blockClicks;
    public FillInCard fillBigCard;
    public Text boosterAvailable;
    public Text[] resCostsTxt;
    public Text[] currentResTxt;
    public Text collectionCount;
    public GameObject removeBtn;
    public GameObject destroyPanel;
    public GameObject noCardsLeft;
    public Image[] destroyRes;
    public Text[] destroyResTxt;
    public Button destroy1;
    public Button destroy10;
    public Sprite[] raritiesSmall;
    public GameObject shopPrefab;
    public GameObject shopBtn;
    public BoosterAnimation boosterAni;
    public GameObject nextPointer;
    public GameObject loadingImg;
    public GameObject confirmPrefab;
    public Sprite[] scenIcons;
    public GameObject scenDeckIconPrefab;

    /// <summary>
    /// UI objects made by the last RefreshDeck; they are destroyed and the list is cleared on each
    /// rebuild.
    /// </summary>
    private List<GameObject> createdDeck;
    /// <summary>
    /// Small wrapper objects made by the last RefreshCollection, one per card id with at least one
    /// copy owned.
    /// </summary>
    private List<GameObject> createdCollection;
    /// <summary>
    /// Card id of the currently opened card, or -1 when no card is open.
    /// </summary>
    private int savedCardID = -1;
    /// <summary>
    /// Deck slot of the opened card, or -1 when it was opened from the collection;
    /// RefreshDestroyPanel and RemoveCardFromDeck use this to tell the two cases apart.
    /// </summary>
    private int savedSlot = -1;
    private DataManager dm;
    /// <summary>
    /// Set from the "running" PlayerPref in Start; while true, deck cards cannot be removed and the
    /// clear button is disabled.
    /// </summary>
    private bool gameInProgress;
    /// <summary>
    /// True while a collection card is open, which makes RefreshDeck label the empty slots as add
    /// targets.
    /// </summary>
    private bool cardOpened;

    public DeckTutorial tutorial;
    public Image boosterImg;
    /// <summary>
    /// Number of copies queued by DestroyCard (1 or 10), used later by ConfirmAnswered once the
    /// dialog answers.
    /// </summary>
    private int saveNumberRip;
    /// <summary>
    /// Makes sure the fixed tutorial cards are granted by only one booster.
    /// </summary>
    private bool tutCardsGranted = false;

    private void Start()
    {
        dm = GlobalVars.dm;
        // "running" is set to 1 by DelayedSceneLoad, so this branch runs when the screen is
        // reached from a game in progress.
        if (PlayerPrefs.GetInt("running") == 1)
        {
            gameInProgress = true;
            clearBtn.interactable = false;
            startBtn.GetComponentInChildren<Text>().text = Loca.GetString("cards.return");
            nextPointer.SetActive(true);
            Vector3 newPos = nextPointer.GetComponent<RectTransform>().anchoredPosition;
            // Puts the pointer over the next deck slot, using the same 80 * i - 360 layout as
            // RefreshDeck. For example, deckPosition 2 gives x = 80 * 3 - 360 = -120, which is
            // slot 3; position 9 or higher wraps back to slot 0 at -360.
            if (dm.data.cardD.deckPosition < 9)
            {
                newPos.x = 80 * (dm.data.cardD.deckPosition + 1) - 360;
            }
            else
            {
                newPos.x = -360;
            }
            nextPointer.GetComponent<RectTransform>().anchoredPosition = newPos;
            if (PlayerPrefs.GetInt("tutorial") == 2)
            {
                tutorial.gameObject.SetActive(true);
                tutorial.ComebackLater();
            }
        }
        else
        {
            startBtn.GetComponentInChildren<Text>().text = Loca.GetString("cards.start");
            // Pruning happens only before a game starts, so an ongoing game keeps its deck
            // untouched.
            CheckDeck();
            if (PlayerPrefs.GetInt("tutorial") == 2)
            {
                // The deck tutorial starts with the last two slots empty.
                dm.data.cardD.deck[8] = -1;
                dm.data.cardD.deck[9] = -1;

                tutorial.gameObject.SetActive(true);
                tutorial.Init(this);
            }
        }
        // The lists must exist before the Refresh calls below, because those calls iterate them
        // first.
        createdDeck = new List<GameObject>();
        createdCollection = new List<GameObject>();
        RefreshCollection();
        RefreshDeck();
        RefreshBooster();
    }

    public void RefreshBooster()
    {
        // With no boosters left, the count turns red and the booster image fades to 30% alpha.
        if (dm.data.cardD.boosters == 0)
        {
            boosterAvailable.GetComponentInChildren<Text>().color = Color.red;
            boosterImg.color = new Color(1, 1, 1, 0.3f);
        }
        else
        {
            boosterAvailable.GetComponentInChildren<Text>().color = Color.black;
            boosterImg.color = new Color(1, 1, 1, 1);
        }
        boosterAvailable.text = dm.data.cardD.boosters.ToString();
    }

    public void RefreshCollection()
    {
        // DestroyImmediate removes the old wrappers right away, so they are gone before the new
        // ones are parented.
        foreach (GameObject obj in createdCollection)
            DestroyImmediate(obj);
        createdCollection.Clear();
        int unlocked = 0;
        for (int i = 0; i < dm.data.cardD.unlockedCards.Length; i++)
        {
            if (dm.data.cardD.unlockedCards[i] > 0)
            {
                GameObject newCard = Instantiate(smallCardPrefab);
                // The real card prefab is nested under child 1 of the wrapper. Passing slot -1
                // marks it as a collection card for OpenCard.
                GameObject realCard = Instantiate(allCards[i]);
                realCard.transform.SetParent(newCard.transform.GetChild(1).transform, false);
                realCard.GetComponent<Card>().SetCollectionManager(this, OpenCard, -1);
                realCard.GetComponent<Card>().ShowCardNumber(CountCardsLeft(realCard.GetComponent<Card>().cardID));
                // Child 2 of the wrapper is the scenario badge, shown only for scenario 2 cards.
                if (realCard.GetComponent<Card>().scenario == 2)
                {
                    newCard.transform.GetChild(2).gameObject.SetActive(true);
                    newCard.transform.GetChild(2).GetComponent<Image>().sprite = scenIcons[0];
                }
                createdCollection.Add(newCard);
                unlocked++;
            }
        }
        // Sorting happens before parenting, so the sibling order under the collection follows
        // CompareCards.
        createdCollection.Sort(CompareCards);
        foreach (GameObject obj in createdCollection)
        {
            obj.transform.SetParent(collection.transform, false);
        }
        // Counts distinct card kinds owned, not copies; for example, 12 kinds out of 40 shows
        // "12/40".
        collectionCount.text = unlocked + "/" + allCards.Length;
    }

    private void RefreshDeck()
    {
        foreach (GameObject obj in createdDeck)
            DestroyImmediate(obj);
        createdDeck.Clear();
        startBtn.interactable = true;
        // Sum of deck costs per resource type, indexed by Card.resType (0 to 2).
        int[] costReal = new int[3];
        for (int i = 0; i < 10; i++)
        {
            GameObject newCard = null;
            // -1 marks an empty slot. Its slot object calls back AddCardToDeck with its own index
            // i.
            if (dm.data.cardD.deck[i] == -1)
            {
                newCard = Instantiate(slotPrefab);
                newCard.GetComponent<EmptyCard>().RegisterCaller(i, AddCardToDeck);
                // With no collection card open, empty slots show their 1-based number.
                if (!cardOpened)
                {
                    newCard.GetComponentInChildren<Text>().text = (i + 1).ToString();
                }
                else
                {
                    newCard.GetComponentInChildren<Text>().text = Loca.GetString("cards.add");
                    // A slot is greyed out with a message when the open card has no spare copy or
                    // belongs to a different scenario. Scenario 0 is allowed in every scenario.
                    if (CountCardsLeft(savedCardID) == 0)
                    {
                        newCard.GetComponentInChildren<Text>().color = new Color(0.6f, 0.6f, 0.6f, 0.5f);
                        noCardsLeft.SetActive(true);
                        noCardsLeft.GetComponentInChildren<Text>().text = Loca.GetString("cards.nocardsleft");
                    }
                    else if (
                        allCards[savedCardID].GetComponent<Card>().scenario != 0 &&
                        allCards[savedCardID].GetComponent<Card>().scenario != dm.data.playerD.currentScenario)

                    {
                        newCard.GetComponentInChildren<Text>().color = new Color(0.6f, 0.6f, 0.6f, 0.5f);
                        noCardsLeft.SetActive(true);
                        noCardsLeft.GetComponentInChildren<Text>().text = Loca.GetString("cards.wrongscenario");
                    }
                    else
                    {
                        newCard.GetComponentInChildren<Text>().color = Color.white;
                        noCardsLeft.SetActive(false);
                        newCard.GetComponentInChildren<Animation>().Play();
                    }
                    // Runs once for each empty slot while a card is open; it only re-reads state,
                    // so repeating it gives the same result.
                    RefreshDestroyPanel();
                }
                // Any empty slot means the deck is incomplete, so the start button stays off.
                startBtn.interactable = false;
            }
            else
            {
                newCard = Instantiate(allCards[dm.data.cardD.deck[i]]);
                newCard.GetComponent<Card>().SetCollectionManager(this, OpenCard, i);
                // For example, two type-0 cards costing 3 and 5 make costReal[0] equal to 8.
                costReal[newCard.GetComponent<Card>().resType] += newCard.GetComponent<Card>().resCosts;
                if (tutorial.currentStep == 5)
                {
                    // During tutorial step 5, cards already in the deck cannot be clicked.
                    newCard.GetComponent<Button>().interactable = false;
                }
                if (newCard.GetComponent<Card>().scenario == 2)
                {
                    GameObject scenIcon = Instantiate(scenDeckIconPrefab);
                    scenIcon.GetComponent<Image>().sprite = scenIcons[0];
                    scenIcon.transform.SetParent(newCard.transform, false);
                    scenIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(1, -126);
                    scenIcon.transform.localScale = new Vector3(6.06f, 6.06f, 1);
                }
            }

            newCard.transform.SetParent(deck.transform, false);
            newCard.GetComponent<RectTransform>().anchoredPosition = new Vector3(80 * i - 360, -10, 0);
            createdDeck.Add(newCard);
        }
        //get costs and fill in text
        for (int i = 0; i < 3; i++)
        {
            resCostsTxt[i].text = costReal[i].ToString("N0");
        }
        // startBtn.interactable is still true here only if all ten slots were filled in the loop
        // above.
        if (tutorial.currentStep == 5 && startBtn.interactable)
        {
            tutorial.DeckComplete();
            HideDetails();
            blockClicks.SetActive(false);
        }
    }

    private void RefreshDestroyPanel()
    {
        // The destroy panel is shown only for a card opened from the collection. All lookups below
        // index allCards with savedCardID, so a card must be selected before this is called.
        if (savedCardID != -1 && savedSlot == -1)
        {
            // Counts only spare copies, those not in the deck: at least 10 enables both buttons, 1
            // to 9 enables only the single destroy.
            if (CountCardsLeft(savedCardID) >= 10)
            {
                destroy10.interactable = true;
                destroy1.interactable = true;
            }
            else
            {
                if (CountCardsLeft(savedCardID) > 0)
                {
                    destroy1.interactable = true;
                }
                else
                {
                    destroy1.interactable = false;
                }
                destroy10.interactable = false;
            }
            // Keeps minimum holdings of these three cards: the single-destroy button turns off at
            // 3, 5 and 2 copies or fewer. These checks use the total owned, including copies in
            // the deck.
            if (savedCardID == (int)AllCards.Diversity && dm.data.cardD.unlockedCards[(int)AllCards.Diversity] <= 3)
            {
                destroy1.interactable = false;
            }
            if (savedCardID == (int)AllCards.Mobilization && dm.data.cardD.unlockedCards[(int)AllCards.Mobilization] <= 5)
            {
                destroy1.interactable = false;
            }
            if (savedCardID == (int)AllCards.Recon && dm.data.cardD.unlockedCards[(int)AllCards.Recon] <= 2)
            {
                destroy1.interactable = false;
            }
            destroyPanel.SetActive(true);
        }
        else
        {
            destroyPanel.SetActive(false);
        }
        for (int i = 0; i < 3; i++)
        {
            currentResTxt[i].text = dm.data.playerD.cardResources[i].ToString("N0");
        }
        // Both reward icons take the colour of the resource that a destroy pays into.
        switch (allCards[savedCardID].GetComponent<Card>().resType)
        {
            case 0:
                destroyRes[0].color = GlobalVars.cardRed;
                destroyRes[1].color = GlobalVars.cardRed;
                break;
            case 1:
                destroyRes[0].color = GlobalVars.cardGreen;
                destroyRes[1].color = GlobalVars.cardGreen;
                break;
            case 2:
                destroyRes[0].color = GlobalVars.cardBlue;
                destroyRes[1].color = GlobalVars.cardBlue;
                break;
        }
        // The shown rewards match ConfirmAnswered's per-copy amount times 1 and 10; for example,
        // rarity 1 shows +50 and +500.
        switch (allCards[savedCardID].GetComponent<Card>().rarity)
        {
            case 0:
                destroyResTxt[0].text = "+" + 20;
                destroyResTxt[1].text = "+" + 200;
                break;
            case 1:
                destroyResTxt[0].text = "+" + 50;
                destroyResTxt[1].text = "+" + 500;
                break;
            case 2:
                destroyResTxt[0].text = "+" + 200;
                destroyResTxt[1].text = "+" + 2000;
                break;
        }
        // Cards that cannot come from boosters pay nothing when destroyed.
        if (!allCards[savedCardID].GetComponent<Card>().inBooster)
        {
            destroyResTxt[0].text = "+0";
            destroyResTxt[1].text = "+0";
        }
        // The tutorial step overrides everything above and disables both destroy buttons.
        if (tutorial.currentStep == 5)
        {
            destroy1.interactable = false;
            destroy10.interactable = false;
        }
    }

    public void OpenCard(int cardID, Card caller)
    {
        if (tutorial.currentStep == 5)
        {
            tutorial.CardClicked(CountCardsLeft(cardID));
        }
        detailView.SetActive(true);
        savedCardID = cardID;
        // deckSlot is -1 for collection cards and 0 to 9 for deck cards, as set through
        // SetCollectionManager.
        savedSlot = caller.deckSlot;
        fillBigCard.FillIn(caller, CountCardsLeft(cardID));
        ScriptableObject.CreateInstance<SoundPlayer>().Init("open", true);
        // A deck card can be removed only when no game is running. Opening one turns off add mode
        // for empty slots.
        if (caller.deckSlot != -1)
        {
            if (!gameInProgress)
            {
                removeBtn.SetActive(true);
                noCardsLeft.SetActive(false);
            }
            cardOpened = false;
        }
        else
        {
            cardOpened = true;
            removeBtn.SetActive(false);
        }
        RefreshDestroyPanel();
        detailView.SetActive(true);
        blockClicks.SetActive(true);
        // A click outside the detail view calls HideDetails.
        blockClicks.GetComponent<CloseClick>().BlockClicks(HideDetails, true);
        // Rebuilds the slots so that empty slots switch between numbers and add labels to match
        // cardOpened.
        RefreshDeck();
    }

    public void OpenBooster()
    {
        if (dm.data.cardD.boosters > 0)
        {
            ScriptableObject.CreateInstance<SoundPlayer>().Init("booster", true);
            dm.data.cardD.boosters--;
            Card[] newCards = new Card[3];
            for (int i = 0; i < 3; i++)
            {
                int rarity = 0;
                // Rarity comes from one roll: below chanceEpic is epic (2), from chanceEpic up to
                // 0.15 is rare (1), and anything else is common (0).
                float randomF = Random.Range(0f, 1f);
                // A zero chance is treated as unset and reset to the 0.006 base.
                if (dm.data.cardD.chanceEpic == 0) dm.data.cardD.chanceEpic = 0.006f;
                if (randomF >= dm.data.cardD.chanceEpic && randomF < 0.15f) rarity = 1;
                // Epic chance rises by 0.001 on each non-epic card and drops back to 0.006 on an
                // epic. For example, after ten non-epic cards it is 0.016.
                if (randomF < dm.data.cardD.chanceEpic)
                {
                    rarity = 2;
                    dm.data.cardD.chanceEpic = 0.006f;
                }
                else
                {
                    dm.data.cardD.chanceEpic += 0.001f;
                }
                // Picks random ids until one matches the rolled rarity and is in boosters. This
                // needs at least one such card for each rarity, or the loop never ends.
                int cardID = Random.Range(0, allCards.Length);
                while (allCards[cardID].GetComponent<Card>().rarity != rarity ||
                    !allCards[cardID].GetComponent<Card>().inBooster)
                {
                    cardID = Random.Range(0, allCards.Length);
                }
                // The first booster opened at tutorial step 4 gives the fixed ids 10, 34 and 0
                // instead of random ones. The roll above still runs and still moves chanceEpic.
                if (tutorial.currentStep == 4 && !tutCardsGranted)
                {
                    if (i == 0)
                    {
                        dm.data.cardD.unlockedCards[10]++;
                        newCards[i] = allCards[10].GetComponent<Card>();
                    }
                    if (i == 1)
                    {
                        dm.data.cardD.unlockedCards[34]++;
                        newCards[i] = allCards[34].GetComponent<Card>();
                    }
                    if (i == 2)
                    {
                        dm.data.cardD.unlockedCards[0]++;
                        newCards[i] = allCards[0].GetComponent<Card>();
                        tutCardsGranted = true;
                    }
                }
                else
                {
                    dm.data.cardD.unlockedCards[cardID]++;
                    newCards[i] = allCards[cardID].GetComponent<Card>();
                }
            }
            // Counts are written both to the data store and to a "~"-separated PlayerPrefs string.
            dm.SaveData();
            SaveCollectionToPlayerPrefs();
            boosterAni.StartOpening(newCards, this);
            RefreshBooster();
            // Reports the total copies owned, not distinct cards.
            Analytics.CustomEvent("boosterOpened", new Dictionary<string, object>
                            {
                                { "unlockedTotal", CountUnlockedCards() }
                            });
        }
        else
        {
            // With no boosters left, the button opens the shop instead, just like OpenShop.
            shopBtn.GetComponent<Animation>().Stop();
            GameObject shopObj = Instantiate(shopPrefab);
            shopObj.GetComponent<Shop>().RegisterCallback(RefreshBooster);
        }
    }

    public void OpenShop()
    {
        shopBtn.GetComponent<Animation>().Stop();
        GameObject shopObj = Instantiate(shopPrefab);
        // RefreshBooster is registered so the shop can update the booster count.
        shopObj.GetComponent<Shop>().RegisterCallback(RefreshBooster);
    }

    private void CheckDeck()
    {
        // Deck copies per card id, used to find cards that appear in the deck more times than they
        // are owned.
        int[] howMany = new int[dm.data.cardD.unlockedCards.Length];
        for (int i = 0; i < 10; i++)
        {
            if (dm.data.cardD.deck[i] != -1)
            {
                howMany[dm.data.cardD.deck[i]]++;
            }
            if (dm.data.cardD.deck[i] != -1 &&
                dm.data.playerD.currentScenario != 2 &&
                allCards[dm.data.cardD.deck[i]].GetComponent<Card>().scenario == 2)
            {
                //delete scenaric cards from deck upon return to regular gameplay
                dm.data.cardD.deck[i] = -1;
            }
        }
        for (int i = 0; i < howMany.Length; i++)
        {
            // Any card over its owned count is removed from every slot, not just the extra ones;
            // for example, owning 1 with 2 in the deck empties both slots.
            if (howMany[i] > dm.data.cardD.unlockedCards[i])
            {
                for (int j = 0; j < 10; j++)
                {
                    if (dm.data.cardD.deck[j] == i)
                    {
                        dm.data.cardD.deck[j] = -1;
                    }
                }
            }
        }
    }

    public void DestroyCard(int number)
    {
        saveNumberRip = number;
        // Skips the confirmation when at least 10 copies would remain (more than 10 owned for a
        // single destroy, more than 20 for ten). Otherwise a dialog opens over the booster
        // animation and answers through ConfirmAnswered.
        if ((number == 1 && dm.data.cardD.unlockedCards[savedCardID] > 10) ||
            (number == 10 && dm.data.cardD.unlockedCards[savedCardID] > 20))
        {
            ConfirmAnswered(true);
        }
        else
        {
            GameObject confirmation = Instantiate(confirmPrefab);
            confirmation.GetComponent<ConfirmationDialog>().Init(ConfirmAnswered);
            confirmation.transform.SetParent(boosterAni.transform, false);
        }
    }

    public void ConfirmAnswered(bool result)
    {
        if (result)
        {
            // Copies are taken from the total owned; the destroy buttons were already limited to
            // spare copies by RefreshDestroyPanel.
            dm.data.cardD.unlockedCards[savedCardID] -= saveNumberRip;
            int add = 0;
            switch (allCards[savedCardID].GetComponent<Card>().rarity)
            {
                case 0: add = 20; break;
                case 1: add = 50; break;
                case 2: add = 200; break;
            }
            if (!allCards[savedCardID].GetComponent<Card>().inBooster)
            {
                add = 0;
            }
            // For example, destroying 10 rare (rarity 1) copies adds 10 * 50 = 500 to the card's
            // resource type.
            dm.data.playerD.cardResources[allCards[savedCardID].GetComponent<Card>().resType] += saveNumberRip * add;
            RefreshDestroyPanel();
            RefreshCollection();
            fillBigCard.RefreshCount(CountCardsLeft(savedCardID));
            ScriptableObject.CreateInstance<SoundPlayer>().Init("rip", true);
        }
    }

    private int CountCardsLeft(int cardID)
    {
        // Spare copies equal owned minus deck copies, floored at 0. For example, owning 3 with 2
        // in the deck gives 1.
        int inDeck = 0;
        int left = 0;
        for (int i = 0; i < 10; i++)
        {
            if (dm.data.cardD.deck[i] == cardID) inDeck++;
        }
        left = dm.data.cardD.unlockedCards[cardID] - inDeck;
        left = Mathf.Max(0, left);
        return left;
    }

    public void HideDetails()
    {
        // Clears the selection and add mode before RefreshDeck so that empty slots go back to
        // showing their numbers.
        if (tutorial.currentStep == 5)
        {
            tutorial.CardClosed();
        }
        detailView.SetActive(false);
        destroyPanel.SetActive(false);
        cardOpened = false;
        savedCardID = -1;
        RefreshDeck();
    }

    public void BackToGame()
    {
        loadingImg.SetActive(true);
        dm.SaveData();
        // Invoke finds the method by its name string, so renaming DelayedSceneLoad breaks this
        // call.
        Invoke("DelayedSceneLoad", 0.1f);
    }

    private void SaveCollectionToPlayerPrefs()
    {
        string res = string.Empty;
        for (int i = 0; i < dm.data.cardD.unlockedCards.Length; i++)
        {
            // Each count is followed by "~"; for example, counts 2, 0 and 5 give "2~0~5~".
            res += dm.data.cardD.unlockedCards[i] + "~";
        }
        PlayerPrefs.SetString("collection", res);
    }

    private void DelayedSceneLoad()
    {
        // Makes the next Start of this screen take the game-in-progress branch.
        PlayerPrefs.SetInt("running", 1);
        SceneManager.LoadSceneAsync("main");
    }

    public void RemoveCardFromDeck()
    {
        // Only cards opened from a deck slot can be removed; for collection cards savedSlot is -1
        // and nothing happens.
        if (savedSlot != -1) //if its deck card
        {
            dm.data.cardD.deck[savedSlot] = -1;
            savedCardID = -1;
            RefreshCollection();
            RefreshDeck();
            blockClicks.SetActive(false);
            HideDetails();
        }
    }

    public void AddCardToDeck(int whichSlot)
    {
        // Adding needs an open card with a spare copy whose scenario is 0 or the current one.
        // These are the same rules RefreshDeck uses to grey out slots.
        if (savedCardID != -1 && CountCardsLeft(savedCardID) > 0)
        {
            if (allCards[savedCardID].GetComponent<Card>().scenario == 0 ||
                allCards[savedCardID].GetComponent<Card>().scenario == dm.data.playerD.currentScenario)
            {
                // Only empty slots register this callback, so no card is overwritten here.
                dm.data.cardD.deck[whichSlot] = savedCardID;
                fillBigCard.RefreshCount(CountCardsLeft(savedCardID));
                RefreshCollection();
                RefreshDeck();
                if (tutorial.currentStep == 5)
                {
                    tutorial.CardAdded(CountCardsLeft(savedCardID));
                }
                ScriptableObject.CreateInstance<SoundPlayer>().Init("addcard", true);
            }
        }
    }

    public void ClearDeck()
    {
        for (int i = 0; i < 10; i++)
        {
            dm.data.cardD.deck[i] = -1;
        }
        RefreshCollection();
        RefreshDeck();
    }

    public static int CompareCards(GameObject obj1, GameObject obj2)
    {
        // GetComponentInChildren is used because collection entries are wrappers with the card
        // nested inside.
        Card a = obj1.GetComponentInChildren<Card>();
        Card b = obj2.GetComponentInChildren<Card>();
        // Orders by resource type first, then by cost, both ascending; equal type and cost count
        // as equal.
        if (a.resType == b.resType)
        {
            if (a.resCosts == b.resCosts)
                return 0;
            else if (a.resCosts > b.resCosts)
                return 1;
            else if (a.resCosts < b.resCosts)
                return -1;
        }
        else
        {
            if (a.resType > b.resType)
                return 1;
            else if (a.resType < b.resType)
                return -1;
        }
        return 0;
    }

    /// <summary>
    /// Sums copies over all card ids, so duplicates count; used only for the booster analytics
    /// event.
    /// </summary>
    private int CountUnlockedCards()
    {
        int res = 0;
        for (int i = 0; i < allCards.Length; i++)
        {
            res += dm.data.cardD.unlockedCards[i];
        }
        return res;
    }
}
