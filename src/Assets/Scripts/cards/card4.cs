/*
 * Spies on every country: the spy level rises and spiedArmy becomes army1+army2 times a random
 * factor.
 */
using UnityEngine;

public class card4 : cardBase {
	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;

		foreach (Country c in dm.countries) {
			c.data.spyLevel++;
			c.data.lastSpied = System.DateTime.Now.Ticks;

			// The range is 1 ± 0.8/level^1.5: level 1 gives 0.2–1.8, level 4 gives 0.9–1.1.
			float randomness = Random.Range (1 - 0.8f / Mathf.Pow (c.data.spyLevel, 1.5f), 1 + 0.8f / Mathf.Pow (c.data.spyLevel, 1.5f));

			c.data.spiedArmy = Mathf.RoundToInt((c.data.army1 + c.data.army2) * randomness);

			c.RefreshDisplay ();
		}

		caller.DiscardCard ();
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc4");
	}
}
