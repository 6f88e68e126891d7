/*
 * Lowers every country's relation by 0.06, clamped at 0 (0.04 becomes 0), refreshes each display,
 * then discards the card.
 */
using UnityEngine;

public class card3 : cardBase {

	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;

		foreach (Country c in dm.countries) {
			c.data.relation -= 0.06f;
			if (c.data.relation < 0f)
				c.data.relation = 0f;

			c.RefreshDisplay ();
		}

		caller.DiscardCard ();
	}

	public override string GetDescription () {

		return Loca.GetString("cards.desc3");
	}
}
