/*
 * Drives the player's troop moves and attacks on the country map and resolves every battle,
 * including AI and infected attacks. A player action runs MoveArmyTo to pick the source country,
 * SelectCountry to pick a target and price it in command points, then ConfirmAction, which either
 * merges troops into an owned country or starts the Combat coroutine. Combat turns the weighted
 * army ratio into casualty rates, applies them, and passes a defeated country to CountryConquered,
 * which flips ownership and pays rewards. countryID, savedTarget and savedCost carry the selection
 * between these calls, and CancelMove returns the unsent troops and restores the UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;

/// <summary>
/// Registers itself as GlobalVars.ma in Awake. Much of its timing runs through Invoke on its own
/// private methods, which are looked up by name string, so renaming any of those methods silently
/// stops the matching timer.
/// </summary>
public class MoveArmy : MonoBehaviour {

	ZoomMap camControl;
	/// <summary>
	/// Index into dm.countries of the country whose army2 is being sent. MoveArmyTo and
	/// RefreshAttacker set it, and SelectCountry, ConfirmMove, CancelMove and ReShowMovePanel read
	/// it.
	/// </summary>
	int countryID;
	/// <summary>
	/// True while a source country is chosen. MoveArmyTo ignores clicks while it is set, and
	/// CancelMove clears it.
	/// </summary>
	public bool selected = false;
	Player pl;
	public Text srcCountryTxt, srcArmyTxt, movePanelTitle, countryAttacker;
	public GameObject countryPanel, attackerUnit, attackerTxt, defenderTxt;
	public TextMeshProUGUI targetTxt;
	public GameObject blockInput, movePanel, moveAllPanel;
	public Button confirmBtn, cancelBtn;
	public ParticleSystem smoke, sparks, cardResParts;
	public GameObject cardResTarget;
	public Texture[] cardResIcons;
	public Camera uiCam;
	public Image attackArrow;
	/// <summary>
	/// Emission handles cached in Start. Setting rateOverTime on them changes the live particle
	/// systems, which is how StopEmission, StartResParticles and StopParticles switch emission on
	/// and off.
	/// </summary>
	ParticleSystem.EmissionModule sEm, rEm;
	Country savedAttacker;
	Country savedDefender;
	/// <summary>
	/// Troops that move into a conquered country once the battle display ends. Zero means no
	/// transfer. Combat clears it every round and CountryConquered sets it.
	/// </summary>
	long saveReinforces;

	public GameObject shield, lostShield;
	public Text countryTxt;
	public TextMesh conquerResTxt, xpTxt, levelTxt;
	public Material resMat;
	public GameObject notEnoughCP, undeadShield;
	DataManager dm;

	/// <summary>
	/// firstAttackCountry is -1 until the tutorial records a first target, and 666 after any
	/// conquest, which lifts the same-target restriction. savedTarget and savedCost hold the target
	/// picked in SelectCountry and its command-point price for the confirm step.
	/// </summary>
	int firstAttackCountry = -1, savedTarget, savedCost;

	void Awake() {
		GlobalVars.ma = this;
	}

	// Use this for initialization
	void Start () {
		dm = GlobalVars.dm;
		pl = GlobalVars.pl;
		camControl = Camera.main.gameObject.GetComponent<ZoomMap> ();
		sEm = smoke.GetComponent<ParticleSystem> ().emission;
		rEm = cardResParts.GetComponent<ParticleSystem> ().emission;
	}
	
	/// <summary>
	/// Selecting a source only records it, hides the other menus and calls ShowCMDPoints on every
	/// country with the source. Troops are committed later, in ConfirmMove, ConfirmAttack or
	/// MoveAll.
	/// </summary>
	public void MoveArmyTo(int armyID){ // when player clicks on one of his countries
		if (!selected) { // if no other country is selected for moving it becomes selected
			countryID = armyID;
			selected = true;
			GlobalVars.mm.HideMenuBtns ();
			GlobalVars.cm.HideCardPanels ();
			GlobalVars.eh.popupOpen = true;
			countryID = armyID;
			foreach (Country c in dm.countries) {
				c.ShowCMDPoints(dm.countries[armyID]);
			}
		}
	}

	/// <summary>
	/// Works like the two-argument overload, but the marker's fixed 16-unit horizontal offset is
	/// replaced with offSet.
	/// </summary>
	public void RefreshAttacker(int armyID, int defender, float offSet){
		RefreshAttacker (armyID, defender);
		attackerUnit.transform.position = new Vector3 (dm.countries[defender].buttons[0].transform.position.x + offSet, dm.countries[defender].buttons[0].transform.position.y, 0);
	}

	/// <summary>
	/// Places the player-coloured attacker marker beside the defender's first button and labels it
	/// with the source's army2. It also blanks the casualty texts from an earlier battle. It sets
	/// countryID to armyID, including when Combat calls it for an AI attacker.
	/// </summary>
	public void RefreshAttacker(int armyID, int defender){
		countryID = armyID;
		attackerUnit.SetActive (true);
		attackerUnit.GetComponentInChildren<Image> ().color = GlobalVars.playerColor;
		attackerUnit.GetComponentInChildren<Text> ().color = new Color(0.2f, 0.2f, 0.2f);
		attackerUnit.transform.position = new Vector3 (dm.countries[defender].buttons[0].transform.position.x + 16, dm.countries[defender].buttons[0].transform.position.y, 0);
		attackerUnit.GetComponentInChildren<Text> ().text = string.Format ("{0:n0}", dm.countries[armyID].data.army2);
		countryAttacker.text = Loca.GetString(dm.countries [armyID].countryName);
		defenderTxt.GetComponent<Text> ().text = string.Empty;
		attackerTxt.GetComponent<Text> ().text = string.Empty;
	}

	public void ShowCMDCosts(int ID){
		movePanelTitle.text = Loca.GetString("combat.selected");
		targetTxt.text = Loca.GetString("combat.notarget");
		movePanel.SetActive (true);
		confirmBtn.interactable = false;
		GlobalVars.eh.popupOpen = true;
	}

	/// <summary>
	/// Undoes a pending selection. army2, the detached troops, is folded back into the source's
	/// army1, then every country's cost markers and all move and attack UI are hidden. ConfirmMove
	/// and MoveAll call it after army2 is already zero, so there it only resets the UI.
	/// </summary>
	public void CancelMove(){
		dm.countries[countryID].data.army1 += dm.countries[countryID].data.army2;
		dm.countries[countryID].data.army2 = 0;
		dm.countries[countryID].RefreshDisplay();
		foreach (Country c in dm.countries) {
			c.HideCMDPoints();
		}
		attackerUnit.SetActive (false);
		GlobalVars.mm.ShowMenuBtns ();
		GlobalVars.cm.ShowCardPanels ();
		selected = false;
		movePanel.SetActive (false);
		GlobalVars.eh.popupOpen = false;
		cancelBtn.interactable = true;
		attackArrow.gameObject.SetActive(false);
		moveAllPanel.SetActive (false);
		undeadShield.SetActive (false);
	}

	/// <summary>
	/// Handles a click on a possible target. Nothing happens while the camera is dragged, when no
	/// troops are detached (army2 is 0), or when the source itself is clicked. Otherwise the arrow,
	/// camera and marker jump to the target and the price is shown.
	/// </summary>
	public void SelectCountry(int id){
		moveAllPanel.SetActive(false);
		if (!camControl.isDragged && dm.countries [countryID].data.army2 != 0 && id != countryID) {
			attackArrow.gameObject.SetActive(true);
			DrawArrow(dm.countries [countryID].buttons [0].transform, dm.countries [id].buttons [1].transform, GlobalVars.playerColor);
			Camera.main.transform.position = new Vector3 (dm.countries[id].buttons[0].transform.position.x, dm.countries[id].buttons[0].transform.position.y, Camera.main.transform.position.z);
			attackerUnit.transform.position = new Vector3 (dm.countries[id].buttons[0].transform.position.x + 16, dm.countries[id].buttons[0].transform.position.y, 0);
			ScriptableObject.CreateInstance<SoundPlayer> ().Init ("target");
			// An owned target is priced as a move: one point per 100 map units, clamped to 1..10.
			// For example, a distance of 340 gives 3.4, which rounds to 3 points.
			if (dm.countries[id].data.playerCountry) {
				int cost = Mathf.RoundToInt(Vector3.Distance (dm.countries [countryID].gameObject.transform.position, dm.countries [id].transform.position) / 100f);
				cost = Mathf.Clamp (cost, 1, 10);
				// Effect 2 on the target makes the move free and also opens the move-all panel
				// below.
				if (dm.countries [id].hasEffect (2))
					cost = 0;
				// savedTarget and savedCost change only when the price is affordable. Otherwise
				// confirm is disabled and the cost is shown in red.
				if (pl.data.cmdPoints >= cost){
					savedTarget = id;
					savedCost = cost;
					movePanelTitle.text = Loca.GetString ("combat.move");
					confirmBtn.interactable = true;
					targetTxt.text = Loca.GetString ("combat.target") + " " + Loca.GetString (dm.countries [id].countryName) + "  " + cost.ToString () + "<sprite name=\":cmd:\">";
				}else {
					confirmBtn.interactable = false;
					movePanelTitle.text = Loca.GetString ("combat.notenoughcmd");
					targetTxt.text = Loca.GetString ("combat.target") + " " + Loca.GetString (dm.countries [id].countryName) + "  <color=red>" + cost.ToString () + "</color><sprite name=\":cmd:\">";
				}
				if (dm.countries [id].hasEffect (2))
					moveAllPanel.SetActive (true);
			} else {
				// A foreign target is priced as an attack: one point per 45 units, clamped to
				// 3..10. A distance of 200 gives 4.44, which rounds to 4. Effect 3 on the source
				// sets the cost to 2, below the normal minimum.
				int cost = Mathf.RoundToInt(Vector3.Distance (dm.countries [countryID].gameObject.transform.position, dm.countries [id].transform.position) / 45f);
				cost = Mathf.Clamp (cost, 3, 10);
				if (dm.countries [countryID].hasEffect (3))
					cost = 2;
				if (dm.data.playerD.cmdPoints >= cost) {
					savedTarget = id;
					savedCost = cost;
					targetTxt.text = Loca.GetString ("combat.target") + " " + Loca.GetString (dm.countries [id].countryName) + "  " + cost.ToString () + "<sprite name=\":cmd:\">";
					movePanelTitle.text = Loca.GetString ("combat.start");
					confirmBtn.interactable = true;
				}else {
					confirmBtn.interactable = false;
					movePanelTitle.text = Loca.GetString ("combat.notenoughcmd");
					targetTxt.text = Loca.GetString ("combat.target") + " " + Loca.GetString (dm.countries [id].countryName) + "  <color=red>" + cost.ToString () + "</color><sprite name=\":cmd:\">";
				}
			}
			dm.countries [id].RefreshDisplay ();
			dm.countries [countryID].RefreshDisplay ();
		}
	}

	/// <summary>
	/// Chooses move or attack from the target's ownership at confirm time, using savedTarget from
	/// the last affordable SelectCountry.
	/// </summary>
	public void ConfirmAction(){
			if (dm.data.countryD[savedTarget].playerCountry) {
				ConfirmMove ();
			} else {
				ConfirmAttack ();
			}
	}

	/// <summary>
	/// Adds the detached army2 to the target's army1 and charges savedCost. It then resets through
	/// CancelMove, which finds army2 already zero.
	/// </summary>
	void ConfirmMove(){
		dm.countries[savedTarget].data.army1 = dm.countries[savedTarget].data.army1 + dm.countries[countryID].data.army2;
		dm.countries[countryID].data.army2 = 0;
		dm.countries[countryID].RefreshDisplay();
		dm.countries[savedTarget].RefreshDisplay();
		pl.ChangeCmdPoints (-savedCost);
		attackerUnit.SetActive (false);
		movePanel.SetActive(false);
		CancelMove ();
	}

	/// <summary>
	/// Runs the tutorial checks, starts the battle and then shifts diplomacy. Each failed check
	/// calls CancelMove and sets moveOn to false, so no battle starts and no points are spent.
	/// </summary>
	void ConfirmAttack(){
		bool moveOn = true;
		// While the tutorial preference is non-zero, attacking with no more troops than the
		// defender's army1 is refused.
		if (PlayerPrefs.GetInt ("tutorial") != 0 && dm.countries [countryID].data.army2 <= dm.countries [savedTarget].data.army1) {
			CancelMove ();
			GlobalVars.tut.DontAttack ();
			moveOn = false;
		} if (PlayerPrefs.GetInt ("tutbtns") == 0 && savedCost > 3) {
			CancelMove ();
			GlobalVars.tut.TooFar ();
			moveOn = false;
		} if (moveOn && PlayerPrefs.GetInt ("tutbtns") == 0 && firstAttackCountry == -1) {
			firstAttackCountry = savedTarget;
		} if (firstAttackCountry != 666 && PlayerPrefs.GetInt ("tutbtns") == 0 && firstAttackCountry != -1 && firstAttackCountry != savedTarget) {
			CancelMove ();
			GlobalVars.tut.DifferentCountry (firstAttackCountry);
			moveOn = false;
		}if (moveOn) {
			// StartCoroutine runs Combat only up to its first wait in this call. Casualties come
			// after that wait, so the relation changes and the point charge below happen before
			// them.
			StartCoroutine (Combat (dm.countries [countryID], dm.countries [savedTarget]));
			movePanel.SetActive (false);
			// Multiplier for the relation gain: 0.8 for a weak player and 1.2 after more than 20
			// conquests. Perk 7 on the source replaces everything before it with 2, and scenario 1
			// then multiplies by 1.5. Talent 9 divides the result afterwards.
			float bonus = 1f;
			if (GlobalVars.eh.weakPlayer)
				bonus *= 0.8f;
			if (dm.data.playerD.countriesConquered > 20)
				bonus *= 1.2f;
			if (dm.countries [countryID].hasPerk (7))
				bonus = 2f;
			if (dm.data.playerD.currentScenario == 1)
				bonus *= 1.5f;
			// distanceTo is stored on every country relative to the target, and both radius passes
			// reuse it.
			foreach (Country c in dm.countries) {
				c.distanceTo = Vector3.Distance (c.transform.position, dm.countries [savedTarget].transform.position);
			}
			List<Country> nearbyCountries = new List<Country> ();
			foreach (Country c in dm.countries) {
				if (!c.data.playerCountry && c.distanceTo < 120f) {
					nearbyCountries.Add (c);
				}
			}
			bonus = bonus / (1f + (dm.data.playerD.talents [9] * GlobalVars.talentValues [9]) / 100f);
			// Countries within 120 units, the target itself included, gain 0.032 × bonus scaled by
			// 3 / count clamped to 0.4..0.8. With 5 countries and bonus 1, each gains 0.032 × 0.6
			// = 0.0192. Zombie countries get no gain but are still refreshed.
			foreach (Country c in nearbyCountries) {
				if (!c.data.zombieCountry) {
					c.data.relation += (0.032f * bonus) * Mathf.Clamp (3f / nearbyCountries.Count, 0.4f, 0.8f);
				}
				c.RefreshDisplay ();
			}
			// A second, wider pass out to 180 units uses a smaller base of 0.0085, a clamp of
			// 0.3..0.8 and its own multipliers with no perk override. Countries within 120 units
			// receive both gains.
			bonus = 1f;
			if (GlobalVars.eh.weakPlayer)
				bonus *= 0.7f;
			if (dm.data.playerD.countriesConquered > 20)
				bonus *= 1.5f;
			if (dm.data.playerD.currentScenario == 1)
				bonus *= 1.5f;
			nearbyCountries = new List<Country> ();
			foreach (Country c in dm.countries) {
				if (!c.data.playerCountry && c.distanceTo < 180f) {
					nearbyCountries.Add (c);
				}
			}
			bonus = bonus / (1f + (dm.data.playerD.talents [9] * GlobalVars.talentValues [9]) / 100f);
			foreach (Country c in nearbyCountries) {
				if (!c.data.zombieCountry) {
					c.data.relation += (0.0085f * bonus) * Mathf.Clamp (3f / nearbyCountries.Count, 0.3f, 0.8f);
				}
				c.RefreshDisplay ();
			}
			// Afterwards the target's relation is raised to at least 0.25, unless it is a zombie
			// country.
			if (dm.countries [savedTarget].data.relation < 0.25) {
				if(!dm.countries[savedTarget].data.zombieCountry){
					dm.countries [savedTarget].data.relation = 0.25f;
				}
				dm.countries [savedTarget].RefreshDisplay ();
			}
			pl.ChangeCmdPoints (-savedCost);
		}
	}

	/// <summary>
	/// AI battles start only when an AI country attacks a player country, or when the attacker's
	/// infection is at least 1, which allows any defender. Resetting startArmyTurns lets Combat
	/// record the defender's starting army again.
	/// </summary>
	public void AIAttack(Country attacker, Country defender){
		if ((!attacker.data.playerCountry && defender.data.playerCountry) || attacker.data.infection >= 1) {
			defender.data.startArmyTurns = 0;
			StartCoroutine (Combat (attacker, defender));
		}
	}

	/// <summary>
	/// Resolves one battle round between the attacker's army2 and the defender's army1, animates
	/// it, and clears the display about 2.3 s after it starts. The defender's casualty rate is
	/// taken of startArmy1, the size recorded at the start of the engagement, so each round removes
	/// a share of that size rather than of what is left.
	/// </summary>
	IEnumerator Combat(Country attacker, Country defender){
		RefreshAttacker (attacker.countryID, defender.countryID);
		float casAttacker = 0, casDefender = 0;
		if (attacker.data.infection < 1) {
			attackArrow.gameObject.SetActive (true);	
		}
		// A player defender gets the enemy-coloured arrow and BlockClicksNoPopup, while a player
		// attack uses BlockClicks.
		if (defender.data.playerCountry) {
			DrawArrow (attacker.buttons [0].transform, defender.buttons [1].transform, GlobalVars.enemyColor);
			blockInput.GetComponent<CloseClick> ().BlockClicksNoPopup ();
		} else {
			DrawArrow (attacker.buttons [0].transform, defender.buttons [1].transform, GlobalVars.playerColor);
			blockInput.GetComponent<CloseClick> ().BlockClicks ();
		}
		// A player defender pulls its detached army2 back into army1 to fight, except against
		// infected attackers.
		if (defender.data.playerCountry) {
			if (attacker.data.infection < 1) {
				defender.data.army1 += defender.data.army2;
				defender.data.army2 = 0;
			}
			defender.RefreshDisplay ();
		}
		attackerTxt.GetComponent<Text> ().text = string.Empty;
		defenderTxt.GetComponent<Text> ().text = string.Empty;
		Camera.main.transform.position = new Vector3 (defender.buttons[0].transform.position.x, defender.buttons[0].transform.position.y, Camera.main.transform.position.z);
		// Infected attackers are shown with the zombie colour and label.
		if (defender.data.playerCountry && attacker.data.infection >= 1) {
			attackerUnit.GetComponentInChildren<Image> ().color = GlobalVars.zombieColor;
			countryAttacker.text = Loca.GetString ("scenario.zombies");
		}
		if (attacker.hasEffect (7)) {
			undeadShield.SetActive (true);
		} else {
			undeadShield.SetActive (false);
		}
		if (!attacker.data.playerCountry) {
			attackerUnit.GetComponentInChildren<Text> ().text = string.Format ("{0:n0}", attacker.data.army2);
			countryAttacker.text = Loca.GetString (attacker.countryName);
			attackerUnit.GetComponentInChildren<Image> ().color = GlobalVars.enemyColor;
			attackerUnit.GetComponentInChildren<Text> ().color = Color.white;
		}
		// Only the setup above runs in the same frame as StartCoroutine. Everything after this
		// wait is the actual resolution.
		yield return new WaitForSeconds (0.5f);
		float defBonus = 1f, attBonus = 1f;
		if (defender.hasPerk (2))
			defBonus = 1.2f;
		if (attacker.hasPerk (3))
			attBonus = 1.2f;
		if (defender.data.playerCountry) {
			defBonus = defBonus * (1 + (dm.data.playerD.talents [0] * GlobalVars.talentValues [0]) / 100f);
		}
		if (attacker.data.playerCountry) {
			attBonus = attBonus * (1 + (dm.data.playerD.talents [8] * GlobalVars.talentValues [8]) / 100f);
		}
		// balance is the weighted attacker strength divided by the weighted defender strength.
		// Perks 2 and 3 each add 20%, and talents 0 and 8 add a percentage for player sides. If
		// the defender's army1 is 0 while the attacker has troops, the float division gives
		// infinity, which falls into the balance >= 3 case.
		float balance = attacker.data.army2 * attBonus / (defender.data.army1 * defBonus);
		// Example: 1,000 attackers against 500 defenders give balance 2. If startArmyTurns is 0,
		// startArmy1 is stored as 500 (never below 30). For AI defenders an event is also queued
		// with the current ticks.
		if (defender.data.startArmyTurns == 0 && balance > 0.8f) { // this is to take into account that payer may have lost a battle recently and drained the defender
			defender.data.startArmy1 = defender.data.army1;
			if (defender.data.army1 < 30)
				defender.data.startArmy1 = 30;
			defender.data.startArmyTurns = 1;
			if (!defender.data.playerCountry)
				GlobalVars.eh.AddStartArmyEvent (defender.countryID, DateTime.Now.Ticks);
		}
		if (defender.data.startArmy1 < defender.data.army1) // this takes into account reinforcements during battle
			defender.data.startArmy1 = defender.data.army1;
		// Above 1 the bands are checked in order, and a later band overwrites an earlier one. At
		// balance 3 or more the 2.5 band is replaced: an AI attacker removes the whole defender
		// (rate 1), while a player attacker gets 0.49. For example, balance 1.25 gives rates of
		// 0.025 for the attacker and 0.175 for the defender.
		if (balance > 1) {	//defender has an advantage
			if (balance < 1.1f) {
				casAttacker = 0.05f;
				casDefender = 0.075f;
			}
			if (balance >= 1.1f && balance < 1.25f) {
				casAttacker = 0.05f;
				casDefender = 0.11f;
			}
			if (balance >= 1.25f && balance < 1.75f) {
				casAttacker = 0.025f;
				casDefender = 0.175f;
			}
			if (balance >= 1.75f && balance < 2.5f) {
				casAttacker = 0.015f;
				casDefender = 0.275f;
			}
			if (balance >= 2.5f) {
				casAttacker = 0.01f;
				casDefender = 0.4f;
			}
			if (balance >= 3f) {
				if (!attacker.data.playerCountry) {
					casAttacker = 0;
					casDefender = 1;
				} else {
					casAttacker = 0.01f;
					casDefender = 0.49f;
				}
			}
		} else { // attacker has an advantage
			// balance is inverted so it reads as a ratio of at least 1 again. Here the attacker
			// takes the larger share, and from 2.2 upward the attacker's rate is 1, so the whole
			// detached army is lost.
			balance = 1 / balance;
			if (balance < 1.1f) {
				casAttacker = 0.075f;
				casDefender = 0.065f;
			}
			if (balance >= 1.1f && balance < 1.25f) {
				casAttacker = 0.1f;
				casDefender = 0.05f;
			}
			if (balance >= 1.25f && balance < 1.75f) {
				casAttacker = 0.175f;
				casDefender = 0.05f;
			}
			if (balance >= 1.75f && balance < 2.2f) {
				casAttacker = 0.25f;
				casDefender = 0.025f;
			}
			if (balance >= 2.2f) {
				casAttacker = 1;
				casDefender = 0.005f;
			}
		}
		// Perk 1 on the defender raises the attacker's rate by 25%. Scenario 3 then scales both
		// rates by the defender's army1 size, reducing losses more for larger armies.
		if (defender.hasPerk (1)) {
			casAttacker = casAttacker * 1.25f;
		}
		if (dm.data.playerD.currentScenario == 3) {
			if (defender.data.army1 < 1800) {
				casDefender = casDefender * 1.1f;
			} else if (defender.data.army1 < 6000) {
				casAttacker = casAttacker * 0.9f;
				casDefender = casDefender * 0.9f;
			} else if (defender.data.army1 < 15000) {
				casAttacker = casAttacker * 0.75f;
				casDefender = casDefender * 0.75f;
			} else if (defender.data.army1 < 50000) {
				casAttacker = casAttacker * 0.6f;
				casDefender = casDefender * 0.6f;
			} else {
				casAttacker = casAttacker * 0.3f;
				casDefender = casDefender * 0.5f;
			}
		} casDefender = casDefender * UnityEngine.Random.Range(0.8f, 1.2f);
		casAttacker = casAttacker * UnityEngine.Random.Range (0.8f, 1.2f);
		casDefender = Mathf.Clamp(casDefender, 0, 1);
		casAttacker = Mathf.Clamp(casAttacker, 0, 1);
		// The absolute losses are computed before the armies are written. Example: army2 of 1,000
		// at rate 0.025 leaves 975, a loss of 25. army1 of 800 with startArmy1 1,000 at rate 0.175
		// leaves 800 − 175 = 625, a loss of 175.
		long casAttAbs = attacker.data.army2 - Mathf.Max (Mathf.RoundToInt ((1f-casAttacker) * attacker.data.army2), 0);
		long casDefAbs = defender.data.army1 - Mathf.Max (Mathf.RoundToInt ((defender.data.army1 - casDefender * defender.data.startArmy1)), 0);
		attacker.data.army2 = Mathf.Max (Mathf.RoundToInt ((1f-casAttacker) * attacker.data.army2), 0);
		// AI attackers also lose 20% of their battle losses from their home army1.
		if (!attacker.data.playerCountry) {
			attacker.data.army1 -= Mathf.RoundToInt (casAttAbs * 0.2f);
		}
		defender.data.army1 = Mathf.Max (Mathf.RoundToInt (defender.data.army1 - casDefender * defender.data.startArmy1), 0);
		// Remnants under 15 troops are wiped and counted as losses. A defender left with 12
		// therefore reaches 0 and is conquered below.
		if (attacker.data.army2 < 15) {
			casAttAbs += attacker.data.army2;
			attacker.data.army2 = 0;
		}
		if(defender.data.army1 < 15){
			casDefAbs += defender.data.army1;
			defender.data.army1 = 0;
		}
		attackerTxt.GetComponent<Text> ().text = "-" + string.Format ("{0:n0}", casAttAbs);
		attackerTxt.GetComponent<Animation>().Play();
		defenderTxt.GetComponent<Text> ().text = "-" + string.Format ("{0:n0}", casDefAbs);
		defenderTxt.GetComponent<Animation>().Play();
		// The spied estimate is reduced by the defender's real losses and held at 0 or above.
		defender.data.spiedArmy -= casDefAbs;
		if (defender.data.spiedArmy < 0)
			defender.data.spiedArmy = 0;
		smoke.Emit (10);
		sEm.rateOverTime = 3;
		attackerUnit.GetComponentInChildren<Animation>().Play();
		// Sparks play after 0.1 s, and smoke emission stops after 2 s.
		Invoke ("Sparks", 0.1f);
		Invoke ("StopEmission", 2f);
		// Effect 7 heals a side by a quarter of the losses it caused, at least 1. The displayed
		// number is the heal minus that side's own losses: 200 enemy losses heal 50, and with 25
		// own losses the text reads +25. The defender heals only if it survived.
		if (attacker.hasEffect (7) && attacker.data.playerCountry) {
			int heal = Mathf.Max (1, Mathf.RoundToInt (0.25f * casDefAbs));
			long realRestore = heal - casAttAbs;
			if (realRestore > 0)
				attackerTxt.GetComponent<Text> ().text = "+" + string.Format ("{0:n0}", realRestore);
			else
				attackerTxt.GetComponent<Text> ().text = string.Format ("{0:n0}", realRestore);
			attacker.data.army2 += heal;
		}
		if (defender.data.army1 > 0 && defender.hasEffect (7)) {
			int heal = Mathf.Max (1, Mathf.RoundToInt (0.25f * casAttAbs));
			long realRestore = heal - casDefAbs;
			if (realRestore > 0)
				defenderTxt.GetComponent<Text> ().text = "+" + string.Format ("{0:n0}", realRestore);
			else
				defenderTxt.GetComponent<Text> ().text = string.Format ("{0:n0}", realRestore);
			defender.data.army1 += heal;
		}
		// saveReinforces is cleared each round, so HideAttacker moves troops only after a
		// conquest.
		saveReinforces = 0;
		if (defender.data.army1 == 0) {
			CountryConquered (attacker, defender);
		} else if (!defender.data.playerCountry && attacker.data.playerCountry) {
			if (dm.data.playerD.cmdPoints >= savedCost && dm.data.countryD[countryID].army2 > 0) {
				Invoke ("ReShowMovePanel", 2.1f);
			} else {
				Invoke ("ShowNotEnoughCP", 1.5f);
				Invoke ("CancelMove", 2.1f);
			}
		}
		savedAttacker = attacker;
		savedDefender = defender;
		savedAttacker.RefreshDisplay ();
		savedDefender.RefreshDisplay ();
		attackerUnit.GetComponentInChildren<Text> ().text = string.Format ("{0:n0}", savedAttacker.data.army2);
		// HideAttacker runs 1.8 s after the results, 2.3 s after the battle began.
		yield return new WaitForSeconds (1.8f);
		HideAttacker ();
	}

	/// <summary>
	/// Transfers a defeated country. It clears the country's armies, stores the occupying force in
	/// saveReinforces, applies the consequences for each owner, flips playerCountry and calls
	/// ChangeCardRes with the country's card resource. The same path handles both a player conquest
	/// and the player losing a country.
	/// </summary>
	void CountryConquered(Country attacker, Country defender){
		bool isPlayerCountry = defender.data.playerCountry;
		ScriptableObject.CreateInstance<SoundPlayer> ().Init ("march");
		defender.data.army1 = 0;
		defender.data.army2 = 0;
		// The attacker's remaining army2 becomes the occupying force. When the player loses a
		// country and fewer than 50 remain, a random 40..59 is used instead, since integer
		// Random.Range excludes its upper bound.
		saveReinforces = attacker.data.army2;
		if (defender.data.playerCountry) {
			if (saveReinforces < 50)
				saveReinforces = UnityEngine.Random.Range (40, 60);
			if (attacker.data.infection >= 1) {
				defender.data.zombieCountry = true;
			}
			ShowShield (defender.countryID);
			// Losing a country removes pending AI attacks and that country's events. "aitrain"
			// events are postponed by 3600 in scenario 1 or when the attacker's relation is 0.9 or
			// more, and by 24 times that otherwise.
			GlobalVars.eh.RemoveAllEvents ("aiattack");
			if (dm.data.playerD.currentScenario == 1 || attacker.data.relation >= 0.9f) {
				GlobalVars.eh.PostponeEventsOfType ("aitrain", 3600);
			} else {
				GlobalVars.eh.PostponeEventsOfType ("aitrain", 24 * 3600);
			}
			GlobalVars.ai.ClearAttacks ();
			GlobalVars.eh.RemoveEventsForCountry (defender.countryID);
			defender.CheckEffects ();
			dm.data.playerD.countriesConquered -= 1;
		} else {
			// The level is read before XP is added, so a level-up can be detected by comparing
			// afterwards.
			int startingLevel = GlobalVars.pl.GetLevel ();
			dm.data.playerD.xp += defender.xpReward;
			// 666 records that a conquest has happened, which turns off the tutorial's same-target
			// check in ConfirmAttack.
			firstAttackCountry = 666;
			// The card-resource reward is raised by the talent that matches its type: talent 4 for
			// type 0, 5 for type 1 and 6 for type 2.
			if (defender.data.cardType == 0) {
				defender.data.cardResource = Mathf.RoundToInt (defender.data.cardResource * (1 + (GlobalVars.dm.data.playerD.talents [4] * GlobalVars.talentValues [4]) / 100f));
			}
			if (defender.data.cardType == 1) {
				defender.data.cardResource = Mathf.RoundToInt (defender.data.cardResource * (1 + (GlobalVars.dm.data.playerD.talents [5] * GlobalVars.talentValues [5]) / 100f));
			}
			if (defender.data.cardType == 2) {
				defender.data.cardResource = Mathf.RoundToInt (defender.data.cardResource * (1 + (GlobalVars.dm.data.playerD.talents [6] * GlobalVars.talentValues [6]) / 100f));
			}
			// A conquered zombie country stops being one but keeps infection 0.5.
			if (defender.data.zombieCountry) {
				defender.data.zombieCountry = false;
				defender.data.infection = 0.5f;
				defender.RefreshDisplay ();
			}
			if (GlobalVars.pl.GetLevel () > startingLevel) {
				string eventName = "levelUp";
				Dictionary<string,object> eventData = new Dictionary<string,object>
	            { { "level", GlobalVars.pl.GetLevel().ToString() } };
				Analytics.CustomEvent (eventName, eventData);
				GlobalVars.mm.CheckTalentPoints ();
				// 50 gold is paid at a level-up when the spent-point count equals maxLevel − 1.
				if (GlobalVars.pl.GetSpentPoints () == GlobalVars.maxLevel - 1) {
					GlobalVars.pl.ChangeGold (50);
				}
				ShowShield (defender.countryID, defender.data.cardResource, defender.data.cardType, defender.xpReward, true, true);
				// The career tutorial is scheduled only when leaving level 1 while countries
				// remain.
				if (startingLevel == 1 && dm.CountriesLeft () > 0) {
					Invoke ("ShowCareerTutorial", 5.5f);
				}
			} else {
				ShowShield (defender.countryID, defender.data.cardResource, defender.data.cardType, defender.xpReward, false, true);
			}
			GlobalVars.qm.FullfilQuest (0);
			GlobalVars.qm.FullfilQuest (15);
			dm.data.playerD.countriesConquered += 1;
			// After more than 10 conquests, the remaining time of every "aitrain" event is set to
			// 5.
			if (dm.data.playerD.countriesConquered > 10) {
				GlobalVars.eh.SetRemainingTimeOfType ("aitrain", 5);
			}
		}
		// Perks 18, 11 and 16 queue their events only when the player takes the country, since
		// playerCountry has not been flipped yet at this point.
		if (defender.hasPerk (18) && !defender.data.playerCountry) {
			GlobalVars.eh.AddBonusCMDEvent (defender.countryID, DateTime.Now.Ticks);
		}
		if (defender.hasPerk (11) && !defender.data.playerCountry) {
			GlobalVars.eh.AddTroopLossEvent (defender.countryID);
		}
		if (defender.hasPerk (16) && !defender.data.playerCountry) {
			GlobalVars.eh.AddDevelopmentEvent (defender.countryID);
		}
		// Ownership flips here, and effects are wiped and recomputed for the new owner.
		defender.data.playerCountry = !defender.data.playerCountry;
		defender.data.startArmyTurns = 0;
		defender.data.effects = new List<CountryEffect> ();
		defender.CheckEffects ();
		GlobalVars.pl.ChangeCardRes (defender.data.cardType, defender.data.cardResource);
		// Perk 8 also grants 20% of the reward to each of the other two card types. This is
		// computed before cardResource is zeroed on the next line.
		if (defender.hasPerk (8)) {
			if (defender.data.cardType != 0)
				dm.data.playerD.cardResources [0] += Mathf.RoundToInt (0.2f * defender.data.cardResource);
			if (defender.data.cardType != 1)
				dm.data.playerD.cardResources [1] += Mathf.RoundToInt (0.2f * defender.data.cardResource);
			if (defender.data.cardType != 2)
				dm.data.playerD.cardResources [2] += Mathf.RoundToInt (0.2f * defender.data.cardResource);
		}
		defender.data.cardResource = 0;
		// Perk 0 cuts relation by 15% for every other AI country.
		if (defender.hasPerk (0)) {
			foreach (Country c in dm.countries) {
				if (!c.data.playerCountry && c.countryName != defender.countryName)
					c.data.relation = c.data.relation * 0.85f;
			}
		}
		pl.RefreshDisplay ();
		defender.DestroyDribble ();
		defender.RefreshDisplay ();
		GlobalVars.qm.FullfilQuest (6);
		CheckContinents ();
		// Only a player conquest ends the selection, after 4.1 s so the shield shows first. A loss
		// leaves any current player selection in place.
		if (!isPlayerCountry) {
			Invoke ("CancelMove", 4.1f);
		}
	}

	void ShowCareerTutorial(){
		GlobalVars.tut.ShowCareerStep ();
	}

	void StopEmission(){
		sEm.rateOverTime = 0;
	}

	/// <summary>
	/// Range(0, 10) yields 0..9, so "explosion" plays for 6 of the 10 values and "explosion2" and
	/// "explosion3" for 2 each.
	/// </summary>
	void Sparks(){
		int sGenerator = UnityEngine.Random.Range (0, 10);
		if(sGenerator < 6)
			ScriptableObject.CreateInstance<SoundPlayer> ().Init ("explosion");
		if(sGenerator >= 6 && sGenerator < 8)
			ScriptableObject.CreateInstance<SoundPlayer> ().Init ("explosion2");
		if(sGenerator >= 8)
			ScriptableObject.CreateInstance<SoundPlayer> ().Init ("explosion3");
		sparks.Emit (30);
	}

	/// <summary>
	/// Rebuilds the attacker marker beside savedTarget after an attack that did not conquer, so the
	/// player can confirm another round against the same target. savedCost is unchanged and is
	/// charged again on the next confirm.
	/// </summary>
	void ReShowMovePanel(){
		attackerUnit.SetActive (true);
		attackerUnit.GetComponentInChildren<Image> ().color = GlobalVars.playerColor;
		attackArrow.gameObject.SetActive (true);
		attackerUnit.GetComponentInChildren<Text> ().color = new Color(0.2f, 0.2f, 0.2f);
		attackerUnit.transform.position = new Vector3(dm.countries[savedTarget].buttons[0].transform.position.x + 16, dm.countries[savedTarget].buttons[0].transform.position.y, 0);
		attackerUnit.GetComponentInChildren<Text> ().text = string.Format ("{0:n0}", dm.countries[countryID].data.army2);
		countryAttacker.text = Loca.GetString(dm.countries [savedAttacker.countryID].countryName);
		defenderTxt.GetComponent<Text> ().text = string.Empty;
		attackerTxt.GetComponent<Text> ().text = string.Empty;
		movePanelTitle.text = Loca.GetString ("combat.repeat");
		confirmBtn.interactable = true;
		undeadShield.SetActive (false);
		GlobalVars.eh.popupOpen = true;
		movePanel.SetActive (true);
	}

	/// <summary>
	/// Sends every player troop, army1 and army2 of each owned country, to savedTarget. savedTarget
	/// is itself owned, so its own army1 is zeroed in the loop and counted back in the total. No
	/// command points are charged here.
	/// </summary>
	public void MoveAll(){
		long moveAmount = 0;
		foreach (Country c in dm.countries) {
			if (c.data.playerCountry) {
				moveAmount += c.data.army1;
				c.data.army1 = 0;
				moveAmount += c.data.army2;
				c.data.army2 = 0;
				c.RefreshDisplay ();
			}
		}
		dm.countries [savedTarget].data.army1 += moveAmount;
		dm.countries [savedTarget].RefreshDisplay ();
		attackerUnit.SetActive (false);
		movePanel.SetActive (false);
		moveAllPanel.SetActive (false);
		CancelMove ();
	}


	void ShowNotEnoughCP(){
		notEnoughCP.SetActive (true);
		// The no-points notice hides itself after 5 s.
		Invoke ("HideNotEnoughCP", 5f);
	}

	void HideNotEnoughCP(){
		notEnoughCP.SetActive (false);
	}

	/// <summary>
	/// Clears the battle display. After a conquest it sets the captured country's army1 to
	/// saveReinforces and empties the attacker's army2. It also hides blockInput, which Combat used
	/// to block clicks.
	/// </summary>
	void HideAttacker(){
		attackArrow.gameObject.SetActive (false);
		attackerUnit.SetActive (false);
		if (saveReinforces > 0) {
			savedDefender.data.army1 = saveReinforces;
			savedAttacker.data.army2 = 0;
			savedDefender.RefreshDisplay ();
			savedAttacker.RefreshDisplay ();
		}
		blockInput.SetActive (false);
	}

	/// <summary>
	/// Overload for a lost country: passing player as false selects the lost-shield branch.
	/// </summary>
	void ShowShield(int countryID){
		ShowShield (countryID, 0, 0, 0, false, false);
	}

	/// <summary>
	/// Shows the conquered or lost banner. For a conquest it tints the resource particles by card
	/// type 0, 1 or 2, and any other type keeps the previous look. It then aims the particles at a
	/// point offset from the UI camera and schedules its own hiding.
	/// </summary>
	void ShowShield(int countryID, int res, int resType, int xp, bool lvlUp, bool player){
		if (player) {
			GlobalVars.tut.showHand = true;
			GlobalVars.cm.ShowCardPanels ();
			shield.SetActive (true);
			conquerResTxt.text = res.ToString ("N0");
			xpTxt.text = "+" + xp.ToString ("N0") + Loca.GetString ("general.xp");
			ParticleSystem.MainModule resMain = cardResParts.GetComponent<ParticleSystem> ().main;
			switch (resType) {
			case 0:
				resMat.mainTexture = cardResIcons [0];
				resMain.startColor = new ParticleSystem.MinMaxGradient (GlobalVars.cardRed);
				break;
			case 1:
				resMat.mainTexture = cardResIcons [1];
				resMain.startColor = new ParticleSystem.MinMaxGradient (GlobalVars.cardGreen);
				break;
			case 2:
				resMat.mainTexture = cardResIcons [2];
				resMain.startColor = new ParticleSystem.MinMaxGradient (GlobalVars.cardBlue);
				break;
			}
			Vector3 camPos = uiCam.transform.position;
			float camRatio = (float)Screen.width / (float)Screen.height;
			// The x offset scales with the aspect ratio relative to 1.78. At 16:9 (about 1.78) it
			// is about 5.9, and on a 2.0 screen about 6.6.
			camPos.x += camRatio / 1.78f * 5.9f;
			camPos.y -= 11.2f;
			camPos.z += 20;
			cardResParts.transform.LookAt (camPos);
			// Particles run from 2 s to 5.5 s, and only when there is a resource amount to show.
			if (res > 0) {
				Invoke ("StartResParticles", 2f);
				Invoke ("StopParticles", 5.5f);
			}
			countryTxt.text = Loca.GetString (dm.countries [countryID].countryName) + " " + Loca.GetString ("country.conquered");
			countryTxt.color = GlobalVars.playerColor;
			// A level-up keeps the banner up 1 s longer: 5.2 s instead of 4.2 s.
			if (lvlUp) {
				levelTxt.text = GlobalVars.pl.GetLevel ().ToString ();
				levelTxt.transform.parent.gameObject.SetActive (true);
				GlobalVars.mm.ShowNotification (1);
				Invoke ("HideShield", 5.2f);
			} else {
				levelTxt.transform.parent.gameObject.SetActive (false);
				Invoke ("HideShield", 4.2f);
			}
		} else {
			lostShield.SetActive (true);
			countryTxt.text = Loca.GetString (dm.countries [countryID].countryName) + " " + Loca.GetString ("country.lost");
			countryTxt.color = GlobalVars.enemyColor;
			// If the country's infection is 1 or more, the loss text is zombie-coloured.
			if (dm.countries [countryID].data.infection >= 1)
				countryTxt.color = GlobalVars.zombieColor;
			Invoke ("HideLostShield", 4.2f);
		}
	}

	void StartResParticles(){
		rEm.rateOverTime = 10;
	}

	void StopParticles(){
		rEm.rateOverTime = 0;
	}

	/// <summary>
	/// Runs when the conquest banner closes and checks end conditions. No countries left means the
	/// game is won. Exactly 5 left triggers, once per save, a 1.8× army boost for all AI countries,
	/// except in scenario 2.
	/// </summary>
	void HideShield(){
		if (dm.CountriesLeft () == 0) {
			CancelMove ();
			pl.GameWon ();
		} else if (dm.CountriesLeft () == 5 && !dm.data.playerD.natoFormed && dm.data.playerD.currentScenario != 2) {
			dm.data.playerD.natoFormed = true; // make sure it is called no more than once
			foreach (Country c in dm.countries) {
				if (!c.data.playerCountry) {
					c.data.army1 = Mathf.RoundToInt (1.8f * c.data.army1);
					if (dm.data.playerD.currentScenario == 1) { // in newbie scenario boost relations at least to optimal
						// Each relation below 0.9 is raised to the next step of 0.25, 0.5 or 0.9,
						// so 0.3 becomes 0.5.
						if (c.data.relation < 0.25f) {
							c.data.relation = 0.25f;
						} else if (c.data.relation < 0.5f) {
							c.data.relation = 0.5f;
						} else if (c.data.relation < 0.9f) {
							c.data.relation = 0.9f;
						}
						c.RefreshDisplay ();
					}
				}
			}
			GlobalVars.tut.NatoFormed ();
		}
		countryTxt.text = string.Empty;
		shield.SetActive (false);
	}

	void HideLostShield(){
		countryTxt.text = string.Empty;
		lostShield.SetActive (false);
	}

	/// <summary>
	/// Counts owned countries per continent index, which must be 0..5 to fit the six-slot array. An
	/// achievement is reported when a count equals the fixed number for that index: 4, 6, 9, 12, 2
	/// and 10. The callbacks ignore the result.
	/// </summary>
	void CheckContinents(){
		int[] ownedPerContinent = new int[6];
		foreach(Country c in dm.countries){
			if (c.data.playerCountry)
				ownedPerContinent[c.continent]++;
		}
		if (ownedPerContinent[0] == 4) {
			Social.ReportProgress ("ACHIEVEMENT_ID_CONTINENT_1", 100.0f, (bool success) => {
			});
		}
		if (ownedPerContinent[1] == 6) {
			Social.ReportProgress ("ACHIEVEMENT_ID_CONTINENT_2", 100.0f, (bool success) => {
			});
		}
		if (ownedPerContinent[2] == 9) {
			Social.ReportProgress ("ACHIEVEMENT_ID_CONTINENT_3", 100.0f, (bool success) => {
			});
		}
		if (ownedPerContinent[3] == 12) {
			Social.ReportProgress ("ACHIEVEMENT_ID_CONTINENT_4", 100.0f, (bool success) => {
			});
		}
		if (ownedPerContinent[4] == 2) {
			Social.ReportProgress ("ACHIEVEMENT_ID_CONTINENT_5", 100.0f, (bool success) => {
			});
		}
		if (ownedPerContinent[5] == 10) {
			Social.ReportProgress ("ACHIEVEMENT_ID_CONTINENT_6", 100.0f, (bool success) => {
			});
		}
	}

	/// <summary>
	/// Uses the first free spy slot, preferring 0, then 1, then 2, because each later check
	/// overwrites the earlier choice. With no free slot, nothing happens.
	/// </summary>
	public void SpyCountry(int id){
		int spyID = -1;
		if (pl.data.spyAvailable [2])
			spyID = 2;
		if (pl.data.spyAvailable [1])
			spyID = 1;
		if (pl.data.spyAvailable [0])
			spyID = 0;
		if (spyID != -1) {
			ScriptableObject.CreateInstance<SoundPlayer> ().Init ("spy");
			pl.data.spyAvailable [spyID] = false;
			// DateTime ticks are 100 ns each, so the spy level resets when the country was last
			// spied two days or more ago.
			if (DateTime.Now.Ticks - dm.countries [id].data.lastSpied >= 1728000000000L) {
				dm.countries [id].data.spyLevel = 0;
			}
			GlobalVars.eh.AddSpyEvent (spyID);
			GlobalVars.qm.FullfilQuest (2);
			GlobalVars.qm.FullfilQuest (5);
			dm.countries [id].data.spyLevel++;
			dm.countries [id].data.lastSpied = DateTime.Now.Ticks;
			// Effect 4 makes each spy action cost the target 10% of its army1, rounded up.
			if (dm.countries [id].hasEffect (4))
				dm.countries [id].data.army1 = Mathf.CeilToInt (0.9f * dm.countries [id].data.army1);
			// The estimate's error range shrinks as 0.4 / spyLevel^1.5: level 1 allows ±40% and
			// level 4 allows ±5%. spyLevel is at least 1 here because it was incremented above.
			float errorRatio = UnityEngine.Random.Range (1 - 0.4f / Mathf.Pow (dm.countries [id].data.spyLevel, 1.5f), 1 + 0.4f / Mathf.Pow (dm.countries [id].data.spyLevel, 1.5f));
			dm.countries[id].data.spiedArmy = Mathf.RoundToInt ((dm.countries [id].data.army1 + dm.countries [id].data.army2) * errorRatio);
			dm.countries [id].RefreshDisplay ();
			pl.RefreshSpyCDs ();
			pl.RefreshDisplay ();
		}
	}

	/// <summary>
	/// Stretches and rotates the UI arrow from start to target. The width is the 2D distance times
	/// 3.52, the height is fixed at 120, and the angle is the Atan2 of the offset expressed in the
	/// target's local axes.
	/// </summary>
	void DrawArrow(Transform start, Transform target, Color arrowColor) 
	{ 
		float dist = Vector2.Distance(start.position, target.position); 
		dist = dist * 3.52f;   
		Vector3 diff = (target.position - start.position); 
		diff = target.InverseTransformDirection(diff);
		float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		attackArrow.GetComponent<RectTransform> ().sizeDelta = new Vector2 (dist, 120);
		attackArrow.GetComponent<RectTransform> ().eulerAngles = new Vector3 (0, 0, angle);
		attackArrow.transform.position = start.position;
		attackArrow.color = arrowColor;
	}
}
