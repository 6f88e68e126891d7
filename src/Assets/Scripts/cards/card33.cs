/*
 * Combines card28 and card29: it gives or extends effect 7 by six hours and collects the chosen
 * country's card resource into the player's pool.
 */
using UnityEngine;

public class card33 : cardBase {

	private CardManager saveCaller;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;

		GlobalVars.cm.ShowCountrySelection (0, this);
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc33");
	}

	public override void Select (int targetID) {
		CountryEffect eff = new CountryEffect ();
		eff.id = 7;

		if (dm.countries [targetID].hasEffect (7)) {
			// 216,000,000,000 ticks of 100 ns are 21,600 seconds, six hours.
			dm.countries [targetID].getEffect (7).endTime += 216000000000;
		} else {
			eff.endTime = System.DateTime.Now.Ticks + 216000000000;
			dm.data.countryD [targetID].effects.Add (eff);
		}

		dm.countries [targetID].RefreshDisplay ();

		// There is no ValidTarget override, so a country with no resource simply adds 0.
		dm.data.playerD.cardResources [dm.data.countryD [targetID].cardType] += dm.data.countryD [targetID].cardResource;
		dm.data.countryD [targetID].cardResource = 0;

		GlobalVars.pl.RefreshDisplay ();

		saveCaller.DiscardCard ();
	}
}
