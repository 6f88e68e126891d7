/*
 * Marks all three spy slots unavailable, replaces existing spy events with new ones for each slot,
 * and gives 40 of each card resource.
 */
using UnityEngine;

public class card7 : cardBase {
	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;
		pl = GlobalVars.pl;
		EventHandler eh = GlobalVars.eh;

		for (int i = 0; i < 3; i++) {
			dm.data.playerD.spyAvailable [i] = false;
		}

		eh.RemoveAllEvents ("spy");
		eh.AddSpyEvent (0, 28800);
		eh.AddSpyEvent (1, 28800);
		eh.AddSpyEvent (2, 28800);
		pl.RefreshSpyCDs ();

		pl.ChangeCardRes (0, 40);
		pl.ChangeCardRes (1, 40);
		pl.ChangeCardRes (2, 40);

		caller.DiscardCard ();
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc7");
	}
}
