/*
 * Gives two command points for each non-player country whose relation has reached the nemesis
 * threshold. The description shows the same count.
 */
using UnityEngine;

public class card18 : cardBase {

	public override void Activate(CardManager caller) {		
		dm = GlobalVars.dm;
		pl = GlobalVars.pl;
		int bonus = 0;
		foreach(Country_Data c in dm.data.countryD) {
			if(c.relation >= GlobalVars.rel_nemesis && !c.playerCountry) {
				bonus++;
			}
		}
		// With no such country, nothing is granted and the card is not discarded, so it stays in
		// the hand.
		if(bonus > 0) {
			// Worked example: three nemesis countries give 6 command points.
			pl.ChangeCmdPoints(2*bonus);
			caller.DiscardCard();
		}
	}

	public override string GetDescription() {
		
		if(GameObject.Find("Player") != null) {
			dm = GlobalVars.dm;
			int bonus = 0;
			foreach(Country_Data c in dm.data.countryD) {
				if(c.relation >= GlobalVars.rel_nemesis && !c.playerCountry) {
					bonus++;
				}
			}
			return Loca.GetString("cards.desc18", (2*bonus).ToString("N0"));
		} else {
			return Loca.GetString("cards.desc18b");
		}
	}
}
