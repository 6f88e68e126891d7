/*
 * Grants the player 3 command points, refreshes the player display and discards the card.
 */
using UnityEngine;

public class card34 : cardBase {
	public override void Activate (CardManager caller) {
		pl = GlobalVars.pl;

		pl.ChangeCmdPoints (3);
		pl.RefreshDisplay ();

		caller.DiscardCard ();
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc34");
	}
}
