/*
 * Runs the card hand. It deals three cards from the saved deck, shows the next card as a preview,
 * opens a detail view, and plays or discards the chosen card. ActivateCard either acts at once or
 * asks for a country through ShowCountrySelection, CountrySelected and ConfirmApplyCard. The card
 * then comes back through DiscardCard, ReplaceCthulhuInDeck or CreateRandomCard. Discarding fades
 * the card, advances deckPosition and saves. Then DestroyCard (after 2 s) and CreateNewCard (0.3 s
 * later) refill the slot. currentCard and savedPosition carry the chosen card across these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using GooglePlayGames;

public class CardManager : MonoBehaviour {

	public GameObject handPanel;
	public GameObject cardPanel;
	public GameObject cardResPanel;

	public List<GameObject> allCards;
	public GameObject detailView;
	public GameObject blockClicks;

	public Text[] resDisplayTxt;
	public GameObject[] notenoughResTxt;
	public Sprite[] cardResIcons;
	public FillInCard fillIn;
	public Button useBtn;
	public Button discardBtn;
	public GameObject effectPrefab;

	/// <summary>
	/// These are indexed by hand slot 0–2. They play when a replacement is drawn into a slot, or
	/// all three at once when the deck wraps.
	/// </summary>
	public Animation[] deckCardAnis;

	/// <summary>
	/// The card waiting for a country choice, and the target rule it asked for (0 = own country, 1
	/// = other country, 2 = any).
	/// </summary>
	cardBase saveCallback;
	int saveCountryID;
	int savedTarget;
	public GameObject countrySelectPanel;
	public Button confirmCardDeploy;
	public TextMeshProUGUI cardDescription;
	public Text countryError;
	public GameObject countrySelectPrefab;
	GameObject currentCountrySelection;

	public FillInCardSmall cardPreview;

	/// <summary>
	/// Slots 0–2 are the playable cards; slot 3 is the preview of the next deck card.
	/// </summary>
	GameObject[] hand;
	Card currentCard;
	int savedPosition;
	/// <summary>
	/// This is true from DiscardCard until DestroyCard; while it is true, ShowDetails ignores
	/// clicks so that no card opens mid-fade.
	/// </summary>
	bool discarding;

	DataManager dm;

	void Awake() {
		GlobalVars.cm = this;
	}

	// Use this for initialization
	void Start () {
		dm = GlobalVars.dm;
	}

	public void CreateHand() {
		hand = new GameObject[4];
		//Create the initial card hand
		if(dm.data.cardD.deckPosition == 0) {
			for(int i = 0; i < 3; i++) {
				dm.data.cardD.currentHand[i] = dm.data.cardD.deck[i];
			}
			dm.data.cardD.deckPosition = 2;
		}

		for(int i = 0; i < 3; i++) {
			// A value of -1 marks a slot emptied after the last deck card was drawn.
			if(dm.data.cardD.currentHand[i] != -1) {
				hand[i] = Instantiate(allCards[dm.data.cardD.currentHand[i]]);
				hand[i].transform.SetParent(handPanel.transform, false);
				// Slots sit 100 units apart: slot 0 at x=102, slot 1 at 2, slot 2 at -98.
				hand[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(-100*i + 102, -18);
				hand[i].GetComponent<Card>().SetCardManager(i, ShowDetails);
			}
		}
		CreateNextCard();
	}

	public void DestroyHand() {
		if(hand != null) {
		for(int i = 0; i < 4; i++) {
				if(hand[i] != null) {
					Destroy(hand[i]);
				}
			}
		}
	}

	public void ShowDetails(int cardID, Card caller) {
		// Blocks opening a card during the 2-second discard fade.
		if(!discarding) {
			Camera.main.GetComponent<ZoomMap>().enabl = false;
			useBtn.interactable = true;
			fillIn.FillIn(caller);

			// Discarding without playing costs one command point (see DiscardOpenedCard), so the
			// option is disabled at zero.
			if(dm.data.playerD.cmdPoints == 0) {
				discardBtn.interactable = false;
			} else {
				discardBtn.interactable = true;
			}

			ScriptableObject.CreateInstance<SoundPlayer>().Init("open", true);
			resDisplayTxt[caller.resType].text = dm.data.playerD.cardResources[caller.resType].ToString("N0");

			// The Use button is disabled when the card's resource is short; UseCard checks again
			// anyway.
			if(caller.resCosts > dm.data.playerD.cardResources[caller.resType]) {
				useBtn.interactable = false;
				notenoughResTxt[caller.resType].SetActive(true);
			} else {
				notenoughResTxt[caller.resType].SetActive(false);
			}

			// Shows only the counter for the resource this card costs.
			for(int i = 0; i < 3; i++) {
				resDisplayTxt[i].transform.parent.gameObject.SetActive(false);
			}
			resDisplayTxt[caller.resType].transform.parent.gameObject.SetActive(true);
			currentCard = caller;
			detailView.SetActive(true);
			// HideDetails is registered with the click blocker so that closing it restores map
			// zoom.
			blockClicks.GetComponent<CloseClick>().BlockClicks(HideDetails, true);
		}
	}

	public void HideDetails() {
		Camera.main.GetComponent<ZoomMap>().enabl = true;
		detailView.SetActive(false);
	}

	public void UseCard() {
		if(dm.data.playerD.cardResources[currentCard.resType] >= currentCard.resCosts) {
			// The slot is remembered before activation, because a card waiting on a country choice
			// discards later, when only savedPosition still identifies its slot.
			savedPosition = currentCard.handPosition;
			blockClicks.GetComponent<CloseClick>().Close();
			currentCard.ActivateCard(this);
		}
	}

	public void DiscardOpenedCard() {
		savedPosition = currentCard.handPosition;
		DiscardCard(false);
		GlobalVars.pl.ChangeCmdPoints(-1);
		blockClicks.GetComponent<CloseClick>().Close();
	}

	public void DiscardCard() {
		DiscardCard(true);
	}
	
	/// <summary>
	/// used=true charges the card's resource cost and counts quests and an achievement; used=false
	/// (a plain discard) skips them.
	/// </summary>
	public void DiscardCard(bool used) {
		currentCard.FadeCard();
		// Before the increment, a value below 9 means a replacement will be drawn into this slot.
		// A value of 11 means this play ends the round and all three slots are re-dealt.
		if(dm.data.cardD.deckPosition < 9) {
			deckCardAnis[savedPosition].Play();
		}
		if(dm.data.cardD.deckPosition == 11) {
			deckCardAnis[0].Play();
			deckCardAnis[1].Play();
			deckCardAnis[2].Play();
		}
		
		discarding = true;
		if(used) {
			GlobalVars.pl.ChangeCardRes(currentCard.resType, -currentCard.resCosts);
			GlobalVars.qm.FullfilQuest(1);
			GlobalVars.qm.FullfilQuest(16);
			PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 1, (bool success) => {
			});
		}
		dm.data.cardD.currentHand[savedPosition] = -1;
		// Worked example: from position 9 the new position 10 draws nothing and the slot stays -1.
		// Positions 10 and 11 leave the slot empty too. At 12 the position resets to 0, which
		// CreateNewCard answers by re-dealing the whole hand.
		dm.data.cardD.deckPosition++;
		dm.data.cardD.cardsPlayed++;
		if(dm.data.cardD.deckPosition < 10) {
			dm.data.cardD.currentHand[savedPosition] = dm.data.cardD.deck[dm.data.cardD.deckPosition];
		} else if(dm.data.cardD.deckPosition == 12) {
			dm.data.cardD.deckPosition = 0;
		}
		dm.SaveData();
		StartCoroutine(GlobalVars.com.LogCardPlayed(currentCard.cardID));
		// The delay lets FadeCard run before the object is removed.
		Invoke("DestroyCard", 2);
	}

	void DestroyCard() {
		Destroy(currentCard.gameObject);
		discarding = false;
		Invoke("CreateNewCard", 0.3f);
	}

	void CreateNewCard() {
		// Positions 10 and 11 fall through both branches, so the emptied slot stays empty until
		// the wrap to 0.
		if(dm.data.cardD.deckPosition < 10 && dm.data.cardD.deckPosition != 0) {
			// The preview is destroyed immediately so that CreateNextCard can rebuild slot 3 for
			// the new position.
			DestroyImmediate(hand[3]);
			hand[savedPosition] = Instantiate(allCards[dm.data.cardD.deck[dm.data.cardD.deckPosition]]);
			hand[savedPosition].transform.SetParent(handPanel.transform, false);
			hand[savedPosition].GetComponent<RectTransform>().anchoredPosition = new Vector2(-100*savedPosition + 102, -18);
			hand[savedPosition].GetComponent<Card>().SetCardManager(savedPosition, ShowDetails);
			dm.data.cardD.currentHand[savedPosition] = dm.data.cardD.deck[dm.data.cardD.deckPosition];
			CreateNextCard();
		} else if(dm.data.cardD.deckPosition == 0) {
			DestroyImmediate(hand[3]);
			CreateHand();
		}
	}

	/// <summary>
	/// Called by card21 instead of DiscardCard. It destroys the card at once, with no fade or
	/// discarding flag, and does not log or count an achievement.
	/// </summary>
	public void ReplaceCthulhuInDeck() {
		GlobalVars.qm.FullfilQuest(1);
		GlobalVars.pl.ChangeCardRes(currentCard.resType, -currentCard.resCosts);
		Destroy(currentCard.gameObject);
		dm.data.cardD.cardsPlayed++;
		// This retries random indices until it lands on a prefab that has inBooster set and
		// scenario 0. At least one such prefab must exist, or the loop never ends.
		int replaceID = Random.Range(0, allCards.Count);
		while(allCards[replaceID].GetComponent<Card>().inBooster == false || allCards[replaceID].GetComponent<Card>().scenario != 0) {
			replaceID = Random.Range(0, allCards.Count);
		}
		
		// Deck entries 0–9 are rewritten before the deck advances, so a copy of card 21 that is
		// due to be drawn next is already replaced.
		for(int i = 0; i < 10; i++) {
			if(dm.data.cardD.deck[i] == 21) {
				dm.data.cardD.deck[i] = replaceID;
			}
		}
		dm.data.cardD.currentHand[savedPosition] = -1;
		dm.data.cardD.deckPosition++;
		if(dm.data.cardD.deckPosition < 10) {
			dm.data.cardD.currentHand[savedPosition] = dm.data.cardD.deck[dm.data.cardD.deckPosition];
		} else if(dm.data.cardD.deckPosition == 12) {
			dm.data.cardD.deckPosition = 0;
		}
		dm.SaveData();
		Invoke("CreateNewCard", 0.3f);
	}

	/// <summary>
	/// Used by card20. It puts a random eligible card straight into the freed slot without
	/// advancing the deck or touching the preview.
	/// </summary>
	public void CreateRandomCard() {
		GlobalVars.qm.FullfilQuest(1);
		GlobalVars.pl.ChangeCardRes(currentCard.resType, -currentCard.resCosts);
		Destroy(currentCard.gameObject);
		dm.data.cardD.cardsPlayed++;
		int replaceID = Random.Range(0, allCards.Count);
		while(allCards[replaceID].GetComponent<Card>().inBooster == false || allCards[replaceID].GetComponent<Card>().scenario != 0) {
			replaceID = Random.Range(0, allCards.Count);
		}

		hand[savedPosition] = Instantiate(allCards[replaceID]);
		hand[savedPosition].transform.SetParent(handPanel.transform, false);
		hand[savedPosition].GetComponent<RectTransform>().anchoredPosition = new Vector2(-100*savedPosition + 102, -18);
		hand[savedPosition].GetComponent<Card>().SetCardManager(savedPosition, ShowDetails);
		// currentHand stores the new prefab's cardID, not its index in allCards.
		dm.data.cardD.currentHand[savedPosition] = allCards[replaceID].GetComponent<Card>().cardID;

	}

	void CreateNextCard() {
		// Below 9 the preview is the next deck entry; example: position 2 previews deck[3]. From 9
		// on it previews deck[0], the first card of the next round.
		if(dm.data.cardD.deckPosition < 9) {
			hand[3] = Instantiate(allCards[dm.data.cardD.deck[dm.data.cardD.deckPosition+1]]);
			hand[3].transform.SetParent(handPanel.transform, false);
			hand[3].GetComponent<RectTransform>().anchoredPosition = new Vector2(202, -18);
		} else {
			hand[3] = Instantiate(allCards[dm.data.cardD.deck[0]]);
			hand[3].transform.SetParent(handPanel.transform, false);
			hand[3].GetComponent<RectTransform>().anchoredPosition = new Vector2(202, -18);
		}
	}

	public void ShowCountrySelection(int targetType, cardBase callback) {
		confirmCardDeploy.interactable = false;
		// Each country is switched into card-target mode, and CancelCardAction undoes this.
		foreach(Country c in dm.countries) {
			c.RegisterCard();
		}
		savedTarget = targetType;
		saveCallback = callback;
		countrySelectPanel.SetActive(true);
		cardDescription.text = Loca.GetString("combat.notarget");
		GlobalVars.mc.BlockCountry(true);
		GlobalVars.mm.HideMenuBtns();
		HideCardPanels();
		GlobalVars.eh.popupOpen = true;
		cardPreview.FillInCard(currentCard.cardID);
		countryError.text = string.Empty;
	}

	public void CountrySelected(int countryID) {
		cardDescription.text = Loca.GetString("combat.target") + " " + Loca.GetString(dm.countries[countryID].countryName);
		// The target rule comes from the card. Type 0 needs a player country, type 1 needs a
		// non-player country, and type 2 accepts any country.
		if((savedTarget == 0 && dm.countries[countryID].data.playerCountry) 
			|| (savedTarget == 1 && !dm.countries[countryID].data.playerCountry)
			|| savedTarget == 2) {
			confirmCardDeploy.interactable = true;
			saveCountryID = countryID;
			countryError.text = string.Empty;
		} else {
			confirmCardDeploy.interactable = false;
			if(savedTarget == 0) {
				countryError.text = Loca.GetString("cards.targetown");
			} if(savedTarget == 1) {
				countryError.text = Loca.GetString("cards.targetother");
			}
		}
		// The card's own check runs on top of the target rule. Its message is shown only if the
		// target rule produced no error.
		if(!string.IsNullOrEmpty(saveCallback.ValidTarget(countryID))) {
			confirmCardDeploy.interactable = false;
			if(countryError.text == string.Empty) {
				countryError.text = saveCallback.ValidTarget(countryID);
			}
		}
		// A single selection marker is created once and then moved onto each newly clicked
		// country's first child Image, stretched to fill it with zero offsets.
		if(currentCountrySelection == null) {
			currentCountrySelection = Instantiate(countrySelectPrefab);
			currentCountrySelection.transform.SetParent(dm.countries[countryID].GetComponentInChildren<Image>().transform, false);
			currentCountrySelection.transform.position = dm.countries[countryID].GetComponentInChildren<Image>().transform.position;
			currentCountrySelection.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
			currentCountrySelection.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
		} else {
			currentCountrySelection.transform.SetParent(dm.countries[countryID].GetComponentInChildren<Image>().transform, false);
			currentCountrySelection.transform.position = dm.countries[countryID].GetComponentInChildren<Image>().transform.position;
			currentCountrySelection.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
			currentCountrySelection.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
		}
	}

	public void ConfirmApplyCard() {
		// The selection UI is torn down before Select runs, so the card's effect and its
		// DiscardCard happen with the normal panels restored.
		CancelCardAction();
		saveCallback.Select(saveCountryID);
	}

	public void CancelCardAction() {
		foreach(Country c in dm.countries) {
			c.UnregisterCard();
		}
		countrySelectPanel.SetActive(false);
		GlobalVars.mc.BlockCountry(false);
		Destroy(currentCountrySelection);
		GlobalVars.mm.ShowMenuBtns();
		ShowCardPanels();
		GlobalVars.eh.popupOpen = false;
	}

	public void HideCardPanels() {
		cardPanel.SetActive(false);
		cardResPanel.SetActive(false);
	}

	public void ShowCardPanels() {
		// The panels come back only after the tutorial allows the hand to be shown.
		if(GlobalVars.tut.showHand) {
			cardPanel.SetActive(true);
			cardResPanel.SetActive(true);
			GlobalVars.pl.StopCardResAni();
		}
	}

	/// <summary>
	/// Starts at 1.0 and adds 0.02 + 0.01·enlistPlayed for each hand slot holding card id 38.
	/// Worked example: one copy with enlistPlayed 3 gives 1.05; two copies give 1.10.
	/// </summary>
	public float GetEnlistBonus() {
		float percentage = 1f;
		for(int i = 0; i < 3; i++) {
			if(dm.data.cardD.currentHand[i] == 38) {
				percentage = percentage + 0.02f + 0.01f * dm.data.cardD.enlistPlayed;
			}
		}
		return percentage;
	}
}
