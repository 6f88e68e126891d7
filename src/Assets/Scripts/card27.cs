/*
 * Raises the player's maximum command points by one and refreshes the player display before
 * discarding.
 */
using UnityEngine;

public class card27 : cardBase {

	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		dm.data.playerD.cmdMax++;
		GlobalVars.pl.RefreshDisplay();
		caller.DiscardCard();
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc27");
	}
}
