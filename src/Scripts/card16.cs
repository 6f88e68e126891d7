/*
 * Applies country effect 4 to a non-player country (target type 1) for four hours, or adds four
 * hours to an active one, then refreshes the displays.
 */
using UnityEngine;

public class card16 : cardBase {
	CardManager saveCaller;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection(1, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc16");
	}

	public override void Select(int targetID) {
		CountryEffect ef = new CountryEffect();
		ef.id = 4;
		if(dm.countries[targetID].hasEffect(4)) {
			// 4·60·60·10,000·1,000 ticks equals four hours.
			dm.countries[targetID].getEffect(4).endTime = dm.countries[targetID].getEffect(4).endTime + 4L*60L*60L*10000L*1000L;
		} else {
			ef.endTime = System.DateTime.Now.Ticks + 4L*60L*60L*10000L*1000L;
			dm.data.countryD[targetID].effects.Add(ef);
		}
		dm.countries[targetID].RefreshDisplay();
		pl = GlobalVars.pl;
		pl.RefreshDisplay();
		saveCaller.DiscardCard();
	}
}
