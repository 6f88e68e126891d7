/*
 * Shows one tooltip at a time, aligned horizontally to its anchor object, and hides it through the
 * click blocker's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolTips : MonoBehaviour {

	public GameObject[] tipObjs;
	public GameObject[] tipPositions;
	public GameObject blockClicks;

	private int saveID = 0;

	public void ShowTip (int id){
		tipObjs [id].SetActive (true);

		Vector3 newPosi = tipObjs [id].transform.position;
		// Only x is copied, so each tip keeps its own vertical position.
		newPosi.x = tipPositions [id].transform.position.x;
		tipObjs [id].transform.position = newPosi;
		// Only the last shown id is remembered; HideTip hides that one.
		saveID = id;
		blockClicks.GetComponent<CloseClick> ().BlockClicks (HideTip);
	}

	public void HideTip (){
		tipObjs [saveID].SetActive (false);
	}
}
