/*
 * Converts all command points into cash based on the current turn, then sets command points to 0;
 * it does nothing when there are no command points.
 */
using UnityEngine;

public class card9 : cardBase {
	public override void Activate (CardManager caller) {
		dm = GlobalVars.dm;

		if (dm.data.playerD.cmdPoints > 0) {
			int targetCash = Mathf.RoundToInt (16.4f * Mathf.Pow (GlobalVars.dm.data.playerD.turn, 1.88f) + 100);
			// Integer division floors to whole hundreds, at least 100: turn 10 gives
			// round(16.4·75.86+100) = 1344, so 1300 per command point and 3900 for 3.
			targetCash = Mathf.Max (targetCash / 100, 1);
			targetCash *= 100;
			targetCash *= pl.data.cmdPoints;

			int cash = Mathf.RoundToInt (pl.data.overallIncome * 0.75f * pl.data.cmdPoints);
			cash = targetCash;

			pl.ChangeCash (cash);

			pl.SetCmdPoints (0);

			caller.DiscardCard ();
		}
	}

	public override string GetDescription () {
		if (GameObject.Find ("Player") != null) {
			pl = GlobalVars.pl;

			int targetCash = Mathf.RoundToInt (16.4f * Mathf.Pow (GlobalVars.dm.data.playerD.turn, 1.88f) + 100);
			targetCash = Mathf.Max (targetCash / 100, 1);
			targetCash *= 100;
			targetCash *= pl.data.cmdPoints;

			int cash = Mathf.RoundToInt (pl.data.overallIncome * 0.75f * pl.data.cmdPoints);
			cash = targetCash;

			return Loca.GetString ("cards.desc9", cash.ToString("N0"));
		} else {
			return Loca.GetString ("cards.desc9b");
		}
	}
}
