/*
 * Adds a "cthulhu" base event, gives every non-player country a random army boost, and then has
 * the CardManager swap this card out of the deck instead of discarding it normally.
 */
using UnityEngine;

public class card21 : cardBase {

	public override void Activate(CardManager caller) {	
		GlobalVars.eh.AddBaseEvent("cthulhu", System.DateTime.Now.Ticks, 3600*1);
		foreach(Country c in GlobalVars.dm.countries) {
			if(!c.data.playerCountry) {
				// Unity's int Random.Range excludes the maximum, so each country gains 200 to 4999
				// troops.
				c.data.army1+= Random.Range(200, 5000);
			}
		}
		// Charges the cost, removes this card and replaces every deck entry with id 21, so it is
		// not followed by DiscardCard.
		caller.ReplaceCthulhuInDeck();
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc21");
	}
}
