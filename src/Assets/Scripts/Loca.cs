using System.Collections.Generic;

// The game's texts: keys file lines "key=text", "#" starts a comment line, "\n" in a text is a line break,
// {0}, {1}... are filled from GetString's arguments.
public static class Loca
{
    private static Dictionary<string, string> texts = new Dictionary<string, string>();

    public static void InitLoca(string keysFileText)
    {
        texts = new Dictionary<string, string>();
        foreach (string rawLine in keysFileText.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            int split = line.IndexOf('=');
            if (line.StartsWith("#") || split < 1)
            {
                continue;
            }
            texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
        }
    }

    // a missing key gives the key itself
    public static string GetString(string key, params string[] args)
    {
        string text;
        if (key == null || !texts.TryGetValue(key, out text))
        {
            return key;
        }
        for (int i = 0; i < args.Length; i++)
        {
            text = text.Replace("{" + i + "}", args[i]);
        }
        return text;
    }
}
