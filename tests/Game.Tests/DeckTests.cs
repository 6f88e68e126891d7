/*
 * Drives the war room, the deck builder that opens after a new campaign is started through the
 * menu, and checks the deck and collection in the save data and the UI. NewCampaign lets a test
 * change the card data before the tutorial is left and sets the tutorial pref. It then picks
 * country 20 and confirms, which brings the war room up. Tests add and remove cards through detail
 * views and slot clicks, open boosters, destroy copies for resources and follow DeckTutorial's
 * steps.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Build the deck, open a booster, destroy cards, DeckTutorial in the deck builder.
public class DeckTests
{
    // A new campaign after the first one: the start country chosen, the war room opens to build the deck.
    static void NewCampaign(int tutorial = 0, Action<Card_Data> cards = null)
    {
        World.NewGame();
        // The hook edits the card data of the fresh game, so the war room opened below sees the
        // change.
        cards?.Invoke(World.Dm.data.cardD);
        World.LeaveTutorial();
        // The pref is set after leaving the tutorial and picks the war room's start: 0 skips
        // DeckTutorial, while 2 starts it.
        PlayerPrefs.SetInt("tutorial", tutorial);
        World.Do("click MainMenu ShowMenu", "click MainMenu NewCampaign", "click MainMenu ResetGame", "click Country20 Clicked", "click Confirm AnswerQuest true", "wait 1");
    }

    static Card_Data Cd => World.Dm.data.cardD;
    static string Names(string screen, string part) => CardTests.Names(screen, part);

    [Fact]
    public void TheDeckIsBuiltFromTheCollectionAndTakenIntoTheCampaign()
    {
        // Two copies of card 5 and one of card 31 are owned on top of the starting collection.
        NewCampaign(cards: c => { c.unlockedCards[5] = 2; c.unlockedCards[31] = 1; });
        string room = World.Do("show collection", "show collectionCount", "show startBtn");
        Assert.Equal("Diversity,Air Raid,Recon,Vaccine,Mobilization", Names(room, "/Name: "));
        Assert.Contains("collectionCount: 5/40", room);
        Assert.Contains("startBtn: Start the campaign", room);

        // cleared, and a tap on a slot with no card chosen leaves it empty
        Assert.Equal("1,2,3,4,5,6,7,8,9,10", Names(World.Do("click CollectionManager ClearDeck", "click deck/Slot Click", "show deck"), "/Number: "));
        var start = GameObject.Find("startBtn").GetComponent<Button>();
        Assert.False(start.interactable);
        Assert.Contains("! not interactable: startBtn", World.Do("click CollectionManager BackToGame"));   // an empty deck stays here
        // Card 5 is chosen, then three slot taps follow; only two of them can place a copy.
        string add = World.Do("click Holder/Card5 OpenDetails", "click deck/Slot Click", "click deck/Slot Click", "click deck/Slot Click", "show CollectionManager");
        Assert.Equal(new[] { 5, 5, -1 }, Cd.deck.Take(3));   // two copies only
        Assert.Contains("noCardsLeft: All your copies of this card are in the deck.", add);
        add = World.Do("click CollectionManager HideDetails", "click Holder/Card31 OpenDetails", "click deck/Slot Click", "show noCardsLeft");
        Assert.Contains("This card belongs to another scenario.", add);
        Assert.Equal(-1, Cd.deck[2]);

        // Removing the card in slot 0 leaves that slot empty, while the copy in slot 1 stays.
        World.Do("click CollectionManager HideDetails", "click deck/Card5 OpenDetails", "click CollectionManager RemoveCardFromDeck");
        Assert.Equal(new[] { -1, 5 }, Cd.deck.Take(2));
        World.Do("click Holder/Card1 OpenDetails", "click CollectionManager HideDetails", "click deck/Slot Click");
        Assert.Equal(-1, Cd.deck[0]);   // a card looked at and put back is not chosen

        // Card 1 five times, card 0 three times and card 2 once: nine cards fill the nine slots
        // left empty beside card 5.
        foreach (var (card, n) in new[] { (1, 5), (0, 3), (2, 1) })
        {
            World.Do("click Holder/Card" + card + " OpenDetails");
            for (int i = 0; i < n; i++) World.Do("click deck/Slot Click");
            World.Do("click CollectionManager HideDetails");
        }
        Assert.True(start.interactable);
        Assert.Equal("180,20,125", Names(World.Do("show CollectionManager"), "resCostsTxt"));
        World.Do("click CollectionManager BackToGame", "wait 3");
        Assert.Equal(1, PlayerPrefs.GetInt("running"));
        // The first hand is dealt from the first three deck slots.
        Assert.Equal(Cd.deck.Take(3), Cd.currentHand);
        Assert.Equal(4, GlobalVars.cm.handPanel.transform.childCount);   // the hand and the next card
    }

    [Fact]
    public void TheWarRoomKeepsOnlyCardsTheCampaignMayHold()
    {
        NewCampaign(cards: c =>
        {
            c.unlockedCards[31] = 1;
            c.deck[0] = 31;   // a zombie card in an expert campaign
            for (int i = 1; i < 5; i++) c.deck[i] = 2;   // five copies of a card owned twice
        });
        // Once the war room opens, slots 0 to 4 are empty: the zombie card and the card-2 copies
        // placed there are gone.
        Assert.Equal(new[] { -1, -1, -1, -1, -1, 1, -1, 1, 0, 1 }, Cd.deck);

        // In a running campaign, the war room offers "Back to the map" and the Clear button stays
        // locked.
        World.Veteran();   // a running campaign: the deck stays as it is
        Camera.main.transform.position = new Vector3(300f, 20f, -90f);   // where the player panned the map
        Assert.Contains("startBtn: Back to the map", World.Do("click MainMenu ShowMenu", "click MainMenu CardCollection", "wait 1", "show startBtn"));
        Assert.False(GameObject.Find("clearBtn").GetComponent<Button>().interactable);
        World.Do("click CollectionManager BackToGame", "wait 3");
        Assert.Equal(new Vector3(300f, 20f, -90f), Camera.main.transform.position);   // the map as the player left it
    }

    [Fact]
    public void ABoosterRevealsThreeNewCardsOrOpensTheShop()
    {
        NewCampaign(cards: c => c.boosters = 1);
        int owned = Cd.unlockedCards.Sum();
        string shown = World.Do("click CollectionManager OpenBooster", "show boosterPanel");
        Assert.Equal(0, Cd.boosters);
        // One booster adds three copies to the collection and shows three card names.
        Assert.Equal(owned + 3, Cd.unlockedCards.Sum());
        Assert.Equal(3, Names(shown, "/cardName: ").Split(',').Length);
        World.Do("click BoosterAnimation DrawCard 0", "click BoosterAnimation DrawCard 1", "click BoosterAnimation DrawCard 2", "wait 1", "click blockClicks Close");
        Assert.Null(GameObject.Find("boosterPanel"));
        Assert.Contains("/40", World.Do("show collectionCount"));
        // The collection lists one entry per card owned at least once.
        Assert.Equal(Cd.unlockedCards.Count(n => n > 0), GameObject.Find("collection").transform.childCount);

        // With no boosters left, the same button opens the shop instead.
        World.Do("click CollectionManager OpenBooster");
        Assert.NotNull(GameObject.Find("Shop(Clone)"));
    }

    [Fact]
    public void EpicCardsComeMoreSurelyTheLongerNoneCame()
    {
        NewCampaign(cards: c => c.boosters = 300);
        var panel = GameObject.Find("BoosterAnimation").GetComponent<BoosterAnimation>();
        var prefabs = GameObject.Find("CollectionManager").GetComponent<CollectionManager>().allCards.Select(p => p.GetComponent<Card>()).ToList();
        // Maps each localized card name to its prefab, so a shown card is identified by its name
        // text; ToDictionary throws if two names are the same.
        var names = prefabs.ToDictionary(c => Loca.GetString("cards.name" + c.cardID));
        // Mirrors chanceEpic: it starts at 0.006, every non-epic card adds 0.001, and an epic
        // resets it to 0.006. For example, common, common, epic ends at 0.006, while epic, common,
        // common ends at 0.008.
        float pity = 0.006f;
        int[] rarities = new int[3];
        for (int b = 0; b < 300; b++)
        {
            World.Do("click CollectionManager OpenBooster");
            foreach (var shown in panel.cards.Take(3))
            {
                var fill = shown.GetComponent<FillInCard>();
                Card card = names[fill.cardName.text];
                Assert.True(card.inBooster);
                Assert.Same(fill.rarities[card.rarity], fill.cardImg.sprite);   // its frame shows its rarity
                rarities[card.rarity]++;
                pity = card.rarity == 2 ? 0.006f : pity + 0.001f;
            }
            // Checked to four decimal places after every booster.
            Assert.Equal(pity, Cd.chanceEpic, 4);
        }
        // The rarity ranges are counted over 900 cards.
        Assert.InRange(rarities[1], 60, 170);   // rare below 15%, less the epic chance
        Assert.InRange(rarities[2], 8, 60);
    }

    [Fact]
    public void DestroyingCardsGivesResourcesByRarity()
    {
        // 25 copies of card 5 and one of card 21.
        NewCampaign(cards: c => { c.unlockedCards[5] = 25; c.unlockedCards[21] = 1; });
        int[] res = World.Pd.cardResources;
        int red = res[0];
        string panel = World.Do("click Holder/Card5 OpenDetails", "show destroyPanel");
        Assert.Contains("destroyResTxt0: +50", panel);
        Assert.Contains("destroyResTxt1: +500", panel);
        // Destroying 10 of 25 copies asks nothing, so the answer click finds no Confirm object;
        // red grows by 500.
        Assert.Contains("! no active object Confirm", World.Do("click CollectionManager DestroyCard 10", "click Confirm AnswerQuest false"));
        Assert.Equal(15, Cd.unlockedCards[5]);   // more than 20: no question asked
        Assert.Equal(red + 500, res[0]);
        // With 15 left, the question is asked, and answering no keeps all 15.
        World.Do("click CollectionManager DestroyCard 10", "click Confirm AnswerQuest false");
        Assert.Equal(15, Cd.unlockedCards[5]);
        World.Do("click CollectionManager DestroyCard 1");   // more than 10
        // One copy destroyed (+50) leaves 14, then ten confirmed leave 4; red has grown by 500 +
        // 50 + 500 = 1050.
        World.Do("click CollectionManager DestroyCard 10", "click Confirm AnswerQuest true");
        Assert.Equal(4, Cd.unlockedCards[5]);
        Assert.Equal(red + 1050, res[0]);

        // Card 21 is worth +0 red.
        Assert.Contains("destroyResTxt0: +0", World.Do("click CollectionManager HideDetails", "click Holder/Card21 OpenDetails", "show destroyPanel"));
        World.Do("click CollectionManager HideDetails", "click CollectionManager ClearDeck", "click Holder/Card0 OpenDetails");   // the last copies of a starter card stay
        Assert.False(GameObject.Find("destroy1").GetComponent<Button>().interactable);
    }

    [Fact]
    public void TheDeckTutorialGivesABoosterAndWaitsForAFullDeck()
    {
        NewCampaign(tutorial: 2);
        var tut = Engine.Roots.First(r => r.name == "DeckTutorial").GetComponent<DeckTutorial>();
        // The last two slots start empty for the tutorial to fill.
        Assert.Equal(new[] { -1, -1 }, Cd.deck.Skip(8));
        Assert.Contains("Welcome to the War Room", World.Do("show DeckTutorial"));
        // Showing the tutorial has moved the pref on to 3.
        Assert.Equal(3, PlayerPrefs.GetInt("tutorial"));
        Assert.Contains("This is your deck", World.Do("click DeckTutorial/blockInput Close", "show DeckTutorial"));
        Assert.Contains("Here is a booster", World.Do("click DeckTutorial/blockInput Close", "show DeckTutorial"));
        Assert.Equal(1, Cd.boosters);

        World.Do("click CollectionManager OpenBooster");   // the booster button's second listener leads the tutorial on
        // This booster yields cards 10 and 34, and card 0 ends at four copies.
        Assert.Equal(1, Cd.unlockedCards[10]);
        Assert.Equal(1, Cd.unlockedCards[34]);
        Assert.Equal(4, Cd.unlockedCards[0]);
        World.Do("click BoosterAnimation DrawCard 0", "click BoosterAnimation DrawCard 1", "click BoosterAnimation DrawCard 2", "wait 1", "click blockClicks Close");
        Assert.Contains("add it to your deck", World.Do("show DeckTutorial"));
        Assert.Contains("You can add 1 more", World.Do("click DeckTutorial/blockInput Close", "click Holder/Card10 OpenDetails", "show DeckTutorial"));
        Assert.Contains("Start the campaign!", World.Do("click DeckTutorial/blockInput Close", "click deck/Slot Click",
            "click Holder/Card34 OpenDetails", "click DeckTutorial/blockInput Close", "click deck/Slot Click", "show DeckTutorial"));
        // Cards 10 and 34 land in the two empty slots, 8 and 9.
        Assert.Equal(new[] { 10, 34 }, Cd.deck.Skip(8));
        World.Do("click DeckTutorial/blockInput Close", "click DeckTutorial/blockInput Close");
        Assert.False(tut.gameObject.activeSelf);
        Assert.True(tut.clearDeck.interactable);
        Assert.True(tut.shopBtn.activeSelf);
        // Finishing closes the tutorial, unlocks Clear and the shop, and sets the pref back to 0.
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial"));
    }
}
