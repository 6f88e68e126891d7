/*
 * Works only on countries with a pending build event; selecting one moves that event's timestamp
 * to now and re-sorts the event list.
 */
using UnityEngine;

public class card6 : cardBase {
	private CardManager saveCaller;

	public override void Activate (CardManager caller) {

		dm = GlobalVars.dm;
		saveCaller = caller;

		GlobalVars.cm.ShowCountrySelection (0, this);
	}

	public override string GetDescription () {

		return Loca.GetString ("cards.desc6");
	}

	public override string ValidTarget (int countryID) {
		BuildEvent e = GlobalVars.eh.GetBuildEventByCountry (countryID);

		if(e != null){
			return string.Empty;
		}

		return Loca.GetString ("cards.error6");
	}

	public override void Select (int targetID) {
		BuildEvent e = GlobalVars.eh.GetBuildEventByCountry (targetID);

		e.timeStamp = System.DateTime.Now.Ticks;
		// Sorting follows the timestamp change so the event order reflects the new time.
		GlobalVars.eh.SortEvents ();

		saveCaller.DiscardCard ();
	}
}
