/*
 * Puts a random quest id from 9 to 12 into the first empty (-1) quest slot; if no slot is empty,
 * nothing happens and the card is not discarded.
 */
using UnityEngine;

public class card36 : cardBase {
	public override void Activate (CardManager caller) {

		for (int i = 0; i < 3; i++) {
			if (GlobalVars.dm.data.playerD.currentQuests [i] == -1) {
				GlobalVars.dm.data.playerD.currentQuests [i] = Random.Range(9,13);
				GlobalVars.qm.RefreshButtons ();
				caller.DiscardCard ();
				return;
			}
		}
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc36");
	}
}
