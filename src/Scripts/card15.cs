/*
 * Applies country effect 3 to an own country for one hour, or extends an active one by an hour,
 * then refreshes the country and player displays.
 */
using UnityEngine;

public class card15 : cardBase {
	CardManager saveCaller;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection(0, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc15");
	}

	public override void Select(int targetID) {
		CountryEffect ef = new CountryEffect();
		ef.id = 3;
		if(dm.countries[targetID].hasEffect(3)) {
			// 60·60·10,000·1,000 ticks is one hour of 100 ns DateTime ticks.
			dm.countries[targetID].getEffect(3).endTime = dm.countries[targetID].getEffect(3).endTime + 60L*60L*10000L*1000L;
		} else {
			ef.endTime = System.DateTime.Now.Ticks + 60L*60L*10000L*1000L;
			dm.data.countryD[targetID].effects.Add(ef);
		}
		dm.countries[targetID].RefreshDisplay();
		pl = GlobalVars.pl;
		pl.RefreshDisplay();
		saveCaller.DiscardCard();
	}
}
