/*
 * Applies country effect 1 to one of the player's own countries for 24 hours. If the effect is
 * already active, another 24 hours are added to its end time instead.
 */
using UnityEngine;

public class card12 : cardBase {
	CardManager saveCaller;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection(0, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc12");
	}

	public override void Select(int targetID) {
		CountryEffect ef = new CountryEffect();
		ef.id = 1;
		if(dm.countries[targetID].hasEffect(1)) {
			// DateTime ticks are 100 ns, so 24·60·60·10,000·1,000 ticks is exactly one day.
			dm.countries[targetID].getEffect(1).endTime = dm.countries[targetID].getEffect(1).endTime + 24L*60L*60L*10000L*1000L;
		} else {
			ef.endTime = System.DateTime.Now.Ticks + 24L*60L*60L*10000L*1000L;
			dm.data.countryD[targetID].effects.Add(ef);
		}
		dm.countries[targetID].RefreshDisplay();
		dm.countries[targetID].RefreshDisplay();
		saveCaller.DiscardCard();
	}
}
