/*
 * Applies country effect 0 to an own country for 12 hours, or adds 12 hours to an active one, then
 * refreshes both the country and player displays.
 */
using UnityEngine;

public class card14 : cardBase {
	CardManager saveCaller;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection(0, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc14");
	}

	public override void Select(int targetID) {
		CountryEffect ef = new CountryEffect();
		ef.id = 0;
		if(dm.countries[targetID].hasEffect(0)) {
			// Using 5,000 instead of 10,000 ticks per millisecond halves the day:
			// 24·60·60·5,000·1,000 ticks is 12 hours.
			dm.countries[targetID].getEffect(0).endTime = dm.countries[targetID].getEffect(0).endTime + 24L*60L*60L*5000L*1000L;
		} else {
			ef.endTime = System.DateTime.Now.Ticks + 24L*60L*60L*5000L*1000L;
			dm.data.countryD[targetID].effects.Add(ef);
		}
		dm.countries[targetID].RefreshDisplay();
		pl = GlobalVars.pl;
		pl.RefreshDisplay();
		saveCaller.DiscardCard();
	}
}
