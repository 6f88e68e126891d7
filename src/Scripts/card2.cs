/*
 * Counts toward quest 13 and grants two command points before discarding.
 */
using UnityEngine;

public class card2 : cardBase {

	public override void Activate(CardManager caller) {		
		GlobalVars.qm.FullfilQuest(13);
		pl = GlobalVars.pl;
		pl.ChangeCmdPoints(2);
		pl.RefreshDisplay();
		caller.DiscardCard();
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc2");
	}
}
