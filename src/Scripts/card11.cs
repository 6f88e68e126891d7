/*
 * Targets one of the player's own countries that has troops and raises its army by 15%.
 */
using UnityEngine;

public class card11 : cardBase {
	CardManager saveCaller;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection(0, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc11");
	}

	public override string ValidTarget(int countryID) {
		// Zero troops is rejected, since 15% of zero would change nothing.
		if(dm.data.countryD[countryID].army1 > 0) {
			return string.Empty;
		}
		return Loca.GetString("cards.error11");
	}

	public override void Select(int targetID) {
		// Worked example: 1000 becomes 1150; 10 becomes 11.5, which rounds to 12.
		dm.data.countryD[targetID].army1 = Mathf.RoundToInt(1.15f*dm.data.countryD[targetID].army1);
		dm.countries[targetID].RefreshDisplay();
		saveCaller.DiscardCard();
	}
}
