/*
 * Grants two command points and replaces itself with a random eligible card in the same slot
 * instead of discarding.
 */
using UnityEngine;

public class card20 : cardBase {

	public override void Activate(CardManager caller) {		
		pl = GlobalVars.pl;
		pl.ChangeCmdPoints(2);
		// CreateRandomCard charges this card's cost and destroys it, so DiscardCard is not called
		// here.
		pl.gameObject.GetComponent<CardManager>().CreateRandomCard();
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc20");
	}
}
