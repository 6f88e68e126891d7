// Unity's inspector wiring done generically: every null serialized reference of the game's components gets a blank
// object, and references to the game's own components get the real one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Gives the game's components the serialized references that a Unity scene would have set. Fill
/// gathers every MonoBehaviour under the roots and records which game component types sit on
/// objects it did not build itself. It then walks each game component's serialized fields. Plain
/// data gets Unity's unset defaults from Serial. A field typed as a recorded game component gets
/// the single matching real instance. Any other empty object reference gets a blank from Blank,
/// built with Make and Add, placed by the Under, Held and Shown tables and shaped by Shape. The
/// blanks' own game components are then filled the same way. The made, real and shared sets are
/// static, and only shared is reset on each Fill.
/// </summary>
public static class Blanks
{
    /// <summary>
    /// Only types from this assembly count as the game's: Fill, Fields and Serial all compare
    /// against it, so engine and UI components are never filled themselves.
    /// </summary>
    static readonly Assembly Game = typeof(DataManager).Assembly;

    // What the code reaches on a blank (GetComponent, GetComponentInChildren), by field name or by type.
    static readonly Dictionary<string, Type[]> Shape = new Dictionary<string, Type[]>
    {
        ["blockClicks"] = new[] { typeof(CloseClick) }, ["blockInput"] = new[] { typeof(CloseClick) },
        ["talentDetails"] = new[] { typeof(CloseClick) }, ["attackerUnit"] = new[] { typeof(Image), typeof(Text), typeof(Animation) },
        ["attackerTxt"] = new[] { typeof(Text), typeof(Animation) }, ["defenderTxt"] = new[] { typeof(Text), typeof(Animation) },
        ["cardNumber"] = new[] { typeof(Text) }, ["noCardsLeft"] = new[] { typeof(Text) }, ["adBtn"] = new[] { typeof(Button) },
        ["treasureImg"] = new[] { typeof(Image) }, ["talentAvailable"] = new[] { typeof(Image) }, ["slider"] = new[] { typeof(Slider) },
        ["treasure"] = new[] { typeof(Image), typeof(Text), typeof(CanvasRenderer) }, ["shopBtn"] = new[] { typeof(Button), typeof(Animation) },
        ["cardBacks"] = new[] { typeof(Animation) }, ["cards"] = new[] { typeof(FillInCard), typeof(Animation) },
        ["questBtns"] = new[] { typeof(Button), typeof(Image) }, ["attUnit"] = new[] { typeof(Animation) }, ["cardPreview"] = new[] { typeof(Image) },
        [nameof(CloseClick)] = new[] { typeof(Image), typeof(Button) }, [nameof(Button)] = new[] { typeof(Image), typeof(Text) },
        [nameof(Slider)] = new[] { typeof(Image) },
    };

    // Blanks that sit inside another field's object (its panel), by field name within the same component.
    static readonly Dictionary<string, string> Under = Pairs(
        "loadingHint loadingImg goldReward wonPanel wonScore wonPanel wonCountryTxt wonPanel scoreLoadingSpinner wonPanel " +
        "nameField enterNamePanel errorText enterNamePanel confirmName enterNamePanel " +
        "notNumber settingsPanel sliderImg settingsPanel notSlider settingsPanel soundToggle settingsPanel batteryToggle settingsPanel " +
        "versionText settingsPanel googlePlayLoggedIn settingsPanel gplaySignin settingsPanel otherSettings settingsPanel " +
        "compensationText compPanel compPanel newCampPanel scenarioDD newCampPanel warRoomBtn menuPanel offerTimeLeft offerBtn " +
        "srcCountryTxt movePanel srcArmyTxt movePanel movePanelTitle movePanel targetTxt movePanel confirmBtn movePanel cancelBtn movePanel " +
        "countryAttacker attackerUnit conquerResTxt shield xpTxt shield levelTxt shield " +
        "nameTxt countryPanel armyTxt countryPanel relationTxt countryPanel incomeTxt countryPanel perksTxt countryPanel " +
        "effectsTxt countryPanel buildTxt countryPanel spyBtn countryPanel buyCmdBtn countryPanel buildBtns countryPanel " +
        "fillIn detailView useBtn detailView discardBtn detailView resDisplayTxt detailView notenoughResTxt detailView " +
        "confirmCardDeploy countrySelectPanel cardDescription countrySelectPanel countryError countrySelectPanel cardPreview countrySelectPanel " +
        "questTitle questInfos questDescription questInfos questProgress questInfos rewardIcon questInfos rewardAmount questInfos " +
        "claimBtn questInfos tutBtn questInfos adBtn questInfos adText adBtn treasureImg questInfos questFinished questInfos " +
        "showGold shopPanel showBooster shopPanel showCash shopPanel showCMD shopPanel priceTags shopPanel " +
        "goldPackages shopPanel saleBanners shopPanel discountTimer shopPanel detailsTitle itemDetails detailsDesc itemDetails " +
        "detailsPrice itemDetails detailsImg itemDetails detailCostImgs itemDetails buyBtn itemDetails timeLeft offerPopup " +
        "fillBigCard detailView removeBtn detailView destroyPanel detailView destroyRes destroyPanel destroyResTxt destroyPanel " +
        "destroy1 destroyPanel destroy10 destroyPanel currentResTxt destroyPanel cards boosterPanel cardBacks boosterPanel " +
        "talentTitle talentDetails talentDesc talentDetails skillBtn talentDetails detailSkilled talentDetails " +
        "detailTalentImg talentDetails detailsOpenPoints talentDetails bubble panel handPanel cardPanel scenLabel scenPanel scenIcon scenPanel " +
        "getTreasure treasure");

    // Blanks whose parent object the code switches or animates: they get a holder of their own.
    static readonly HashSet<string> Held = new HashSet<string> { "resDisplayTxt", "cardResTxt", "levelTxt", "armyShield" };

    // GameObject blanks start hidden (panels, popups, notifications) except these.
    static readonly HashSet<string> Shown = new HashSet<string> { "handPanel", "cardPanel", "cardResPanel", "collection", "deck",
        "container", "countryParent", "directionParent", "shopPanel", "menuBtns", "otherSettings", "questPlaceHolders",
        "iconTargets", "tipPositions", "talentAvailable", "cards", "attackerTxt", "defenderTxt", "removeBtn", "shopBtn", "soundToggle0", "batteryToggle1" };

    // The texts that blanks hold before the code writes them.
    static readonly Dictionary<string, string> Texts = Pairs("goldPackages0 +80 goldPackages1 +500 goldPackages2 +1200 goldPackages3 +2500 goldPackages4 +6500");

    /// <summary>
    /// Array fields with these names get one element per entry in Content.Countries instead of
    /// Len's default of 12.
    /// </summary>
    static readonly Dictionary<string, int> Lengths = new Dictionary<string, int> { ["countryIMGs"] = Content.Countries.Length, ["lbIDs"] = Content.Countries.Length };

    // GameObject fields the code instantiates that do not end in "Prefab".
    static readonly HashSet<string> PrefabNames = new HashSet<string> { "probe", "probeCD", "careerPanel", "payoutPanel" };

    /// <summary>
    /// Every GameObject built as a blank, compared by reference; objects in here are never taken as
    /// the real instance of a game component and never add their types to real.
    /// </summary>
    static readonly HashSet<Object> made = new HashSet<Object>(ReferenceEqualityComparer.Instance);
    /// <summary>
    /// Game component types seen on objects that are not blanks; it only grows, so a type seen in
    /// one scene's Fill still counts in later calls.
    /// </summary>
    static readonly HashSet<Type> real = new HashSet<Type>();
    /// <summary>
    /// Objects reused across fields during one Fill, keyed by field name; only blockClicks is
    /// stored, so every blockClicks field filled in the same call points at one object.
    /// </summary>
    static readonly Dictionary<string, GameObject> shared = new Dictionary<string, GameObject>();

    /// <summary>
    /// Pairs up space-separated words as key and value: "a b c d" gives a→b and c→d; a last
    /// unpaired word is dropped and a repeated key keeps its later value.
    /// </summary>
    static Dictionary<string, string> Pairs(string s)
    {
        var w = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var d = new Dictionary<string, string>();
        for (int i = 0; i + 1 < w.Length; i += 2) d[w[i]] = w[i + 1];
        return d;
    }

    /// <summary>Fills the game's components under the given roots (scene objects or prefabs), inactive ones too.</summary>
    public static void Fill(params GameObject[] roots)
    {
        // Resetting shared here means a new call makes a fresh blockClicks object rather than
        // reusing one from an earlier scene.
        shared.Clear();
        // The true argument takes inactive objects too, so components on hidden panels are filled
        // as well.
        var all = roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
        // Real types are all collected before any field is filled, so the single-instance lookup
        // in FillField sees every type the roots hold, not only those visited so far.
        foreach (var c in all) if (c.GetType().Assembly == Game && !made.Contains(c.gameObject)) real.Add(c.GetType());
        // n is fixed at the starting count: components that Blank appends to all are filled where
        // they are made, not again by this loop.
        for (int i = 0, n = all.Count; i < n; i++) if (all[i].GetType().Assembly == Game) FillOne(all[i], all);
    }

    /// <summary>
    /// Follows Unity's serialization choice: public or [SerializeField] fields, minus
    /// [NonSerialized], declared on each class of the hierarchy up to the first base type outside
    /// the game, so MonoBehaviour's own fields are skipped.
    /// </summary>
    static IEnumerable<FieldInfo> Fields(Type t)
    {
        for (; t != null && t.Assembly == Game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
    }

    static void FillOne(MonoBehaviour c, List<MonoBehaviour> all)
    {
        // Walks the component's fields from the most derived game class up to its game base
        // classes.
        foreach (var f in Fields(c.GetType())) FillField(c, f, all);
    }

    static void FillField(MonoBehaviour c, FieldInfo f, List<MonoBehaviour> all)
    {
        // t is the field type and e its element type for arrays, null otherwise; the checks below
        // branch on e to tell arrays from single references.
        Type t = f.FieldType, e = t.IsArray ? t.GetElementType() : null;
        object v = f.GetValue(c);
        // Only one-dimensional arrays are handled; other ranks are left as they are.
        if (t.IsArray && t.GetArrayRank() != 1) return;
        // Fields that are not Unity objects, and arrays whose elements are game types, get Unity's
        // unset defaults and never blanks; an existing value is kept.
        if (!typeof(Object).IsAssignableFrom(e ?? t) || e?.Assembly == Game)
        {
            // A null string array becomes Len(f) empty strings, e.g. 12; anything else goes
            // through Serial, which may itself return null.
            if (v == null) f.SetValue(c, t == typeof(string[]) ? Enumerable.Repeat("", Len(f)).ToArray() : Serial(t, 0));
            return;
        }
        // Anything already set stays: a non-empty array, or a single object that Unity's equality
        // does not treat as null. An empty array counts as unset and is replaced below.
        if (e != null ? v is Array a && a.Length > 0 : v is Object o && o != null) return;
        // the game's own components that the scenes hold for real: the one the scene holds, if just one; never a blank
        if (e == null && real.Any(r => t.IsAssignableFrom(r)))
        {
            // all may by now hold components on blanks as well; the made check keeps those out of
            // the candidates.
            var found = all.Where(x => t.IsInstanceOfType(x) && !made.Contains(x.gameObject)).ToList();
            // With zero or several matches the field stays null, and the return below still keeps
            // it from getting a blank.
            if (found.Count == 1) f.SetValue(c, found[0]);
            return;
        }
        // By default a blank goes under the component's own object.
        Transform parent = c.transform;
        // Under names the field whose object should hold this blank, e.g. errorText goes inside
        // enterNamePanel; that field is looked up as a public field of the component's own type.
        if (Under.TryGetValue(f.Name, out string p) && c.GetType().GetField(p) is FieldInfo pf)
        {
            // If that parent field is still empty it is filled first, so the panel exists before
            // its contents are placed in it.
            if (pf.GetValue(c) is not Object po || po == null) FillField(c, pf, all);
            // A parent value that is neither a GameObject nor a Component leaves the component's
            // own transform in place.
            parent = pf.GetValue(c) switch { GameObject g => g.transform, Component k => k.transform, _ => parent };
        }
        if (e == null) { f.SetValue(c, Blank(t, f.Name, f.Name, parent, all)); return; }
        var arr = Array.CreateInstance(e, Len(f));
        // Elements are named field plus index, e.g. goldPackages0, goldPackages1, which is how
        // Texts and Shown address one element; Shape is still looked up by the field name.
        for (int i = 0; i < arr.Length; i++) arr.SetValue(Blank(e, f.Name, f.Name + i, parent, all), i);
        f.SetValue(c, arr);
    }

    // What Unity makes of a serialized field nobody set: "", an empty array or list, a default instance of the game's
    // [Serializable] classes (their fields likewise).
    static object Serial(Type t, int depth)
    {
        if (t == typeof(string)) return "";
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
        // Beyond eight levels of nesting, and for anything but the game's own concrete
        // [Serializable] classes with a parameterless constructor, the field stays null; the depth
        // cap stops types that contain themselves from recursing forever.
        if (depth > 7 || t.Assembly != Game || !t.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract
            || t.GetConstructor(Type.EmptyTypes) == null) return null;
        object o = Activator.CreateInstance(t);
        // Only reference-type fields left null by the constructor are filled; structs keep their
        // default values and field initializers are kept.
        foreach (var f in Fields(t)) if (!f.FieldType.IsValueType && f.GetValue(o) == null) f.SetValue(o, Serial(f.FieldType, depth + 1));
        return o;
    }

    /// <summary>
    /// Array size for blanks and string arrays: the Lengths entry for the field's name, else 12.
    /// </summary>
    static int Len(FieldInfo f) => Lengths.TryGetValue(f.Name, out int n) ? n : 12;

    /// <summary>
    /// field selects the table entries; name is the object's name, which for array elements carries
    /// the index.
    /// </summary>
    static object Blank(Type t, string field, string name, Transform parent, List<MonoBehaviour> all)
    {
        // Prefab fields take their object from Engine.Prefab(name) and ignore parent, Held and
        // Shown.
        bool prefab = field.EndsWith("Prefab") || field.EndsWith("prefab") || PrefabNames.Contains(field);
        // An abstract field type is replaced by the first concrete type in its assembly that
        // derives from it.
        if (t.IsAbstract) t = t.Assembly.GetTypes().First(x => t.IsAssignableFrom(x) && !x.IsAbstract);
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
        {
            // A second blockClicks field in the same Fill gets the first one's object, or its
            // component of the requested type.
            if (field == "blockClicks" && shared.TryGetValue(field, out var s)) return t == typeof(GameObject) ? s : s.GetComponent(t);
            GameObject g;
            if (prefab) g = Engine.Prefab(name);
            else
            {
                // Held fields get an extra object named name plus "Box", carrying an Animation,
                // between the parent and the blank, e.g. levelTxt sits in levelTxtBox.
                if (Held.Contains(field)) parent = Make(name + "Box", parent, typeof(Animation)).transform;
                g = Make(name, parent);
                // Only GameObject-typed blanks start inactive, unless Shown lists the field or the
                // indexed name, as with soundToggle0; component-typed blanks stay active.
                if (t == typeof(GameObject) && !Shown.Contains(field) && !Shown.Contains(name)) g.SetActive(false);
            }
            // Recorded before its components are filled, so the nested fill below never takes this
            // object's components as real instances.
            made.Add(g);
            // These three types are not added as components; any other requested type goes through
            // Add with its Shape requirements.
            if (t != typeof(GameObject) && t != typeof(Transform) && t != typeof(RectTransform)) Add(g, t);
            if (Shape.TryGetValue(field, out var extra)) foreach (var x in extra) Add(g, x);
            // Preset texts go on the Text component, e.g. goldPackages2 starts with +1200.
            if (Texts.TryGetValue(name, out var text)) g.GetComponent<Text>().text = text;
            if (field == "questBtns") Make("Icon", g.transform, typeof(Image));   // GetComponentsInChildren<Image>()[1]
            if (field == "blockClicks") shared[field] = g;
            // The blank's own game components join all and are filled at once, so their references
            // get blanks or real instances in the same way.
            var mbs = g.GetComponents<MonoBehaviour>().Where(m => m.GetType().Assembly == Game).ToList();
            all.AddRange(mbs);
            foreach (var m in mbs) FillOne(m, all);
            // Transform-typed fields receive the object's existing transform through GetComponent.
            return t == typeof(GameObject) ? g : g.GetComponent(t);
        }
        // Other Unity objects, such as assets, are created through any constructor, public or not,
        // and only named.
        var a = (Object)Activator.CreateInstance(t, true);
        a.name = name;
        // AudioClip blanks get a length of 180, set through reflection.
        if (a is AudioClip) typeof(AudioClip).GetProperty("length").SetValue(a, 180f);
        return a;
    }

    /// <summary>A new object under parent (a scene root without one) with these components; the parent's asset state holds.</summary>
    public static GameObject Make(string name, Transform parent, params Type[] comps)
    {
        var g = parent != null ? Engine.Prefab(name, parent) : new GameObject(name);
        // Components go through Add, so Shape requirements come first and types already present
        // are skipped.
        foreach (var t in comps) Add(g, t);
        return g;
    }

    /// <summary>
    /// Adds t once, and adds the Shape entries keyed by the type's name first, recursively. For
    /// CloseClick: Image, then Button's needs (Image already there, so only Text), then Button,
    /// then CloseClick.
    /// </summary>
    static void Add(GameObject g, Type t)
    {
        if (g.GetComponent(t) != null) return;
        if (Shape.TryGetValue(t.Name, out var req)) foreach (var r in req) Add(g, r);
        g.AddComponent(t);
    }
}
