/*
 * Grants 10 units of card resource 2 for each card played so far, counting at most 30 cards.
 */
using UnityEngine;

public class card19 : cardBase {

	public override void Activate(CardManager caller) {		
		dm = GlobalVars.dm;
		pl = GlobalVars.pl;
		// When no card has been played yet, the card does nothing and stays in the hand.
		if(dm.data.cardD.cardsPlayed > 0) {
			// Worked example: 45 cards played is capped to 30, which gives 300 resources.
			int bonus = Mathf.Min(dm.data.cardD.cardsPlayed, 30);
			pl.ChangeCardRes(2, 10*bonus);
			caller.DiscardCard();
		}
		
	}

	public override string GetDescription() {
		if(GameObject.Find("Player") != null) {
			dm = GlobalVars.dm;
			int bonus = Mathf.Min(dm.data.cardD.cardsPlayed, 30);
			return Loca.GetString("cards.desc19", (bonus*10).ToString("N0"));
		} else {
			return Loca.GetString("cards.desc19b");
		}
	}
}
