/*
 * Raises enlistPlayed by one and discards the card; the description shows 2 plus that count.
 */
using UnityEngine;

public class card38 : cardBase {
	public override void Activate (CardManager caller) {
		GlobalVars.dm.data.cardD.enlistPlayed++;

		caller.DiscardCard ();
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc38", (2+GlobalVars.dm.data.cardD.enlistPlayed).ToString());
	}
}
