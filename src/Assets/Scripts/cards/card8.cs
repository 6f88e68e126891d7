/*
 * Works on a country with army1 above 0: it cuts the army to 30%, shows a nuke at the country,
 * raises every non-player country's relation by 0.05 and removes the nuke after two seconds.
 */
using UnityEngine;

public class card8 : cardBase {

	private CardManager saveCaller;
	public GameObject nukePrefab;
	private GameObject newNuke;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;

		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection (1, this);
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc8");
	}

	public override string ValidTarget (int countryID) {

		if(dm.data.countryD[countryID].army1 > 0){
			return string.Empty;
		}

		return Loca.GetString("cards.error8");
	}

	public override void Select (int targetID) {
		dm.data.countryD [targetID].army1 = Mathf.RoundToInt(0.3f * dm.data.countryD [targetID].army1);

		// As in the other army cards, the first hit stores the reduced army as startArmy1 with a
		// floor of 30 and queues a start-army event; army1 100 becomes 30 here.
		if (dm.data.countryD[targetID].startArmyTurns == 0) {
			dm.data.countryD [targetID].startArmy1 = dm.data.countryD [targetID].army1;
			if (dm.data.countryD [targetID].army1 < 30)
				dm.data.countryD [targetID].startArmy1 = 30;
			dm.data.countryD [targetID].startArmyTurns = 1;
			GlobalVars.eh.AddStartArmyEvent (targetID, System.DateTime.Now.Ticks);
		}

		newNuke = Instantiate(nukePrefab);
		newNuke.transform.position = dm.countries [targetID].buttons[0].transform.position;

		foreach (Country c in dm.countries) {
			if (c.data.playerCountry == false) {
				c.data.relation += 0.05f;
			}
			c.RefreshDisplay ();
		}

		saveCaller.DiscardCard ();

		Invoke ("KillNuke", 2.0f);
	}

	void KillNuke () {
		DestroyImmediate (newNuke);
	}
}
