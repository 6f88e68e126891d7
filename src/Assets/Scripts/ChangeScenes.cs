/*
 * Switches scenes, saving game data first; the switch to the main scene also destroys the Data
 * object, GlobalVars.fl and pm's object before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeScenes : MonoBehaviour {

	void Start () {
		
	}
	
	public void LoadXDeckbuilder () {
		GlobalVars.dm.SaveData ();
		SceneManager.LoadScene("deckbuilder");
	}

	public void LoadXMainscene () {
		GlobalVars.dm.SaveData ();
		DestroyImmediate (GameObject.Find ("Data"));
		DestroyImmediate (GlobalVars.fl);
		DestroyImmediate (GlobalVars.pm.gameObject);
		SceneManager.LoadScene ("main");
	}
}
