/*
 * Strikes three random non-player countries: Activate picks the targets and starts DoDamage, which
 * blocks input and, for each target, shows an explosion, cuts army1 to 70%, centres the camera and
 * waits a second, then restores input and discards the card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class card30 : cardBase {

	public GameObject explPrefab;
	int[] targetIDs;
	CardManager savedCaller;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;

		savedCaller = caller;

		targetIDs = new int[3];

		// The same country can be picked more than once, and is then hit again.
		for (int i = 0; i < 3; i++) {
			targetIDs [i] = Random.Range (0, dm.countries.Length);

			while (dm.countries [targetIDs [i]].data.playerCountry) {
				targetIDs [i] = Random.Range (0, dm.countries.Length);
			}
		}

		StartCoroutine (DoDamage ());
	}

	IEnumerator DoDamage () {

		yield return new WaitForSeconds (0.2f);

		Camera.main.GetComponent<ZoomMap> ().enabl = false;
		GlobalVars.pl.blockClicks.GetComponent<CloseClick> ().BlockClicks (null);

		for (int i = 0; i < 3; i++) {
			GameObject newExpl = Instantiate (explPrefab);
			newExpl.transform.position = dm.countries [targetIDs [i]].buttons [0].transform.position;
			dm.data.countryD [targetIDs [i]].army1 = Mathf.RoundToInt (0.7f * dm.data.countryD [targetIDs [i]].army1);
		
			// The first hit on a country records its reduced army as startArmy1, at least 30
			// (army1 20 becomes 14, stored as 30), and queues a start-army event.
			if (dm.data.countryD[targetIDs[i]].startArmyTurns == 0) {
				dm.data.countryD [targetIDs [i]].startArmy1 = dm.data.countryD [targetIDs [i]].army1;
				if (dm.data.countryD [targetIDs [i]].army1 < 30)
					dm.data.countryD [targetIDs [i]].startArmy1 = 30;
				dm.data.countryD [targetIDs [i]].startArmyTurns = 1;
				GlobalVars.eh.AddStartArmyEvent (targetIDs [i], System.DateTime.Now.Ticks);
			}
				
			Camera.main.transform.position = new Vector3 (dm.countries [targetIDs [i]].buttons [0].transform.position.x, dm.countries [targetIDs [i]].buttons [0].transform.position.y, Camera.main.transform.position.z);

			yield return new WaitForSeconds (1f);

			DestroyImmediate (newExpl);
		}

		Camera.main.GetComponent<ZoomMap> ().enabl = true;
		// Hidden directly rather than through CloseClick.Close, since no callback was registered
		// there.
		GlobalVars.pl.blockClicks.SetActive (false);
		GlobalVars.eh.popupOpen = false;

		savedCaller.DiscardCard ();
	}

	public override string GetDescription () {

		return Loca.GetString("cards.desc30");
	}
}
