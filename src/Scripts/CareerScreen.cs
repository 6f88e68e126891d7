/*
 * Draws the career screen in OnEnable: level, XP bar, talent ranks and tier locks. SkillTalent
 * opens a detail popup for one talent and sets whether it can be raised, and SkillCurrentTalent
 * raises it, logs an analytics event and redraws both. Talent points equal level minus one minus
 * points spent; talents 4–6 unlock after 10 spent points, 7–9 after 20 and 10 after 30.
 * currentTalent links the popup to SkillCurrentTalent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;

public class CareerScreen : MonoBehaviour {
	public TMP_Text currentLevel;
	public Text xpBarInfo;
	public Image xpBarFill;
	public Text[] skilled;
	public TMP_Text openPointsTxt;
	public TMP_Text detailsOpenPoints;
	public TMP_Text[] unlockTxt;
	public GameObject talentDetails;
	public Text talentTitle;
	public TMP_Text talentDesc;
	public Button skillBtn;
	public Text detailSkilled;
	public GameObject[] talentAvailable;
	public Image detailTalentImg;
	public Sprite[] talentImgs;
	public Sprite[] availableSprites;

	private int spentPoints;
	private int currentTalent;

	private void OnEnable () {
		currentLevel.text = GlobalVars.pl.GetLevel ().ToString ();
		// XP needed to finish level L is ceil(L^1.9·185+315); level 2 spans 500 to 1006, so its
		// bar shows progress out of 506.
		int maxXP = Mathf.CeilToInt (Mathf.Pow (GlobalVars.pl.GetLevel (), 1.9f) * 185.0f + 315.0f);
		int minXP = Mathf.CeilToInt (Mathf.Pow (GlobalVars.pl.GetLevel () - 1, 1.9f) * 185.0f + 315.0f);

		// Level 1 starts the bar from zero XP instead of 500.
		if (GlobalVars.pl.GetLevel () == 1) {
			minXP = 0;
		}

		xpBarInfo.text = (GlobalVars.dm.data.playerD.xp - minXP).ToString ("N0") + "/" + (maxXP - minXP).ToString ("N0") + Loca.GetString("general.xp");

		float fillValue = (float)(GlobalVars.dm.data.playerD.xp - minXP) / (float)(maxXP - minXP);
		// The full bar width is 415 units, scaled by the progress fraction.
		xpBarFill.GetComponent<RectTransform>().sizeDelta = new Vector2(fillValue * 415.0f, xpBarFill.GetComponent<RectTransform>().sizeDelta.y);

		spentPoints = GlobalVars.pl.GetSpentPoints ();

		for (int i = 0; i < 11; i++) {
			skilled [i].text = GlobalVars.dm.data.playerD.talents [i] + "/" + GlobalVars.talentLimits [i];
		}

		// Each level beyond the first gives one point; spent points are subtracted.
		int openPoints = GlobalVars.pl.GetLevel () - 1 - spentPoints;
		openPointsTxt.text = Loca.GetString ("career.available", openPoints.ToString());
		if (spentPoints >= GlobalVars.maxLevel) {
			openPointsTxt.text = Loca.GetString ("career.gold", "50");
		}

		// Shows the points still needed for each tier; replaced by the unlocked text once a tier
		// is reached.
		unlockTxt [0].text = Loca.GetString ("career.unlock", (10 - spentPoints).ToString ());
		unlockTxt [1].text = Loca.GetString ("career.unlock", (20 - spentPoints).ToString ());
		unlockTxt [2].text = Loca.GetString ("career.unlock", (30 - spentPoints).ToString ());

		if (spentPoints >= 10) {
			unlockTxt [0].text = Loca.GetString ("career.unlocked");
		}
		if (spentPoints >= 20) {
			unlockTxt [1].text = Loca.GetString ("career.unlocked");
		}
		if (spentPoints >= 30) {
			unlockTxt [2].text = Loca.GetString ("career.unlocked");
		}

		// Every marker is reset to shown with sprite 0 before the loop decides locks and hiding.
		foreach (GameObject g in talentAvailable) {
			g.SetActive (true);
			g.GetComponent<Image> ().sprite = availableSprites [0];
		}

		for (int i = 0; i < 11; i++) {
			bool found = false;

			// Locked talents keep their marker with sprite 1 and skip the hiding checks below.
			if (spentPoints < 30 && i == 10) {
				talentAvailable [i].GetComponent<Image> ().sprite = availableSprites [1];
				found = true;
			}

			if (spentPoints < 20) {
				if(i == 8 || i == 7 || i == 9){
					talentAvailable [i].GetComponent<Image> ().sprite = availableSprites [1];
					found = true;
				}
			}

			if (spentPoints < 10) {
				if(i == 6 || i == 5 || i == 4){
					talentAvailable [i].GetComponent<Image> ().sprite = availableSprites [1];
					found = true;
				}
			}

			// Unlocked talents hide their marker when no points are open or the talent is at its
			// limit.
			if (found != true && GlobalVars.pl.GetLevel () - 1 - spentPoints <= 0) {
				talentAvailable [i].SetActive (false);
			}

			if (found != true && GlobalVars.dm.data.playerD.talents [i] == GlobalVars.talentLimits [i]) {
				talentAvailable [i].SetActive (false);
			}
		}
	}

	public void SkillTalent (int which) {
		detailTalentImg.sprite = talentImgs [which];
		currentTalent = which;
		talentDetails.SetActive (true);
		// The dark overlay calls CloseDetails when closed.
		talentDetails.GetComponent<CloseClick> ().BlockClicks (CloseDetails, true);

		talentTitle.text = Loca.GetString ("career.talent" + which + "title");

		// Below the limit, the description shows the value at the next rank: talentValues 5 at
		// rank 2 shows 15.
		if (GlobalVars.dm.data.playerD.talents [which] < GlobalVars.talentLimits [which]) {
			talentDesc.text = Loca.GetString ("career.next") + " " + Loca.GetString ("career.talent" + which + "desc", (GlobalVars.talentValues [which] * (GlobalVars.dm.data.playerD.talents [which]+1)).ToString());
		} else {
			talentDesc.text = Loca.GetString ("career.talent" + which + "desc", (GlobalVars.talentValues [which] * GlobalVars.dm.data.playerD.talents [which]).ToString());
		}

		int openPoints = GlobalVars.pl.GetLevel () - 1 - spentPoints;

		if (openPoints == 0) {
			detailsOpenPoints.text = Loca.GetString ("career.available", "<color=#ff0000>" + openPoints.ToString () + "</color>");
		} else {
			detailsOpenPoints.text = Loca.GetString ("career.available", openPoints.ToString ());
		}

		// The checks run in order, so a tier lock message overwrites the max-rank message; the
		// button ends disabled if any check fails.
		skillBtn.interactable = true;
		if (GlobalVars.dm.data.playerD.talents [which] == GlobalVars.talentLimits [which]) {
			skillBtn.interactable = false;
			detailsOpenPoints.text = Loca.GetString ("career.max");
		}

		if (GlobalVars.pl.GetLevel () - 1 - spentPoints <= 0) {
			skillBtn.interactable = false;
		}

		if (spentPoints < 30 && which == 10) {
			skillBtn.interactable = false;
			detailsOpenPoints.text = Loca.GetString ("career.unlock", "<color=#ff0000>" + (30 - spentPoints).ToString () + "</color>");
		}

		if (spentPoints < 20) {
			if (which == 8 || which == 7 || which == 9) {
				skillBtn.interactable = false;
				detailsOpenPoints.text = Loca.GetString ("career.unlock", "<color=#ff0000>" + (20 - spentPoints).ToString () + "</color>");
			}
		}

		if (spentPoints < 10) {
			if (which == 6 || which == 5 || which == 4) {
				skillBtn.interactable = false;
				detailsOpenPoints.text = Loca.GetString ("career.unlock", "<color=#ff0000>" + (10 - spentPoints).ToString () + "</color>");
			}
		}

		detailSkilled.text = GlobalVars.dm.data.playerD.talents [which] + "/" + GlobalVars.talentLimits [which];
	}

	public void SkillCurrentTalent () {
		// There are no checks here; raising relies on skillBtn being disabled by SkillTalent when
		// the talent is locked, maxed or unaffordable.
		GlobalVars.dm.data.playerD.talents [currentTalent]++;

		Analytics.CustomEvent("skillTalent", new Dictionary<string, object>
			{
				{ "which", currentTalent.ToString() }
			}
		);

		// OnEnable is called directly to redraw the screen, then SkillTalent refreshes the popup
		// with the new rank.
		OnEnable ();
		SkillTalent (currentTalent);
	}

	public void CloseDetails () {
		talentDetails.SetActive (false);
	}

	public void CloseCareer () {
		GlobalVars.mm.CloseCareer ();
	}
}
