using UnityEngine;

// Every answer of the game's server: responseCode 200000 is success.
[System.Serializable]
public class JSonObject
{
    public int responseCode;
    public string type;
    public string data;

    public static JSonObject CreateFromJSON(string json)
    {
        return JsonUtility.FromJson<JSonObject>(json);
    }
}
