/*
 * Targets a non-player country with troops. With a 25% chance the attempt fails and shows the
 * jailed object while raising relation; otherwise a particle burst plays and the country's army is
 * cut to 60%, arming a start-army event if none is pending.
 */
using UnityEngine;

public class card26 : cardBase {
	CardManager saveCaller;
	public GameObject jailed;
	public override void Activate(CardManager caller) {
		dm = GlobalVars.dm;
		saveCaller = caller;
		GlobalVars.cm.ShowCountrySelection(1, this);
	}

	public override string GetDescription() {
		return Loca.GetString("cards.desc26");
	}

	/// <summary>
	/// Called by CountrySelected as well as the target-type check; an empty string means the
	/// country is a valid target.
	/// </summary>
	public override string ValidTarget(int targetID) {
		if(dm.data.countryD[targetID].army1 > 0) {
			return string.Empty;
		}
		return Loca.GetString("cards.error26");
	}

	public override void Select(int targetID) {
		// The float Random.Range includes both ends, so the values from 0 to 0.25 give roughly a
		// one-in-four chance.
		if(Random.Range(0f, 1f) <= 0.25f) {
			// Relation rises by 0.3 each time this branch runs; there is no upper bound here.
			dm.countries[targetID].data.relation = dm.countries[targetID].data.relation + 0.3f;
			jailed.SetActive(true);
			dm.countries[targetID].RefreshDisplay();
		} else {
			ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
			ps.transform.position = dm.countries[targetID].buttons[0].transform.position;
			ps.Emit(30);
			// Worked example: 1000 troops becomes 600; 7 troops becomes 4.2, which rounds to 4.
			dm.countries[targetID].data.army1 = Mathf.RoundToInt(0.6f*dm.countries[targetID].data.army1);
			// startArmyTurns of 0 means no start-army tracking is running, so the reduced army is
			// recorded and the event is scheduled only once.
			if(dm.data.countryD[targetID].startArmyTurns == 0) {
				dm.data.countryD[targetID].startArmy1 = dm.data.countryD[targetID].army1;
				// The recorded start army is never below 30, even if the army is smaller.
				if(dm.data.countryD[targetID].army1 < 30) {
					dm.data.countryD[targetID].startArmy1 = 30;
				}
				dm.data.countryD[targetID].startArmyTurns = 1;
				GlobalVars.eh.AddStartArmyEvent(targetID, System.DateTime.Now.Ticks);
			}
		}
		
		saveCaller.DiscardCard();
	}
}
