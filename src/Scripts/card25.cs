/*
 * Refills command points to the maximum in exchange for wiping all three card resources.
 */
using UnityEngine;

public class card25 : cardBase {

	public override void Activate(CardManager caller) {	
		dm = GlobalVars.dm;
		// When command points are already at the maximum, nothing happens and the card stays in
		// the hand.
		if(dm.data.playerD.cmdPoints < dm.data.playerD.cmdMax) {
			// The discard runs first, so the card's resource cost is taken before the three
			// resources are set to zero.
			caller.DiscardCard();
			dm.data.playerD.cardResources[0] = 0;
			dm.data.playerD.cardResources[1] = 0;
			dm.data.playerD.cardResources[2] = 0;
			GlobalVars.pl.SetCmdPoints(dm.data.playerD.cmdMax);
			GlobalVars.pl.RefreshDisplay();
		}
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc25");
	}
}
