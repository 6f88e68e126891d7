/*
 * Lets the player pick one of their own countries (target type 0) and applies country effect 5 for
 * four hours, or extends it by four hours if it is already active.
 */
using UnityEngine;

public class card24 : cardBase {
	CardManager saveCaller;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		// Select runs later, from ConfirmApplyCard, so the caller is stored here for the discard
		// at the end.
		GlobalVars.cm.ShowCountrySelection(0, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc24");
	}

	public override void Select(int targetID) {
		CountryEffect ef = new CountryEffect();
		ef.id = 5;
		if(dm.countries[targetID].hasEffect(5)) {
			// DateTime ticks are 100 ns, so 4·60·60·10,000·1,000 ticks is four hours added to the
			// existing end time.
			dm.countries[targetID].getEffect(5).endTime = dm.countries[targetID].getEffect(5).endTime + 4L*60L*60L*10000L*1000L;
		} else {
			// A new effect object is only stored when the country has none with this id, so
			// effects never appear twice.
			ef.endTime = System.DateTime.Now.Ticks + 4L*60L*60L*10000L*1000L;
			dm.data.countryD[targetID].effects.Add(ef);
		}
		dm.countries[targetID].RefreshDisplay();
		saveCaller.DiscardCard();
	}
}
