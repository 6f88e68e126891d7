/*
 * Starts Country.ReduceZombies with 60% of the chosen country's infection, run as a coroutine on
 * this card, then discards the card.
 */
using UnityEngine;

public class card31 : cardBase {

	private CardManager saveCaller;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;

		GlobalVars.cm.ShowCountrySelection (1, this);
	}

	public override string GetDescription () {

		return Loca.GetString("cards.desc31");
	}

	public override string ValidTarget (int countryID) {
		// Valid only for countries with some infection that are not yet zombie countries.
		if(dm.data.countryD[countryID].infection > 0f && dm.data.countryD[countryID].zombieCountry == false){
			return string.Empty;
		}

		return Loca.GetString("cards.error31");
	}

	public override void Select (int targetID) {

		StartCoroutine(dm.countries[targetID].ReduceZombies(dm.countries[targetID].data.infection * 0.6f));

		saveCaller.DiscardCard ();
	}
}
