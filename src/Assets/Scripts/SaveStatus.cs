using UnityEngine;

// The cloud save's state: its played index and whether the server forces it on the device.
[System.Serializable]
public class SaveStatus
{
    public long index;
    public bool forceload;

    public static SaveStatus CreateFromJSON(string json)
    {
        return JsonUtility.FromJson<SaveStatus>(json);
    }
}
