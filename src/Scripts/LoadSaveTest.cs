/*
 * Reads a save from a server response. Awake copies the inspector URL into GlobalVars.
 * SaveGameLoaded walks the response list: it parses "saveData" entries as JSON into data and
 * decodes "eventData" entries from base64 binary into the events of that data. It then logs the
 * country of each development event. A saveData entry after eventData would replace data and drop
 * the decoded events.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Networking;
using UnityEngine;
using System;

public class LoadSaveTest : MonoBehaviour
{
    public string serverURL;

    public string guid;
    public Data_v4 data;
    public EventData eventBinary;

    /// <summary>
    /// Awake runs before any Start, so the URL is in GlobalVars before Start methods run.
    /// </summary>
    void Awake()
    {
        //take url of editor panel and safe in globalvars
        GlobalVars.serverURL = serverURL;
    }

    // Use this for initialization
    void Start ()
    {

    }

    public void SaveGameLoaded(JSonObject result)
    {
        if (result != null)
        {
            // Only response code 200000 is handled; a null result or any other code leaves data
            // unchanged.
            if (result.responseCode == 200000)
            {
                ResponseList list = ResponseList.CreateFromJSON(result.data);
                foreach (JSonObject entry in list.responses)
                {
                    Debug.Log("load data: " + entry.data);
                    if (entry.type == "saveData")
                    {
                        data = JsonUtility.FromJson<Data_v4>(entry.data);
                    }

                    if (entry.type == "eventData")
                    {
                        LoadBinaryEvents(entry.data);
                    }
                }

                //test if we can read the loaded events
                foreach (BaseEvent entry in data.playerD.events)
                {
                    // A "develop" entry that is not a DevelopmentEvent makes this cast throw.
                    if (entry.type == "develop")
                    {
                        DevelopmentEvent development = (DevelopmentEvent)entry;
                        Debug.Log("Develop country id: " + development.countryID);
                    }
                }
            }
        }
    }

    private void LoadBinaryEvents(string eventData)
    {
        // The text is decoded from base64 to bytes, then to an object graph; EventBinder decides
        // which types the serialized type names resolve to.
        byte[] bin = Convert.FromBase64String(eventData);
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Binder = new EventBinder();
        MemoryStream memoryStream = new MemoryStream(bin);

        // The as cast yields null if the graph is not EventData.
        eventBinary = binaryFormatter.Deserialize(memoryStream) as EventData;

        //Populate events inside player data with deserialized event data
        data.playerD.events = eventBinary.events;
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}
