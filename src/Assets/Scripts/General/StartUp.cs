/*
 * Decides at launch whether to continue from the local save, a cloud save, a new game or a reset.
 * It loads the local save and asks for cloud status first; its public handlers then record the
 * local result, compare the cloud save index with the local playedIndex, and load or fall back.
 * OnLocalLoaded must set localSuccess before OnSaveChecked or OnCloudLoaded read it. Every
 * successful path ends in LoadFinished, which saves both the main and the backup slot.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class StartUp : MonoBehaviour {

	private bool localSuccess = false;
    private bool newGUID = false;

	void Awake(){
		GlobalVars.start = this;
	}

	// Use this for initialization
	void Start () {

        // GlobalVars.fl is created only once loading has begun, so the sequence runs just on the
        // first Start.
        if (GlobalVars.fl == null) {
            ExecuteStartSequence();
		}
			
	}

	void ExecuteStartSequence(){
        Debug.Log("Starting up...");
        GlobalVars.tut.SetDM (GlobalVars.dm);
        GlobalVars.dm.LoadLocalSave ();
        // Without a stored guid the player counts as new, which later chooses StartNewGame over
        // ResetAfterCoruption when no save loads.
        if(PlayerPrefs.GetString("guid") != string.Empty) {
            GlobalVars.dm.data.playerD.userServerID = PlayerPrefs.GetString("guid");
        } else
        {
            newGUID = true;
        }

        StartCoroutine(GlobalVars.com.GetUpdates("all"));
	}

    public void OnLocalLoaded(bool success)
    {
        Debug.Log("Local loaded: " + success);
        localSuccess = success;
    }

	public void OnSaveChecked(JSonObject result){
        

        Debug.Log("Online checked");
        if (GlobalVars.fl == null) {
            ScriptableObject.CreateInstance<FirstLoaded>();
        }
		

        if (result != null && result.responseCode == 200000) {
			
			//Online succesful
			SaveStatus tempData = SaveStatus.CreateFromJSON(result.data);
			// forceload makes the cloud save win regardless of the index comparison.
			if (tempData.forceload) {
                Debug.Log("Force Load");
                LoadServerData ();
			} else {
                Debug.Log("cloud time: "+tempData.index + " local: "+GlobalVars.dm.data.playedIndex);
				// The save with the higher played index wins; on a tie the local save is kept.
				if(tempData.index > GlobalVars.dm.data.playedIndex){
                    Debug.Log("Cloud newer");
                    Analytics.CustomEvent("cloudnewer", new Dictionary<string, object>() );
                    LoadServerData();
				}else{
                    Debug.Log("Local newer");
                    //Online is older
                    LoadFinished ();
				}
			}

		}else{
            Debug.Log("No savegame found");
            //Online not succesful
            if (!localSuccess) {
                //Local not sucessful
                if (newGUID) {
                    GlobalVars.dm.StartNewGame();
                } else {
                    GlobalVars.dm.ResetAfterCoruption();
                }
                
            } else {
                //localloadded
                LoadFinished ();
            }
        }
	}



    void LoadServerData()
    {
        Debug.Log("Loading cloud save...");
        StartCoroutine (GlobalVars.com.LoadSavegame ());
    }

    public void OnCloudLoaded(bool success)
    {
        Debug.Log("save loaded: " + success);
        if (success) {
            //Aplly on cloud success
            GlobalVars.dm.data = GlobalVars.dm.cloudData;
            // A cloud save replaces the tutorial preferences as well as the game data.
            PlayerPrefs.SetInt ("tutorial", 0);
            PlayerPrefs.SetInt ("tutbtns", 2);

            LoadFinished ();
        } else {
            //cloud load unsuccesful
            if (!localSuccess) {
                GlobalVars.dm.ResetAfterCoruption ();
            } else {
                LoadFinished ();
            }
        }

        // Runs after both success and failure, clearing the force flag so that later checks do not
        // reload again.
        StartCoroutine(GlobalVars.com.DisableForceReload());
    }

    void LoadFinished()
    {
        if (GlobalVars.fl == null)
        {
            ScriptableObject.CreateInstance<FirstLoaded>();
        }
        GlobalVars.dm.AfterLoad();
        GlobalVars.dm.SaveData ();
        GlobalVars.dm.SaveData ("backup");
    }

	public void CheckForceLoad(JSonObject result){
		if (result != null && result.responseCode == 200000) {

			//Online succesful
			SaveStatus tempData = SaveStatus.CreateFromJSON(result.data);
			if (tempData.forceload) {
				Debug.Log ("Force Load");
                // Marking local as loaded makes a failed forced cloud load finish with the current
                // data instead of resetting it.
                localSuccess = true;
				LoadServerData ();
			}
		}
	}

}
