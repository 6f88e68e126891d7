/*
 * Adds a command point and cash of 10% of income per won country: 3 countries and income 500 give
 * 150.
 */
using UnityEngine;

public class card39 : cardBase {
	public override void Activate (CardManager caller) {
		GlobalVars.pl.ChangeCmdPoints (1);
		int cash = Mathf.RoundToInt(0.1f * GlobalVars.dm.CountCountriesWon () * GlobalVars.dm.data.playerD.overallIncome);
		GlobalVars.pl.ChangeCash (cash);

		caller.DiscardCard ();
	}

	public override string GetDescription () {
		// Without a Player object the alternate text is shown.
		if (GameObject.Find ("Player") == null) {
			return Loca.GetString ("cards.desc39b");
		} else {
			return Loca.GetString ("cards.desc39", (10*GlobalVars.dm.CountCountriesWon()).ToString());
		}
	}
}
