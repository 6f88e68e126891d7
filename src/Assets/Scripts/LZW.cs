using System.Collections.Generic;
using System.Text;

// LZW over the UTF-8 bytes of a text, for the cloud save. The dictionary starts with the 256 single bytes and
// grows to at most 65536 entries (then stays as it is); each code is written as 16 bits, little-endian.
public static class LZW
{
    private const int MaxCodes = 65536;

    public static byte[] Encode(string text)
    {
        // one char per byte (Latin-1) so that byte sequences can be dictionary keys
        string input = Encoding.Latin1.GetString(Encoding.UTF8.GetBytes(text));
        Dictionary<string, int> dict = new Dictionary<string, int>();
        for (int i = 0; i < 256; i++)
        {
            dict.Add(((char)i).ToString(), i);
        }

        List<byte> output = new List<byte>();
        string w = string.Empty;
        foreach (char c in input)
        {
            string wc = w + c;
            if (dict.ContainsKey(wc))
            {
                w = wc;
                continue;
            }
            WriteCode(output, dict[w]);
            if (dict.Count < MaxCodes)
            {
                dict.Add(wc, dict.Count);
            }
            w = c.ToString();
        }
        if (w.Length > 0)
        {
            WriteCode(output, dict[w]);
        }
        return output.ToArray();
    }

    public static string Decode(byte[] compressed)
    {
        List<string> dict = new List<string>();
        for (int i = 0; i < 256; i++)
        {
            dict.Add(((char)i).ToString());
        }

        StringBuilder output = new StringBuilder();
        string w = null;
        for (int pos = 0; pos + 1 < compressed.Length; pos += 2)
        {
            int code = compressed[pos] | (compressed[pos + 1] << 8);
            // a code not yet in the dictionary can only be the one being built: w + its first byte
            string entry = (w != null && code == dict.Count) ? w + w[0] : dict[code];
            output.Append(entry);
            if (w != null && dict.Count < MaxCodes)
            {
                dict.Add(w + entry[0]);
            }
            w = entry;
        }
        return Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(output.ToString()));
    }

    private static void WriteCode(List<byte> output, int code)
    {
        output.Add((byte)(code & 0xFF));
        output.Add((byte)(code >> 8));
    }
}
