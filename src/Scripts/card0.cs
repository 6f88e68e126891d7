/*
 * Grants cash equal to three times the player's overall income, and the description shows that
 * amount when a player exists.
 */
using UnityEngine;

public class card0 : cardBase {

	public override void Activate(CardManager caller) {	
		pl = GlobalVars.pl;
		pl.ChangeCash(pl.data.overallIncome * 3);
		caller.DiscardCard();
	}

	public override string GetDescription() {
		// Without a "Player" GameObject there is no income to read, so the generic text without a
		// number is shown.
		if(GameObject.Find("Player") != null) {
			pl = GlobalVars.pl;
			return Loca.GetString("cards.desc0", (pl.data.overallIncome*3).ToString("N0"));
		} else {
			return Loca.GetString("cards.desc0b");
		}
	}

}
