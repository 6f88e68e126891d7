/*
 * Adds 1% of the player's total army to each player-owned country. The description runs the same
 * sum so that it can show the exact bonus before the card is played.
 */
using UnityEngine;

public class card22 : cardBase {

	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		// This is a long, so the total of many countries' armies does not overflow int.
		long sumArmy = 0;
		foreach(Country_Data countryData in dm.data.countryD) {
			if(countryData.playerCountry) {
				sumArmy = sumArmy + countryData.army1;
			}
		}
		// Worked example: a total of 12,345 gives 123.45, which rounds to 123 troops for each
		// player country.
		int bonusArmy = Mathf.RoundToInt(0.01f*sumArmy);
		
		foreach(Country c in dm.countries) {
			if(c.data.playerCountry) {
				c.data.army1+=bonusArmy;
				c.RefreshDisplay();
			}
		}
		caller.DiscardCard();
	}

	public override string GetDescription() {
		// No GameObject named "Player" means there is no game state to sum, so the generic text
		// without a number is shown.
		if(GameObject.Find("Player") != null) {
			dm = GlobalVars.dm;
			long sumArmy = 0;
			foreach(Country_Data countryData in dm.data.countryD) {
				if(countryData.playerCountry) {
					sumArmy = sumArmy + countryData.army1;
				}
			}
			int bonusArmy = Mathf.RoundToInt(0.01f*sumArmy);
			return Loca.GetString("cards.desc22", bonusArmy.ToString("N0"));
		} else {
			return Loca.GetString("cards.desc22b");
		}
	}
}
