/*
 * Runs the map's country panel and the choice of the start country. ChooseStartCountry colours the
 * country and waits on a confirmation dialog; StartCountryAnswered either commits the choice or
 * undoes the colour. OpenCountry sets openID, disables map zoom and hands HidePanel to CloseClick.
 * CloseCountry closes through that same CloseClick, so zoom and openID are restored in one place.
 * While a panel is open, Update redraws it every second so the countdowns advance. Spy, BuyCMD and
 * Build act on the open country and then redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ManageCountry : MonoBehaviour {

	public Country[] countries;

	public GameObject countryPanel;
	public Text nameTxt, armyTxt, relationTxt, incomeTxt, perksTxt, effectsTxt, buildTxt;
	public Button spyBtn, buyCmdBtn;
	public Button[] buildBtns;
	public GameObject confirmPrefab;

	DataManager dm;
	bool blocked;
	Vector3 dragStart;
	/// <summary>
	/// -1 means no panel is open; Build, Spy and RefreshPanel index countries with it, so they must
	/// only run while a panel is open.
	/// </summary>
	int openID = -1;
	int startChoice;
	GameObject confirmation;
	/// <summary>
	/// Seconds left until Update's next redraw.
	/// </summary>
	float tick = 1f;

	void Awake () {
		GlobalVars.mc = this;
	}

	void Start () {
		dm = GlobalVars.dm;
	}

	public void BlockCountry (bool block) {
		blocked = block;
	}

	// a press on the map: OpenCountry only answers taps that did not pan the map
	public void StartDrag () {
		dragStart = Input.mousePosition;
	}

	public void ChooseStartCountry (int countryID) {
		// Further taps are ignored while a dialog is up, so only one confirmation exists at a
		// time.
		if (confirmation != null)
			return;
		startChoice = countryID;
		countries [countryID].GetComponent<Image> ().color = GlobalVars.playerColor;
		confirmation = Instantiate (confirmPrefab);
		confirmation.GetComponent<ConfirmationDialog> ().Init (StartCountryAnswered);
		confirmation.transform.SetParent (transform, false);
	}

	void StartCountryAnswered (bool confirmed) {
		if (confirmed) {
			Debug.Log ("Start country: " + startChoice);
			dm.data.playerD.startCountryID = startChoice;
			dm.data.countryD [startChoice].playerCountry = true;
			dm.InitStartCountry ();
			foreach (Country c in countries) {
				c.RefreshDisplay ();
			}
			GlobalVars.pl.RefreshDisplay ();
		} else {
			// Declined: ResetDisplay undoes the player colour that ChooseStartCountry applied.
			countries [startChoice].ResetDisplay ();
		}
	}

	public void OpenCountry (int countryID) {
		// The pan tolerance shrinks as the screen widens: 16000 / 1600 px gives 10 px, and 800 px
		// gives 20 px. A press that moved farther than that since StartDrag counts as a pan.
		if (blocked || Vector3.Distance (Input.mousePosition, dragStart) > 16000f / Screen.width)
			return;
		openID = countryID;
		Camera.main.GetComponent<ZoomMap> ().enabl = false;
		// Closing through CloseClick always ends in HidePanel, which re-enables zoom and clears
		// openID.
		GlobalVars.pl.blockClicks.GetComponent<CloseClick> ().BlockClicks (new CloseClick.Closed (HidePanel));
		ScriptableObject.CreateInstance<SoundPlayer> ().Init ("open", true);
		countryPanel.SetActive (true);
		RefreshPanel ();
	}

	public void CloseCountry () {
		GlobalVars.pl.blockClicks.GetComponent<CloseClick> ().Close ();
	}

	void HidePanel () {
		Camera.main.GetComponent<ZoomMap> ().enabl = true;
		countryPanel.SetActive (false);
		openID = -1;
	}

	public void Spy () {
		GlobalVars.ma.SpyCountry (openID);
		RefreshPanel ();
	}

	public void BuyCMD () {
		GlobalVars.pl.BuyCMD ();
		RefreshPanel ();
	}

	long BuildCost (Country c, int unitID) {
		// Cost rises with the building level as cost^(1 + 0.1 × level); for example, base 100 at
		// level 2 gives 100^1.2 ≈ 251.
		return Mathf.RoundToInt (Mathf.Pow (dm.unitTypes [unitID].cost, 1f + 0.1f * c.data.buildingLevels [unitID]));
	}

	// the next unit type opens when three of the one before are built
	bool Unlocked (Country c, int unitID) {
		return unitID == 0 || c.data.buildingLevels [unitID - 1] >= 3;
	}

	public void Build (int unitID) {
		Country c = countries [openID];
		long cost = BuildCost (c, unitID);
		// Each condition must hold: own country, unlocked type, enough cash and no build already
		// running there. If any fails, the tap does nothing, so a country builds one unit at a
		// time.
		if (c.data.playerCountry && Unlocked (c, unitID) && dm.data.playerD.cash >= cost && GlobalVars.eh.GetBuildEventByCountry (openID) == null) {
			GlobalVars.pl.ChangeCash (-cost);
			GlobalVars.eh.AddBuildEvent (openID, unitID, dm.unitTypes [unitID].buildTime);
			Debug.Log ("Build " + unitID + " in " + openID + " for " + cost);
			dm.SaveData ();
			RefreshPanel ();
		}
	}

	void RefreshPanel () {
		Country c = countries [openID];
		c.CheckEffects ();
		nameTxt.text = Loca.GetString (c.countryName);
		if (c.data.playerCountry) {
			armyTxt.text = Loca.GetString ("country.army", c.data.army1.ToString ("N0"));
			relationTxt.text = Loca.GetString ("relation.own");
		} else {
			if (c.data.spyLevel > 0)
				armyTxt.text = Loca.GetString ("country.spied", c.data.spiedArmy.ToString ("N0"));
			else
				armyTxt.text = Loca.GetString ("country.notspied");
			relationTxt.text = Loca.GetString ("relation." + c.RelationLevel ());
		}
		if (c.data.zombieCountry)
			relationTxt.text = Loca.GetString ("relation.zombie");
		else if (c.data.infection > 0f)
			relationTxt.text += "\n" + Loca.GetString ("country.infection", Mathf.RoundToInt (100f * c.data.infection).ToString ());
		// Effect 1 raises the shown income by a quarter: 1000 shows as 1250.
		float factor = c.hasEffect (1) ? 1.25f : 1f;
		incomeTxt.text = Loca.GetString ("country.income", Mathf.RoundToInt (c.data.income * factor).ToString ("N0"));

		perksTxt.text = string.Empty;
		foreach (int p in c.perks) {
			perksTxt.text += Loca.GetString ("perk." + p) + "\n";
		}
		effectsTxt.text = string.Empty;
		foreach (CountryEffect ef in c.data.effects) {
			// Converts the remaining DateTime ticks to whole seconds, at 10,000,000 ticks per
			// second.
			int left = (int)((ef.endTime - DateTime.Now.Ticks) / TimeSpan.TicksPerSecond);
			effectsTxt.text += Loca.GetString ("effect." + ef.id, Utility.FormatSeconds (left)) + "\n";
		}

		spyBtn.gameObject.SetActive (!c.data.playerCountry);
		spyBtn.interactable = GlobalVars.pl.SpiesAvailable () > 0;

		// A CMD costs 80% of overall income: 5000 gives 4000.
		long cmdCost = Mathf.RoundToInt (dm.data.playerD.overallIncome * 0.8f);
		buyCmdBtn.GetComponentInChildren<Text> ().text = Loca.GetString ("country.buycmd", cmdCost.ToString ("N0"));
		buyCmdBtn.interactable = dm.data.playerD.cash >= cmdCost;

		BuildEvent running = GlobalVars.eh.GetBuildEventByCountry (openID);
		buildTxt.text = string.Empty;
		if (running != null) {
			int left = (int)((running.timeStamp - DateTime.Now.Ticks) / TimeSpan.TicksPerSecond);
			// The clamp shows 0 instead of a negative time for a build that has passed its end but
			// is still listed.
			buildTxt.text = Loca.GetString ("country.building", Loca.GetString ("unit." + running.unitID), Utility.FormatSeconds (Mathf.Max (left, 0)));
		}
		for (int i = 0; i < buildBtns.Length; i++) {
			// Buttons beyond the known unit types stay hidden, and every button is hidden for a
			// country the player does not own.
			buildBtns [i].gameObject.SetActive (c.data.playerCountry && i < dm.unitTypes.Length);
			if (buildBtns [i].gameObject.activeSelf) {
				long cost = BuildCost (c, i);
				buildBtns [i].GetComponentInChildren<Text> ().text = Loca.GetString ("country.build", Loca.GetString ("unit." + i), cost.ToString ("N0"), dm.unitTypes [i].income.ToString ("N0"), Utility.FormatSeconds (dm.unitTypes [i].buildTime));
				// Each button is disabled while any build runs here, matching Build's own check.
				buildBtns [i].interactable = running == null && Unlocked (c, i) && dm.data.playerD.cash >= cost;
			}
		}
	}

	void Update () {
		if (openID != -1) {
			tick -= Time.deltaTime;
			if (tick <= 0f) {
				tick = 1f;
				RefreshPanel ();
			}
		}
	}
}
