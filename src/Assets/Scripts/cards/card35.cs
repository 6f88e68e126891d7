/*
 * Redistributes the player's three card resources equally, after discarding the card.
 */
using UnityEngine;

public class card35 : cardBase {
	public override void Activate (CardManager caller) {
		pl = GlobalVars.pl;

		caller.DiscardCard ();

		int overallRes = pl.data.cardResources [0] + pl.data.cardResources [1] + pl.data.cardResources [2];
		// Rounding up can add resources: a total of 10 gives ceil(3.33) = 4 per type, 12 overall.
		int resPerType = Mathf.CeilToInt (overallRes / 3f);

		pl.data.cardResources [0] = resPerType;
		pl.data.cardResources [1] = resPerType;
		pl.data.cardResources [2] = resPerType;

		pl.RefreshDisplay ();
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc35");
	}
}
