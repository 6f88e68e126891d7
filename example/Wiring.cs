// Unity's part: what each control of the scenes is wired to, as the scenes' persistent listeners hold it (a button's
// onClick, an EventTrigger's drag, a slider's or dropdown's onValueChanged). One line a control:
//   control = listener; listener ...    (the listeners in the order they run)
// The control: an object's name; Component.field (#i an array's element, #* each one, * in its listeners the index);
// [Component] each object that holds it, "." in its listeners, # the number its name ends with; [Component].field that
// field's object in each, "." still the holder. No control: the listener's own object is tapped. A listener: Object
// [Component.]Method [argument]; a slider's or dropdown's listener without one takes the new value. Where two controls
// run the same listener, a tap reaches the one shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Wiring
{
    static readonly string[] Table =
    {
        // the main scene: the map and the HUD
        "[Country] = . Clicked", "[SelectArmy] = . OnDrag #", "[SelectArmy] = . OnDrop", "MainMenu.menuBtns = MainMenu ShowMenu",
        "Player LoadGlobe", "[CountBermuda] = . AddPoints", "ToolTips.tipPositions#* = HUD ShowTip *", "[CloseClick] = . Close",
        "[ConfirmationDialog] = . AnswerQuest true", "[ConfirmationDialog] = . AnswerQuest false",
        "TreasureHunter.getTreasure = CanvasWorld CollectTreasure", "MainMenu.offerBtn = MainMenu OpenOffer",
        // moves, cards, the country panel
        "MoveArmy.confirmBtn = Player ConfirmAction", "MoveArmy.cancelBtn = Player CancelMove", "MoveArmy.moveAllPanel = Player MoveAll",
        "[Card] = . OpenDetails", "CardManager.useBtn = Player UseCard", "CardManager.discardBtn = Player DiscardOpenedCard",
        "CardManager.detailView = Player HideDetails", "CardManager.confirmCardDeploy = Player ConfirmApplyCard",
        "CardManager.countrySelectPanel = Player CancelCardAction",
        "ManageCountry.spyBtn = CanvasWorld Spy", "ManageCountry.buyCmdBtn = CanvasWorld BuyCMD",
        "ManageCountry.buildBtns#* = CanvasWorld Build *", "ManageCountry.countryPanel = CanvasWorld CloseCountry",
        // quests, the advisor, a won game
        "QuestManager.questBtns#* = QuestManager OpenInfos *", "QuestManager.questInfos = QuestManager HideInfos",
        "QuestManager.claimBtn = QuestManager RewardQuest", "QuestManager.adBtn = QuestManager StartAD",
        "QuestManager.tutBtn = QuestManager ShowTutorialInfo", "Tutorial.panel = QuestManager Tutorial.Next",
        "Player.wonPanel = Player ClaimReward", "Player.confirmName = Player ConfirmNameEnter",
        // the menu, settings, new campaign, HQ, highscores
        "OpenHQ = MainMenu OpenHQ", "OpenShop = MainMenu OpenShop", "OpenCareer = MainMenu OpenCareer", "NewCampaign = MainMenu NewCampaign",
        "MainMenu.warRoomBtn = MainMenu CardCollection", "OpenSettings = MainMenu OpenSettings",
        "MainMenu.settingsButton = MainMenu OpenSettings", "MainMenu.menuPanel = MainMenu HideMenu",
        "Highscores = HighscorePanel GameObject.SetActive true",
        "MainMenu.soundToggle#0 = MainMenu SoundOff", "MainMenu.soundToggle#1 = MainMenu SoundOn",
        "MainMenu.batteryToggle#0 = MainMenu BatteryOff", "MainMenu.batteryToggle#1 = MainMenu BatteryOn",
        "MainMenu.notSlider = MainMenu OnNotificationChange", "MainMenu.gplaySignin = MainMenu GoogleSignin",
        "MainMenu.settingsPanel = MainMenu CloseSettings", "MainMenu.scenarioDD = MainMenu DropDownChanged", "ResetGame = MainMenu ResetGame",
        "[FillNewsItem].linkButton = . LinkClicked", "Highscore.dayOptions#* = HighscorePanel ChangeDays *",
        "Highscore.scenSelect = HighscorePanel ChangeScenario", "[SelectHighscoreCountry] = . Selected", "ReportUser = HighscorePanel ReportUser",
        "ShowAchievements = Data ShowAchievements", "OpenLeaderboards = Data OpenLeaderboards", "MainMenu.versionText = MainMenu TapSavegames",
        // the career and the shop (prefabs)
        "CareerScreen.skilled#* = CareerPanel SkillTalent *", "CareerScreen.skillBtn = CareerPanel SkillCurrentTalent", "CareerPanel CloseCareer",
        "[BuyItem] = . BuyIt", "Shop.buyBtn = Shop BuyItem", "Shop.itemDetails = Shop HideDetails", "Shop KillShop",
        "Shop.goldPackages#0 = Shop BuyGold 80gold", "Shop.goldPackages#1 = Shop BuyGold 500gold", "Shop.goldPackages#2 = Shop BuyGold 1200gold",
        "Shop.goldPackages#3 = Shop BuyGold 2500gold", "Shop.goldPackages#4 = Shop BuyGold 6500gold",
        "Shop.offerPopup = Shop AcceptOffer", "Shop.offerPopup = Shop CloseOffer",
        // the deck builder
        "[EmptyCard] = . Click", "CollectionManager.startBtn = CollectionManager BackToGame",
        "CollectionManager.clearBtn = CollectionManager ClearDeck", "DeckTutorial.boosterBtn = CollectionManager OpenBooster; DeckTutorial BoosterOpened",
        "CollectionManager.removeBtn = CollectionManager RemoveCardFromDeck", "CollectionManager.destroy1 = CollectionManager DestroyCard 1",
        "CollectionManager.destroy10 = CollectionManager DestroyCard 10", "CollectionManager.detailView = CollectionManager HideDetails",
        "CollectionManager.shopBtn = CollectionManager OpenShop", "BoosterAnimation.cards#* = BoosterAnimation DrawCard *",
        "DeckTutorial.tutorialReopen = DeckTutorial ReopenTutorial",
        // the globe
        "Globe BackGlobe.GoBack", "Globe ChangeScenes.LoadXMainscene", "Globe ChangeScenes.LoadXDeckbuilder",
    };

    static readonly Assembly Game = typeof(DataManager).Assembly;

    // A control found in the scene: its object (null when it is the listener's own), the object "." stands for, and its listeners.
    public class Wire
    {
        public GameObject control, self;
        public string[] listeners;
    }

    /// <summary>The controls wired to run METHOD with these arguments on the object.</summary>
    public static IEnumerable<Wire> Find(GameObject target, string method, string[] args) =>
        Wires().Where(wire => wire.listeners.Select(l => l.Split(' ')).Any(w => (w[1] == method || w[1].EndsWith("." + method) && !method.Contains('.'))
            && w.Skip(2).SequenceEqual(args) && Resolve(w[0], wire.self) == target));

    /// <summary>Hands the value of each slider and dropdown that the scene wires on to its listeners.</summary>
    public static void Attach()
    {
        foreach (var wire in Wires())
        {
            if (wire.control?.GetComponent<Slider>() is Slider s) s.onValueChanged.AddListener(v => Run(wire, v.ToString()));
            if (wire.control?.GetComponent<Dropdown>() is Dropdown d) d.onValueChanged.AddListener(v => Run(wire, v.ToString()));
        }
    }

    /// <summary>Runs the wire's listeners in order; a value goes to those without an argument of their own.</summary>
    public static void Run(Wire wire, string value = null)
    {
        foreach (string l in wire.listeners)
        {
            string[] w = l.Split(' ');
            var g = Resolve(w[0], wire.self);
            if (g == null) continue;
            Call(g, w[1], w.Length > 2 ? w.Skip(2).ToArray() : value != null ? new[] { value } : new string[0], w.Length == 2 && value != null);
        }
    }

    // Calls the public METHOD (Component.METHOD) of the object's first component that has one for these arguments
    // (a value that the method does not take is dropped).
    static void Call(GameObject g, string method, string[] args, bool value)
    {
        string comp = null;
        int dot = method.LastIndexOf('.');
        if (dot > 0) { comp = method.Substring(0, dot); method = method.Substring(dot + 1); }
        var targets = new List<object>();
        if (comp == null || comp == "GameObject") targets.Add(g);
        targets.AddRange(g.GetComponents<Component>().Where(c => comp == null || c.GetType().Name == comp));
        foreach (var target in targets)
            foreach (var m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = m.GetParameters();
                if (m.Name == method && value && ps.Length == 0) args = new string[0];
                if (m.Name != method || args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.IsOptional)) continue;
                var values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    var pt = ps[i].ParameterType;
                    values[i] = i >= args.Length ? ps[i].DefaultValue : pt.IsEnum ? Enum.Parse(pt, args[i]) : Convert.ChangeType(args[i], pt);
                }
                m.Invoke(target, values);
                return;
            }
        throw new Exception("no public method " + method + " with " + args.Length + " arguments on " + g.name);
    }

    // The table's controls as the loaded scene holds them.
    static IEnumerable<Wire> Wires()
    {
        var all = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
        foreach (string line in Table)
        {
            int eq = line.IndexOf(" = ");
            string[] listeners = (eq < 0 ? line : line.Substring(eq + 3)).Split("; ");
            string control = eq < 0 ? null : line.Substring(0, eq);
            if (control == null) yield return new Wire { listeners = listeners };
            else if (control.StartsWith("["))
            {
                string[] p = control.TrimStart('[').Split("].");
                var type = Game.GetType(p[0].TrimEnd(']'));
                foreach (var c in all.Where(type.IsInstanceOfType))
                {
                    string n = new string(c.name.Replace("(Clone)", "").Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
                    var at = p.Length > 1 ? Obj(type.GetField(p[1]).GetValue(c)) : c.gameObject;
                    yield return new Wire { control = at, self = c.gameObject, listeners = listeners.Select(l => l.Replace(" #", " " + n)).ToArray() };
                }
            }
            else if (!control.Contains('.'))
            {
                var g = all.Select(c => c.gameObject).FirstOrDefault(x => x.name == control);
                if (g != null) yield return new Wire { control = g, listeners = listeners };
            }
            else
            {
                string[] p = control.Split('.', '#');
                var owner = all.FirstOrDefault(c => c.GetType().Name == p[0]);
                var value = owner?.GetType().GetField(p[1])?.GetValue(owner);
                if (value == null) continue;
                if (p.Length == 2) { yield return new Wire { control = Obj(value), listeners = listeners }; continue; }
                var items = (Array)value;
                for (int i = 0; i < items.Length; i++)
                    if (p[2] == "*" || p[2] == i.ToString())
                        yield return new Wire { control = Obj(items.GetValue(i)), listeners = listeners.Select(l => l.Replace("*", i.ToString())).ToArray() };
            }
        }
    }

    static GameObject Obj(object o) => o is Component c ? c.gameObject : (GameObject)o;

    // A listener's object: "." the wire's own, else the scene object of that name (hidden ones too).
    static GameObject Resolve(string name, GameObject self)
    {
        if (name == ".") return self;
        var found = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).FirstOrDefault(t => t.name.Replace("(Clone)", "") == name);
        return found?.gameObject;
    }
}
