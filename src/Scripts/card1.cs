/*
 * Makes all three spy slots available again, clears pending "spy" events and refreshes the spy
 * cooldown display.
 */
using UnityEngine;

public class card1 : cardBase {

	public override void Activate(CardManager caller) {		
		dm = GlobalVars.dm;
		pl = GlobalVars.pl;
		for(int i = 0; i < 3; i++) {
			dm.data.playerD.spyAvailable[i] = true;
		}
		// The events are removed so that no pending cooldown event fires later and changes these
		// slots.
		GlobalVars.eh.RemoveAllEvents("spy");
		pl.RefreshSpyCDs();
		caller.DiscardCard();
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc1");
	}

}
