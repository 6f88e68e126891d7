/*
 * Moves a chosen country's stored card resource into the player's pool for that country's card
 * type, then discards the card.
 */
using UnityEngine;

public class card29 : cardBase {

	private CardManager saveCaller;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;

		GlobalVars.cm.ShowCountrySelection (1, this);
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc29");
	}

	public override string ValidTarget (int countryID) {
		// Only countries with resource left are valid; otherwise the localized error text is
		// returned.
		if(dm.data.countryD[countryID].cardResource > 0 ){
			return string.Empty;
		}

		return Loca.GetString("cards.error29");
	}

	public override void Select (int targetID) {
		dm.data.playerD.cardResources [dm.data.countryD [targetID].cardType] += dm.data.countryD [targetID].cardResource;
		// Zeroed after the transfer so the same resource cannot be collected twice.
		dm.data.countryD [targetID].cardResource = 0;

		GlobalVars.pl.RefreshDisplay ();

		saveCaller.DiscardCard ();
	}
}
