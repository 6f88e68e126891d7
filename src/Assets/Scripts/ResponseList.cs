/*
 * Reads a JSON object's "responses" array into JSonObject entries through JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class ResponseList
{
    public JSonObject[] responses;

    public static ResponseList CreateFromJSON(string json)
    {
        return JsonUtility.FromJson<ResponseList>(json);
    }
}
