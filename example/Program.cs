// The start: loads the main scene, runs frames and reads commands, one a line, from standard input (# comments):
// scene NAME | click OBJECT [Component.]METHOD [ARG...] | slide OBJECT VALUE | pick OBJECT INDEX | type OBJECT TEXT | tap X Y |
// wait SECONDS | pause | show [OBJECT] | quit
// OBJECT is a GameObject's name (a copy's "(Clone)" may be left out), NAME#N the N-th one (from 0), or a path a/b/c.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:5080");
        Scenes.Register();
        SceneManager.LoadScene("main");
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (!Run(line)) break;
        }
        Engine.Quit();
    }

    public static bool Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "scene": SceneManager.LoadScene(w[1]); Engine.Frame(); break;
                case "click":
                    try { Click(w[1], w[2], w.Skip(3).ToArray()); }
                    finally { Engine.Frame(); }
                    break;
                case "slide": Move<Slider>(w[1], s => s.value = float.Parse(w[2])); break;
                case "pick": Move<Dropdown>(w[1], d => d.value = int.Parse(w[2])); break;
                case "type":
                    Find(w[1], false).GetComponent<InputField>().text = string.Join(" ", w.Skip(2));
                    Engine.Frame();
                    break;
                case "tap": Tap(new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f)); break;
                case "wait": Engine.Run(float.Parse(w[1])); break;
                case "pause": Engine.Pause(true); Engine.Frame(); Engine.Pause(false); Engine.Frame(); break;
                case "show": Show(w.Length > 1 ? Find(w[1], false) : null); break;
                case "quit": return false;
                default: Console.WriteLine("! unknown command: " + w[0]); break;
            }
        }
        catch (Exception e)
        {
            var x = e is TargetInvocationException t ? t.InnerException : e;
            Console.WriteLine("! " + (x.GetType() == typeof(Exception) ? "" : x.GetType().Name + ": ") + x.Message);
        }
        return true;
    }

    // Active objects depth first, with their paths (inactive ones too when all).
    static IEnumerable<(GameObject g, string path)> Walk(Transform t, string path, bool all)
    {
        if (!all && !t.gameObject.activeSelf) yield break;
        path = path == null ? t.name : path + "/" + t.name;
        yield return (t.gameObject, path);
        for (int i = 0; i < t.childCount; i++)
            foreach (var x in Walk(t.GetChild(i), path, all)) yield return x;
    }

    static IEnumerable<(GameObject g, string path)> All(bool all) => Engine.Roots.SelectMany(r => Walk(r.transform, null, all));

    static GameObject Find(string name, bool all)
    {
        int n = 0, hash = name.LastIndexOf('#');
        if (hash > 0) { n = int.Parse(name.Substring(hash + 1)); name = name.Substring(0, hash); }
        string end = "/" + name.Replace("(Clone)", "");
        var found = All(all).Where(x => ("/" + x.path).Replace("(Clone)", "").EndsWith(end)).Skip(n).FirstOrDefault();
        return found.g ?? throw new Exception("no active object " + name + (hash > 0 ? "#" + n : ""));
    }

    // What a tap on a control wired to METHOD does (Wiring): all its listeners in order; a control that is hidden or not
    // interactable does nothing. SetActive reaches inactive objects too (a button showing a panel).
    static void Click(string name, string method, string[] args)
    {
        var g = Find(name, method.EndsWith("SetActive"));
        var wires = Wiring.Find(g, method, args).ToList();
        if (wires.Count == 0) throw new Exception("not wired: " + string.Join(" ", new[] { name, method }.Concat(args)));
        Wiring.Run(wires.FirstOrDefault(w => Refusal(w.control) == null) ?? throw new Exception(Refusal(wires[0].control)));
    }

    // A slider moved or a dropdown item picked: its onValueChanged runs what the scene wires to it.
    static void Move<T>(string name, Action<T> set) where T : Selectable
    {
        var c = Find(name, false).GetComponent<T>();
        if (Refusal(c.gameObject) is string refused) throw new Exception(refused);
        set(c);
        Engine.Frame();
    }

    // Why a control can't be tapped: hidden or not interactable (null: it can).
    static string Refusal(GameObject control)
    {
        if (control == null) return null;
        if (!control.activeInHierarchy) return "not shown: " + control.name;
        return control.GetComponent<Selectable>() is Selectable s && !s.interactable ? "not interactable: " + control.name : null;
    }

    // A press and a release at a screen point; the press reaches the map's pointer-down handlers (its EventTrigger in Unity).
    static void Tap(Vector3 p)
    {
        Engine.SetMouse(p, true);
        var map = GameObject.Find("CanvasWorld");
        if (map != null)
        {
            map.GetComponent<TreasureHunter>().StartDrag();
            map.GetComponent<ManageCountry>().StartDrag();
        }
        Engine.Frame();
        Engine.SetMouse(p, false);
        Engine.Frame();
    }

    // path: text for every active text with something in it; a control that is not interactable says so.
    static void Show(GameObject from)
    {
        var list = from == null ? All(false) : Walk(from.transform, Path(from.transform.parent), false);
        foreach (var (g, path) in list)
        {
            string off = g.GetComponent<Selectable>() is Selectable s && !s.interactable ? " [not interactable]" : null;
            foreach (var c in g.GetComponents<Component>())
            {
                string text = c switch { Text t => t.text, TMP_Text t => t.text, TextMesh t => t.text, _ => null };
                if (string.IsNullOrEmpty(text)) continue;
                Console.WriteLine(path + ": " + text.Replace("\n", " | ") + off);
                off = null;
            }
            if (off != null) Console.WriteLine(path + ":" + off);
        }
    }

    static string Path(Transform t) => t == null ? null : (t.parent == null ? t.name : Path(t.parent) + "/" + t.name);
}
