/*
 * Targets a non-player country whose relation is above zero and resets that relation to exactly 0.
 */
using UnityEngine;

public class card10 : cardBase {
	CardManager saveCaller;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection(1, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc10");
	}

	public override string ValidTarget(int countryID) {
		// A relation of 0 or below is rejected, so the card only ever lowers a relation to 0.
		if(dm.data.countryD[countryID].relation > 0f) {
			return string.Empty;
		}
		return Loca.GetString("cards.error10");
	}

	public override void Select(int targetID) {
		dm.data.countryD[targetID].relation = 0.0f;
		dm.countries[targetID].RefreshDisplay();
		saveCaller.DiscardCard();
	}
}
