/*
 * Doubles the remaining time of every active effect on every country.
 */
using UnityEngine;

public class card17 : cardBase {

	public override void Activate(CardManager caller) {		
		dm = GlobalVars.dm;
		foreach(Country_Data c in dm.data.countryD) {
			foreach(CountryEffect ef in c.effects) {
				// Worked example: an effect with 1 hour left ends 2 hours from now. An already
				// expired effect is pushed further into the past.
				long dur = 2*(ef.endTime - System.DateTime.Now.Ticks);
				ef.endTime = System.DateTime.Now.Ticks + dur;
			}
		}
		caller.DiscardCard();
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc17");
	}
}
