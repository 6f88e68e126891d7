/*
 * Splits country 1's combined army between army2 and army1 according to a slider fraction and
 * refreshes that country's display.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class SplitArmies : MonoBehaviour {

	private Vector3 savePosition;
	private long currentAmount;
	private DataManager dm;

	void Start () {
		dm = GlobalVars.dm;
	}

	public void OnSlidrChange(float percentage){

		int countryID = 1;

		long currentArmy = dm.countries [countryID].data.army2 + dm.countries [countryID].data.army1;

		// The floor goes to army2 and the remainder to army1, so the total is kept; 1000 at 0.333
		// gives 333 and 667.
		currentAmount = Mathf.FloorToInt (currentArmy * percentage);

		dm.countries [countryID].data.army2 = currentAmount;
		dm.countries [countryID].data.army1 = currentArmy - currentAmount;

		dm.countries [countryID].RefreshDisplay ();

	}
}
