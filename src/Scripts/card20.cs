using UnityEngine;

public class card20 : cardBase {

	public override void Activate(CardManager caller) {		
		pl = GlobalVars.pl;
		pl.ChangeCmdPoints(2);
		CardManager cm = pl.gameObject.GetComponent<CardManager>();
		cm.CreateRandomCard();
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc20");
	}
}
