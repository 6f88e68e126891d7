/*
 * Gives the chosen country effect 6 for two hours, or lengthens an existing one by two hours, then
 * refreshes the country and discards the card.
 */
using UnityEngine;

public class card28 : cardBase {

	private CardManager saveCaller;

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;

		GlobalVars.cm.ShowCountrySelection (0, this);
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc28");
	}

	public override void Select (int targetID) {
		CountryEffect eff = new CountryEffect ();
		eff.id = 6;

		if (dm.countries [targetID].hasEffect (6)) {
			// 72,000,000,000 ticks of 100 ns each are 7,200 seconds, so two hours.
			dm.countries [targetID].getEffect (6).endTime += 72000000000;
		} else {
			eff.endTime = System.DateTime.Now.Ticks + 72000000000;
			dm.data.countryD [targetID].effects.Add (eff);
		}

		dm.countries [targetID].RefreshDisplay ();

		saveCaller.DiscardCard ();
	}
}
