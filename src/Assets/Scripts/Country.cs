/*
 * Runs one country on the map: its content fields, plus the saved Country_Data that
 * InitCountryData takes from GlobalVars.dm. InitCountryData must run before anything reads data.
 * Clicked routes a tap according to the game's state. RefreshDisplay colours the country and its
 * army marker from ownership, relation level, spying and infection. SetZombies and ReduceZombies
 * add and remove the zombie look. ShowCMDPoints shows the cost of moving an army here.
 * RegisterCard and UnregisterCard switch taps over to the card manager and back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class Country : MonoBehaviour {

	public int countryID;
	public string countryName;
	public int continent;
	public int xpReward;
	public int[] perks;
	public GameObject[] buttons; // 0: army marker (Image, SelectArmy, Text child), 1: target of the attack arrow
	public Text cmdCostTxt;
	public GameObject dribblePrefab;
	public float distanceTo;
	public List<long> buildTimestamp = new List<long> ();
	public Country_Data data;

	/// <summary>
	/// The one zombie effect instance, or null when there is none.
	/// </summary>
	GameObject dribble;
	bool cardRegistered;

	public void InitCountryData () {
		// The save's country list is indexed by countryID, so ids must match list positions.
		data = GlobalVars.dm.data.countryD [countryID];
	}

	// a tap on the country
	public void Clicked () {
		// Cases are checked in this order: choosing a start country (a tap does nothing while
		// showCountrySelection is off), then a card's target, then a move's target, then an own
		// country, and otherwise the country panel opens.
		if (GlobalVars.dm.data.playerD.startCountryID == -1) {
			if (GlobalVars.dm.showCountrySelection)
				GlobalVars.mc.ChooseStartCountry (countryID);
		} else if (cardRegistered) {
			GlobalVars.cm.CountrySelected (countryID);
		} else if (GlobalVars.ma.selected) {
			GlobalVars.ma.SelectCountry (countryID);
		} else if (data.playerCountry) {
			// A tap on an own country goes through its army marker's OnDrag with this id, then
			// OnDrop.
			SelectArmy army = buttons [0].GetComponent<SelectArmy> ();
			army.OnDrag (countryID);
			army.OnDrop ();
		} else {
			GlobalVars.mc.OpenCountry (countryID);
		}
	}

	public bool hasPerk (int id) {
		foreach (int p in perks) {
			if (p == id)
				return true;
		}
		return false;
	}

	public bool hasEffect (int id) {
		return getEffect (id) != null;
	}

	public CountryEffect getEffect (int id) {
		foreach (CountryEffect ef in data.effects) {
			// Expired effects still in the list are ignored here. CheckEffects removes them.
			if (ef.id == id && ef.endTime > DateTime.Now.Ticks)
				return ef;
		}
		return null;
	}

	public void CheckEffects () {
		// The loop runs backwards so that RemoveAt does not skip the element after a removed one.
		for (int i = data.effects.Count - 1; i >= 0; i--) {
			if (data.effects [i].endTime <= DateTime.Now.Ticks)
				data.effects.RemoveAt (i);
		}
	}

	// 0 below anxious ... 5 nemesis
	public int RelationLevel () {
		// Each later threshold overrides the earlier ones, so the rel_ values must ascend. For
		// example, a relation between rel_troubled and rel_bad gives 2.
		int level = 0;
		if (data.relation >= GlobalVars.rel_anxious)
			level = 1;
		if (data.relation >= GlobalVars.rel_troubled)
			level = 2;
		if (data.relation >= GlobalVars.rel_bad)
			level = 3;
		if (data.relation >= GlobalVars.rel_cat)
			level = 4;
		if (data.relation >= GlobalVars.rel_nemesis)
			level = 5;
		return level;
	}

	public void RefreshDisplay () {
		CheckEffects ();
		Color col = Color.white;
		Color txtCol = new Color (0.2f, 0.2f, 0.2f);
		string army;
		if (data.playerCountry) {
			col = GlobalVars.playerColor;
			army = string.Format ("{0:n0}", data.army1);
		} else {
			// For example, level 3 gives t = 0.6, so the colour is 60% of the way to enemyColor
			// and the text turns white.
			float t = RelationLevel () / 5f;
			col = Color.Lerp (Color.white, GlobalVars.enemyColor, t);
			if (t > 0.5f)
				txtCol = Color.white;
			if (data.spyLevel > 0)
				army = "~" + string.Format ("{0:n0}", data.spiedArmy);
			else
				army = "?";
		}
		// Full infection overrides every other colour. Partial infection blends toward it, so 0.25
		// moves the colour 25% of the way to zombieColor.
		if (data.zombieCountry || data.infection >= 1f) {
			col = GlobalVars.zombieColor;
			txtCol = Color.white;
		} else if (data.infection > 0f) {
			col = Color.Lerp (col, GlobalVars.zombieColor, data.infection);
		}
		GetComponent<Image> ().color = col;
		// Shows the marker again after ResetDisplay hid it.
		buttons [0].SetActive (true);
		buttons [0].GetComponent<Image> ().color = col;
		Text armyTxt = buttons [0].GetComponentInChildren<Text> ();
		armyTxt.text = army;
		armyTxt.color = txtCol;
		SetZombies ();
	}

	// the look while the player chooses his start country
	public void ResetDisplay () {
		GetComponent<Image> ().color = Color.white;
		buttons [0].SetActive (false);
		HideCMDPoints ();
	}

	public void SetZombies () {
		bool zombie = data.zombieCountry || data.infection >= 1f;
		GetComponent<Image> ().material = zombie ? GlobalVars.pl.zombieMat : null;
		// The effect is created only once and kept while the country stays a zombie.
		if (zombie && dribble == null) {
			dribble = Instantiate (dribblePrefab);
			dribble.transform.SetParent (transform, false);
		} else if (!zombie) {
			DestroyDribble ();
		}
	}

	public IEnumerator ReduceZombies (float amount) {
		// The loop lowers infection in steps of amount / 20 every 0.05 s, about one second in all,
		// and never goes below target or 0. For example, amount 0.4 from 0.3 takes 15 steps of
		// 0.02. Zero amount runs no step.
		float target = Mathf.Max (data.infection - amount, 0f);
		while (data.infection > target) {
			data.infection = Mathf.Max (data.infection - amount / 20f, target);
			RefreshDisplay ();
			yield return new WaitForSeconds (0.05f);
		}
	}

	public void DestroyDribble () {
		if (dribble != null) {
			Destroy (dribble);
			dribble = null;
		}
	}

	// CMD cost for the army of "from" to reach this country, as MoveArmy.SelectCountry computes it
	int CMDCost (Country from) {
		int cost;
		if (data.playerCountry) {
			// Moving between own countries costs distance / 100, rounded and clamped to 1..10, and
			// nothing if the target has effect 2. An attack costs distance / 45, clamped to 3..10,
			// or 2 if the source has effect 3. At distance 300 the costs are 3 and 7.
			cost = Mathf.RoundToInt (Vector3.Distance (from.transform.position, transform.position) / 100f);
			cost = Mathf.Clamp (cost, 1, 10);
			if (hasEffect (2))
				cost = 0;
		} else {
			cost = Mathf.RoundToInt (Vector3.Distance (from.transform.position, transform.position) / 45f);
			cost = Mathf.Clamp (cost, 3, 10);
			if (from.hasEffect (3))
				cost = 2;
		}
		return cost;
	}

	public void ShowCMDPoints (Country from) {
		if (from == this) {
			HideCMDPoints ();
			return;
		}
		int cost = CMDCost (from);
		cmdCostTxt.text = Loca.GetString ("country.cmdcost", cost.ToString ());
		// The cost shows in red when the player has fewer CMD points than it needs.
		cmdCostTxt.color = cost <= GlobalVars.dm.data.playerD.cmdPoints ? Color.white : Color.red;
		cmdCostTxt.gameObject.SetActive (true);
	}

	public void HideCMDPoints () {
		cmdCostTxt.gameObject.SetActive (false);
	}

	public void RegisterCard () {
		cardRegistered = true;
	}

	public void UnregisterCard () {
		cardRegistered = false;
	}
}
