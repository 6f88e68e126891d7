/*
 * Works only on zombie countries: it cuts the chosen country's army1 to 70%, spawns a particle
 * effect at the country's first button and discards the card.
 */
using UnityEngine;

public class card32 : cardBase {

	public GameObject particlePrefab;
	GameObject currentFX;

	private CardManager saveCaller;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;

		GlobalVars.cm.ShowCountrySelection (1, this);
	}

	public override string GetDescription () {

		return Loca.GetString("cards.desc32");
	}

	public override string ValidTarget (int countryID) {
		if(dm.data.countryD[countryID].zombieCountry){
			return string.Empty;
		}

		return Loca.GetString("cards.error32");
	}

	public override void Select (int targetID) {
		dm.data.countryD [targetID].army1 = Mathf.RoundToInt (0.7f * dm.data.countryD [targetID].army1);
		currentFX = Instantiate(particlePrefab);
		currentFX.transform.position = dm.countries [targetID].buttons [0].transform.position;
				
		// Only when startArmyTurns is 0, the reduced army becomes startArmy1 with a floor of 30
		// (army1 40 drops to 28, stored as 30), and a start-army event is queued at the current
		// time.
		if (dm.data.countryD[targetID].startArmyTurns == 0) {
			dm.data.countryD [targetID].startArmy1 = dm.data.countryD [targetID].army1;
			if (dm.data.countryD [targetID].army1 < 30)
				dm.data.countryD [targetID].startArmy1 = 30;
			dm.data.countryD [targetID].startArmyTurns = 1;
			GlobalVars.eh.AddStartArmyEvent (targetID, System.DateTime.Now.Ticks);
		}

		saveCaller.DiscardCard ();
	}
}
