// Unity's part: the scenes and prefabs, built in code where the scripts look for them (by name, by GetComponent).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code when SceneManager loads it. Register maps scene names to builder
/// methods, and each builder creates root objects with Obj, Child and Hidden, all through
/// Blanks.Make. The builders set the references and values the scripts need from Content's tables
/// and from shared prefabs, and the main, deckbuilder and uiscenario builders end with Fill. Fill
/// hands the scene roots plus the prefabs to Blanks.Fill, so each reference left unset gets a blank
/// or the scene's single real instance, and then calls Wiring.Attach. The nested Prefabs class
/// builds each prefab once and caches it, so later scene loads reuse the same prefab objects.
/// </summary>
public static class Scenes
{
    /// <summary>Registers the builders of the scenes the code loads and of the tool scenes.</summary>
    public static void Register()
    {
        // main is the scene Program loads at start; these names are what SceneManager.LoadScene
        // and the scene command take.
        SceneManager.RegisterScene("main", MainScene);
        SceneManager.RegisterScene("deckbuilder", DeckBuilder);
        // globe and simulator are one root object each, built without a Fill pass.
        SceneManager.RegisterScene("globe", () => Obj("Globe", typeof(BackGlobe), typeof(ChangeScenes)));
        // The simulator's inputs come from Content.SimulatorInputs right after its component is
        // added.
        SceneManager.RegisterScene("simulator", () => Content.SimulatorInputs(Obj("Simulator", typeof(Simulator)).GetComponent<Simulator>()));
        SceneManager.RegisterScene("uiscenario", UiScenario);
    }

    /// <summary>
    /// Make with a null parent creates a new scene root.
    /// </summary>
    static GameObject Obj(string name, params Type[] comps) => Blanks.Make(name, null, comps);
    /// <summary>
    /// Make adds the components through Blanks.Add, so a Button brings an Image and a Text with it.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] comps) => Blanks.Make(name, parent.transform, comps);

    /// <summary>
    /// A child that starts inactive; while it stays so, Program's object lookup skips it except for
    /// SetActive clicks.
    /// </summary>
    static GameObject Hidden(GameObject parent, string name, params Type[] comps)
    {
        var g = Child(parent, name, comps);
        g.SetActive(false);
        return g;
    }

    // A static label (ReplaceKey fills it from keys_en), named after what a tap on it does.
    static void Label(GameObject parent, string name, string key) => Child(parent, name, typeof(Text), typeof(ReplaceKey)).GetComponent<ReplaceKey>().key = key;

    static void Fill(params GameObject[] prefabs)
    {
        // Scene roots and prefabs are filled in one pass, so a prefab's reference to a game
        // component can find the scene's single instance; Wiring.Attach runs once every field is
        // set.
        Blanks.Fill(Engine.Roots.Concat(prefabs).ToArray());
        Wiring.Attach();
    }

    // ---- the main scene ----

    static void MainScene()
    {
        // One object carries the six manager components, so during Fill a reference to any of them
        // resolves to this single instance.
        var data = Obj("Data", typeof(DataManager), typeof(StartUp), typeof(CommunicationManager), typeof(NotificationHandler),
            typeof(GooglePlayManager), typeof(Purchaser));
        var cam = Obj("Main Camera", typeof(Camera), typeof(ZoomMap));
        // The MainCamera tag lets Unity's Camera.main find it.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(45f, 166f, -90f);

        // Program.Tap looks this object up by the name CanvasWorld and calls StartDrag on both of
        // these components, so the name and the components have to stay together.
        var world = Obj("CanvasWorld", typeof(ManageCountry), typeof(TreasureHunter));
        ((RectTransform)world.transform).sizeDelta = new Vector2(1100f, 760f);
        // One Country per Content.Countries entry, with its index as the country id.
        var countries = new Country[Content.Countries.Length];
        // One Dribble prefab is shared by all countries.
        var dribble = Prefabs.Get("Dribble");
        for (int i = 0; i < countries.Length; i++)
        {
            // Fields: continent | longitude | latitude | xp reward | perks.
            string[] s = Content.Countries[i].Split('|');
            var g = Child(world, "Country" + i, typeof(Image), typeof(Country));
            // Entry 0, "0|134|-25|260|4,2", lands at x = 134 × 2.7 = 361.8 and y = −25 × 4.5 − 40
            // = −152.5.
            g.transform.localPosition = new Vector3(Content.MapX(float.Parse(s[1])), Content.MapY(float.Parse(s[2])), 0f);
            // Each country has an Army child with SelectArmy and an ArmyText label under it.
            var army = Child(g, "Army" + i, typeof(Image), typeof(SelectArmy));
            Child(army, "ArmyText", typeof(Text));
            Label(g, "Name", "country." + i);
            var c = countries[i] = g.GetComponent<Country>();
            c.countryID = i;
            c.countryName = "country." + i;
            c.continent = int.Parse(s[0]);
            c.xpReward = int.Parse(s[3]);
            // Perks "4,2" become the array {4, 2}.
            c.perks = s[4].Split(',').Select(int.Parse).ToArray();
            // buttons holds the army object and an empty Target object, in that order.
            c.buttons = new[] { army, Child(g, "Target" + i) };
            c.dribblePrefab = dribble;
        }
        // The same countries array goes to ManageCountry here and to DataManager below.
        world.GetComponent<ManageCountry>().countries = countries;
        world.GetComponent<ManageCountry>().confirmPrefab = Prefabs.Get("Confirm");
        var th = world.GetComponent<TreasureHunter>();
        // probe, probeCD and payoutPanel are among Blanks.PrefabNames; setting them here keeps
        // Blanks from making objects for them.
        th.probe = Prefabs.Get("Probe");
        th.probeCD = Prefabs.Get("ProbeCD");
        th.directionPrefab = Prefabs.Get("Arrow");
        var dm = data.GetComponent<DataManager>();
        dm.countries = countries;
        // Content.Units builds a fresh array on each call, so this one is not shared with the
        // simulator's.
        dm.unitTypes = Content.Units();
        dm.musicPrefab = Prefabs.Get("Music");
        data.GetComponent<Purchaser>().payoutPanel = Prefabs.Get("Payout");

        var player = Obj("Player", typeof(Player), typeof(CardManager), typeof(MoveArmy), typeof(AIAttack), typeof(EventHandler));
        var pl = player.GetComponent<Player>();
        // The loading screen sits under Player with Spinner, Hint and MainMenu's Progress text;
        // loadingHint is set explicitly, under loadingImg's object, as the Under table lays it
        // out.
        var loading = Child(player, "LoadingScreen", typeof(Image));
        Child(loading, "Spinner", typeof(Image));
        pl.loadingImg = loading.GetComponent<Image>();
        pl.loadingHint = Child(loading, "Hint", typeof(Text)).GetComponent<Text>();
        // A list over the cached card prefabs, the same objects the deck builder's allCards array
        // holds.
        player.GetComponent<CardManager>().allCards = Prefabs.Cards().ToList();
        player.GetComponent<CardManager>().countrySelectPrefab = Prefabs.Get("Selection");

        var menu = Obj("MainMenu", typeof(MainMenu), typeof(HQ), typeof(RenderQuality));
        var mm = menu.GetComponent<MainMenu>();
        // MainMenu's debug text lives inside Player's loading screen, not under the menu.
        mm.debugLoading = Child(loading, "Progress", typeof(Text)).GetComponent<Text>();
        mm.shopPrefab = Prefabs.Get("Shop");
        mm.careerPanel = Prefabs.Get("CareerPanel");
        // The menu panel and the settings, campaign, HQ and highscore panels below all start
        // inactive.
        var panel = mm.menuPanel = Hidden(menu, "menuPanel");
        // Each of these Button objects already got an Image and a Text from Blanks.Add; the array,
        // in this order, also becomes Tutorial.lockedBtns.
        var btns = new[] { "OpenHQ", "OpenShop", "OpenCareer", "NewCampaign" }.Select(n => Child(panel, n, typeof(Button)).GetComponent<Button>()).ToArray();
        // ReplaceKey goes on the button objects themselves, found again by name under the panel.
        foreach (var (n, k) in new[] { ("OpenHQ", "ui.hq"), ("OpenShop", "ui.shop"), ("OpenCareer", "ui.career"), ("NewCampaign", "ui.newcampaign") })
            panel.transform.Find(n).gameObject.AddComponent<ReplaceKey>().key = k;
        // These entries are text labels only, without a Button.
        Label(panel, "CardCollection", "ui.warroom");
        Label(panel, "OpenSettings", "ui.settings");
        Label(panel, "Highscores", "ui.highscores");
        var settings = mm.settingsPanel = Hidden(menu, "settingsPanel");
        foreach (var (n, k) in new[] { ("SoundOn", "ui.sound"), ("BatteryOn", "ui.battery"), ("OnNotificationChange", "ui.notification") })
            Label(settings, n, k);
        // gplaySignin stays active inside the hidden settings panel, so it shows whenever the
        // panel does; its rows are labels.
        var gplay = mm.gplaySignin = Child(settings, "gplaySignin");   // the Google Play row
        Label(gplay, "GoogleSignin", "ui.googleplay");
        Label(gplay, "ShowAchievements", "ui.achievements");
        Label(gplay, "OpenLeaderboards", "ui.leaderboards");
        var camp = mm.newCampPanel = Hidden(menu, "newCampPanel");
        Label(camp, "ResetGame", "ui.start");
        // The scenario list holds a bare Template child and one DropDownDisable item per
        // GlobalVars.scenarioOrder entry.
        var list = Child(camp, "ScenarioList");
        Child(list, "Template");
        for (int i = 0; i < GlobalVars.scenarioOrder.Length; i++) Child(list, "Scenario" + i, typeof(DropDownDisable));
        // menuBtns is assigned and used as the parent in one expression; ShopShine under it
        // carries an Animation beside its ShineAnimation.
        Child(mm.menuBtns = Child(menu, "menuBtns"), "ShopShine", typeof(Animation), typeof(ShineAnimation));
        var hq = mm.hqPanel = Hidden(menu, "hqPanel");
        Label(hq, "Title", "ui.hq");
        menu.GetComponent<HQ>().newsParent = Child(hq, "News");
        menu.GetComponent<HQ>().newsPrefab = Prefabs.Get("NewsItem");
        // The highscore panel is inactive, but Blanks.Fill still reaches its Highscore because it
        // collects inactive components.
        var score = Hidden(menu, "HighscorePanel", typeof(Highscore));
        score.GetComponent<Highscore>().countryPrefab = Prefabs.Get("HighscoreCountry");
        Label(score, "ReportUser", "ui.report");

        var quests = Obj("QuestManager", typeof(QuestManager), typeof(Tutorial));
        quests.GetComponent<QuestManager>().questConfig = Content.QuestConfig();
        quests.GetComponent<Tutorial>().lockedBtns = btns;

        Child(panel, "CampaignTimer", typeof(CampaignTimer));
        Child(panel, "ScenarioLabel", typeof(ScenarioLabel));
        // HUD is a root with ToolTips; its Bermuda button starts non-interactable, so Program
        // refuses clicks on it while it stays so.
        var bermuda = Child(Obj("HUD", typeof(ToolTips)), "Bermuda", typeof(Button), typeof(CountBermuda)).GetComponent<Button>();
        bermuda.interactable = false;
        quests.GetComponent<QuestManager>().bBtn = bermuda;
        // Filling last means Blanks only touches references the code above left unset.
        Fill(Prefabs.All());
    }

    // ---- the deck builder ----

    static void DeckBuilder()
    {
        var g = Obj("CollectionManager", typeof(CollectionManager));
        var cm = g.GetComponent<CollectionManager>();
        // The deck builder reuses the cached card prefabs.
        cm.allCards = Prefabs.Cards();
        cm.smallCardPrefab = Prefabs.Get("SmallCard");
        cm.slotPrefab = Prefabs.Get("Slot");
        cm.confirmPrefab = Prefabs.Get("Confirm");
        cm.shopPrefab = Prefabs.Get("Shop");
        cm.scenDeckIconPrefab = Prefabs.Get("ScenarioIcon");
        Obj("BoosterAnimation", typeof(BoosterAnimation));
        // DeckTutorial is deactivated right after creation; its fields are still filled, since
        // Fill includes inactive objects.
        var tut = Obj("DeckTutorial", typeof(DeckTutorial));
        tut.SetActive(false);
        // the buttons that both scripts hold
        var dt = tut.GetComponent<DeckTutorial>();
        // The chained assignments give DeckTutorial and CollectionManager the same Button here,
        // and the same GameObject for shopBtn below.
        dt.clearDeck = cm.clearBtn = Child(g, "clearBtn", typeof(Button)).GetComponent<Button>();
        // shopBtn has a Button and an Animation, the components Blanks.Shape lists for a blank of
        // that name.
        dt.shopBtn = cm.shopBtn = Child(g, "shopBtn", typeof(Button), typeof(Animation));
        dt.boosterBtn = Child(g, "boosterBtn", typeof(Button)).GetComponent<Button>();
        // Both full scenes pass Prefabs.All(), so every prefab is filled again on each load;
        // fields set on an earlier load are kept.
        Fill(Prefabs.All());
    }

    // ---- the tools ----

    static void UiScenario()
    {
        var fake = Obj("FakeAttack", typeof(FakeAttack)).GetComponent<FakeAttack>();
        fake.delay = 1f;
        // country.22 is a name key of the same form the country labels use.
        fake.countryName = "country.22";
        // CountryRed0, 1 and 2 get delays of 0.5, 1.5 and 2.5.
        for (int i = 0; i < 3; i++) Obj("CountryRed" + i, typeof(Image), typeof(CountryRed)).GetComponent<CountryRed>().delay = 0.5f + i;
        // Only the scene's own roots are filled here, without prefabs.
        Fill();
    }

    // ---- prefabs: assets made once, filled like the scenes ----

    static class Prefabs
    {
        /// <summary>
        /// Built prefabs by name; static, so each one is built once and lives across scene loads.
        /// </summary>
        static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
        /// <summary>
        /// The card prefabs, built on the first Cards call.
        /// </summary>
        static GameObject[] cards;

        public static GameObject Get(string name)
        {
            if (made.TryGetValue(name, out var p)) return p;
            // Caching before the switch lets a case call Get for its own parts, as Shop does for
            // ShopItem and ShopIcon; names without a case stay bare objects.
            p = made[name] = Engine.Prefab(name);
            switch (name)
            {
                case "Music": p.AddComponent<AudioSource>(); p.AddComponent<PlayMusic>(); break;
                case "Shop":
                    var shop = p.AddComponent<Shop>();
                    shop.shopConfig = Content.ShopConfig();
                    // Built through Get, so ShopItem and ShopIcon are cached and returned by All
                    // even though All does not list them.
                    shop.shopItemPrefab = Get("ShopItem");
                    shop.iconPrefab = Get("ShopIcon");
                    break;
                case "ShopItem":
                    // A shop entry: Image and BuyItem, with Name and Price texts as children.
                    Add(p, typeof(Image), typeof(BuyItem));
                    Child(p, "Name", typeof(Text));
                    Child(p, "Price", typeof(Text));
                    break;
                case "ShopIcon": Add(p, typeof(Image), typeof(Animation), typeof(ShopIcon)); break;
                case "CareerPanel": p.AddComponent<CareerScreen>(); break;
                case "HighscoreCountry":
                    Add(p, typeof(Image), typeof(Button), typeof(SelectHighscoreCountry));
                    Child(p, "Flag", typeof(Image));
                    Child(p, "Name", typeof(Text));
                    break;
                case "NewsItem": p.AddComponent<FillNewsItem>(); break;
                case "SmallCard":
                    p.AddComponent<Image>();
                    Child(p, "Frame", typeof(Image));
                    Child(p, "Holder");
                    // The small card's ScenarioIcon starts hidden.
                    Hidden(p, "ScenarioIcon", typeof(Image));
                    break;
                case "Slot":
                    Add(p, typeof(Image), typeof(Button), typeof(Animation), typeof(EmptyCard));
                    Child(p, "Number", typeof(Text));
                    break;
                case "ScenarioIcon": p.AddComponent<Image>(); break;
                case "Confirm":
                    Add(p, typeof(Image), typeof(ConfirmationDialog));
                    Label(p, "AnswerQuest", "ui.sure");
                    break;
                case "Payout":
                    Add(p, typeof(Image), typeof(FadeMe));
                    p.GetComponent<FadeMe>().delay = 2f;
                    p.GetComponent<FadeMe>().fadeTime = 1f;
                    Child(p, "Receipt", typeof(TextMeshProUGUI));
                    break;
                // Probe and ProbeCD are built alike: an Image with two Pulse images.
                case "Probe": case "ProbeCD":
                    p.AddComponent<Image>();
                    for (int i = 0; i < 2; i++) Child(p, "Pulse" + i, typeof(Image));
                    break;
                case "Arrow": case "Selection": p.AddComponent<Image>(); break;
                case "Card5Particles": Add(p, typeof(ParticleSystem), typeof(card5_particles)); break;
            }
            return p;
        }

        /// <summary>
        /// Plain AddComponent for each type in order, without Blanks.Add's skip of existing
        /// components or its Shape requirements, so a Button added here brings no Text.
        /// </summary>
        static void Add(GameObject g, params Type[] comps) { foreach (var t in comps) g.AddComponent(t); }

        /// <summary>The 40 card prefabs: Card with its values and the matching cardN effect.</summary>
        public static GameObject[] Cards()
        {
            // Built on the first call; MainScene and DeckBuilder get the same array.
            if (cards != null) return cards;
            cards = new GameObject[Content.Cards.Length];
            for (int i = 0; i < cards.Length; i++)
            {
                // Entry 0, "0|30|0|1|0", gives resType 0, cost 30, rarity 0, in booster, scenario
                // 0.
                int[] v = Content.Cards[i].Split('|').Select(int.Parse).ToArray();
                var p = cards[i] = Engine.Prefab("Card" + i);
                // Each card i also gets the game type named card<i>, its effect, looked up by name
                // in the game assembly.
                Add(p, typeof(Image), typeof(Button), typeof(Card), typeof(DataManager).Assembly.GetType("card" + i));
                Child(p, "Particles", typeof(ParticleSystem));
                Label(p, "Name", "cards.name" + i);
                var c = p.GetComponent<Card>();
                c.cardID = i;
                c.resType = v[0];
                c.resCosts = v[1];
                c.rarity = v[2];
                c.inBooster = v[3] == 1;
                c.scenario = v[4];
            }
            // Set after the loop because the card5 and card23 components exist only once their
            // prefabs are built; card23 shares the TreasureHunter's Probe prefab.
            cards[5].GetComponent<card5>().particlePrefab = Get("Card5Particles");
            cards[23].GetComponent<card23>().probePrefab = Get("Probe");
            return cards;
        }

        /// <summary>Every prefab, wired to the scene being built.</summary>
        public static GameObject[] All()
        {
            // Makes sure each listed prefab exists; ShopItem, ShopIcon and Card5Particles come in
            // through Shop and Cards.
            foreach (var n in new[] { "Music", "Shop", "CareerPanel", "NewsItem", "HighscoreCountry", "SmallCard", "Slot", "ScenarioIcon",
                "Confirm", "Payout", "Probe", "ProbeCD", "Arrow", "Selection" }) Get(n);
            // Cards() runs as Concat's argument before made's values are read, so the prefabs it
            // adds to made are included, followed by the card prefabs.
            return made.Values.Concat(Cards()).ToArray();
        }
    }
}
