/*
 * Wraps each server call as a coroutine: the public methods build a form through Form and hand it
 * to Send, which posts it and parses the answer into a JSonObject. Send passes that object to the
 * caller's callback, or null when the request fails. Methods that only store or log something pass
 * no callback. The form is built when a method is called, but nothing is sent until the returned
 * IEnumerator is run, for example with StartCoroutine. Awake puts the instance in GlobalVars.com,
 * where other scripts reach it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

// The game's client for its server: every answer is a JSonObject (responseCode 200000 = success).
// A request that fails hands null to its caller.
public class CommunicationManager : MonoBehaviour
{
    public delegate void CommunicationResult(JSonObject result);
    public delegate void CommunicationName(string result);
    public delegate void CommunicationHighscore(HighscoreObject result);

    // the server's news and sale period, kept here on "Data" for HQ in every scene
    public HQ.Updates updates;

    void Awake()
    {
        GlobalVars.com = this;
    }

    public IEnumerator GetUpdates(string what)
    {
        // The save entry and the news can come back together in one answer, and their order in the
        // list does not matter.
        return Send("updates", Form("what", what), result =>
        {
            JSonObject saveStatus = null;
            if (result != null && result.responseCode == 200000)
            {
                foreach (JSonObject entry in ResponseList.CreateFromJSON(result.data).responses)
                {
                    if (entry.type == "save")
                        saveStatus = entry;
                    if (entry.type == "news")
                        updates = JsonUtility.FromJson<HQ.Updates>(entry.data);
                }
            }
            // OnSaveChecked is called on every outcome. It gets null when the request failed, the
            // code was not 200000, or no "save" entry came back.
            GlobalVars.start.OnSaveChecked(saveStatus);
            // updates keeps earlier news when this answer brings none, so RefreshAll still runs
            // once any news has ever been loaded.
            if (updates != null)
                GlobalVars.hq.RefreshAll();
        });
    }

    public IEnumerator LoadSavegame()
    {
        // LoadCloudSave gets the raw answer, which is null on failure, and must check the response
        // code itself.
        return Send("save/load", Form(), GlobalVars.dm.LoadCloudSave);
    }

    public IEnumerator SaveGame()
    {
        Data_v4 data = GlobalVars.dm.data;
        // the id the cloud save is kept under, to find it again when the local save is lost
        PlayerPrefs.SetString("guid", data.playerD.userServerID);
        // The save is turned into JSON, compressed with LZW and then Base64-encoded so it fits in
        // a text form field. SaveGame has no yield, so this and the PlayerPrefs write happen as
        // soon as it is called, not when the coroutine runs.
        string saveData = Convert.ToBase64String(LZW.Encode(JsonUtility.ToJson(data)));
        string eventData = Convert.ToBase64String(LZW.Encode(GlobalVars.dm.SerializeEvents(new EventData { events = data.playerD.events })));
        return Send("save/store", Form("index", data.playedIndex, "saveData", saveData, "eventData", eventData), null);
    }

    public IEnumerator DisableForceReload()
    {
        return Send("save/noforce", Form(), null);
    }

    public IEnumerator GetOnlineStartStamp()
    {
        Player_Data_v2 player = GlobalVars.dm.data.playerD;
        return Send("time", Form(), result =>
        {
            // A failure or an error code sets the stamp to 0. On success, long.Parse throws if
            // data is not a number.
            player.onlineCampaignStarted = (result != null && result.responseCode == 200000) ? long.Parse(result.data) : 0;
        });
    }

    public IEnumerator SendCampaignStart()
    {
        Player_Data_v2 player = GlobalVars.dm.data.playerD;
        return Send("campaign/start", Form("scenario", player.currentScenario, "country", player.startCountryID), result =>
        {
            // On failure, campaignID keeps its previous value.
            if (result != null && result.responseCode == 200000)
                player.campaignID = result.data;
        });
    }

    public IEnumerator CheckOnlineScore(CommunicationResult callback)
    {
        return Send("campaign/check", Form("campaign", GlobalVars.dm.data.playerD.campaignID), callback.Invoke);
    }

    public IEnumerator SendCampaignEnd(CommunicationResult callback)
    {
        Player_Data_v2 player = GlobalVars.dm.data.playerD;
        // The difference is in 100 ns ticks, and dividing by TicksPerSecond gives whole seconds.
        // For example, 36,000,000,000 ticks become 3600 seconds. campaignStarted must be a
        // local-time DateTime tick count.
        long seconds = (DateTime.Now.Ticks - player.campaignStarted) / TimeSpan.TicksPerSecond;
        return Send("campaign/end", Form("campaign", player.campaignID, "name", player.playerName, "seconds", seconds), callback.Invoke);
    }

    public IEnumerator SendPlayerName(string name, CommunicationName callback)
    {
        return Send("name", Form("name", name), result =>
        {
            // The callback gets the server's name text, or null on any failure.
            callback((result != null && result.responseCode == 200000) ? result.data : null);
        });
    }

    public IEnumerator GetHighscore(int scenarioID, int countryID, int days, CommunicationHighscore callback)
    {
        return Send("highscore", Form("scenario", scenarioID, "country", countryID, "days", days), result =>
        {
            callback((result != null && result.responseCode == 200000) ? HighscoreObject.CreateFromJSON(result.data) : null);
        });
    }

    public IEnumerator LogShopItemBought(int itemID)
    {
        return Send("log", Form("type", "shopitem", "item", itemID), null);
    }

    public IEnumerator LogCardPlayed(int cardID)
    {
        return Send("log", Form("type", "card", "card", cardID), null);
    }

    public IEnumerator LogPayment(string gold, string discount, string price, string store, string receipt)
    {
        return Send("log", Form("type", "payment", "gold", gold, "discount", discount, "price", price, "store", store, "receipt", receipt), null);
    }

    // the player's id plus the given name/value pairs
    WWWForm Form(params object[] fields)
    {
        WWWForm form = new WWWForm();
        form.AddField("user", GlobalVars.dm.data.playerD.userServerID);
        // fields are read as name, value pairs. An odd count makes fields[i + 1] run past the end
        // and throw.
        for (int i = 0; i < fields.Length; i += 2)
        {
            form.AddField((string)fields[i], Convert.ToString(fields[i + 1]));
        }
        return form;
    }

    IEnumerator Send(string path, WWWForm form, Action<JSonObject> done)
    {
        // GAME_SERVER_URL points the client at another server (the stand-in on this machine)
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // A non-empty GAME_SERVER_URL replaces GlobalVars.serverURL as the base, and the path goes
        // after a slash. The using block disposes the request after the callback has run.
        using (UnityWebRequest req = UnityWebRequest.Post((string.IsNullOrEmpty(server) ? GlobalVars.serverURL : server) + "/" + path, form))
        {
            yield return req.SendWebRequest();
            JSonObject result = null;
            // Only transport failures give null. An answer with any responseCode is parsed and
            // passed on, so callbacks must check for 200000 themselves.
            if (req.result == UnityWebRequest.Result.Success)
                result = JSonObject.CreateFromJSON(req.downloadHandler.text);
            else
                Debug.Log("Server " + path + " failed: " + req.error);
            if (done != null)
                done(result);
        }
    }
}
