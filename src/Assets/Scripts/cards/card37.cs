/*
 * Counts plays: the first two only raise subversionPlayed; once it reaches 2, the next play asks
 * for a target, which loses its army and becomes a player country, and the counter resets.
 */
using UnityEngine;

public class card37 : cardBase {
	private CardManager saveCaller;

	public override void Activate (CardManager caller) {
		if (GlobalVars.dm.data.cardD.subversionPlayed < 2) {
			GlobalVars.dm.data.cardD.subversionPlayed++;
			caller.DiscardCard ();
		} else {
			saveCaller = caller;
			GlobalVars.cm.ShowCountrySelection (1, this);
		}
	}

	public override void Select (int targetID) {
		GlobalVars.dm.data.countryD [targetID].army1 = 0;
		GlobalVars.dm.data.countryD [targetID].playerCountry = true;
		GlobalVars.dm.countries [targetID].RefreshDisplay ();
		GlobalVars.dm.data.cardD.subversionPlayed = 0;

		saveCaller.DiscardCard ();
	}

	public override string GetDescription () {
		if (GlobalVars.dm.data.cardD.subversionPlayed == 2) {
			return Loca.GetString ("cards.desc37b");
		} else {
			// Shows the plays left: counter 0 gives 3, counter 1 gives 2.
			return Loca.GetString ("cards.desc37", (3 - GlobalVars.dm.data.cardD.subversionPlayed).ToString ());
		}
	}
}
