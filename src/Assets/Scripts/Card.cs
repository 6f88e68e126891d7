/*
 * Represents one game card. Start draws its cost, cost colour, artwork and rarity frame. A click
 * reaches whichever callback a card manager or collection manager registered, and playing the card
 * logs an analytics event and hands control to its cardBase component. FadeCard disables the
 * button and fades the card out while sliding it up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
public class Card : MonoBehaviour
{
    public int cardID;
    public int resCosts;
    public int resType;
    public int rarity;
    public bool inBooster;
    public int scenario;

    public Text resCostTxt;
    public Image resCostImg;
    public Image artWork;
    public GameObject cardNumber;
    public Sprite[] rarities;

    CardClicked toCall;

    public delegate void CardClicked(int id, Card caller);

    public int handPosition = -1;
    public int deckSlot = -1;

    void Start()
    {
        resCostTxt.text = resCosts.ToString("N0");
        // resType 0, 1 and 2 pick red, green and blue; any other value keeps the colour set on the
        // image.
        switch (resType)
        {
            case 0:
                resCostImg.color = GlobalVars.cardRed;
                break;
            case 1:
                resCostImg.color = GlobalVars.cardGreen;
                break;
            case 2:
                resCostImg.color = GlobalVars.cardBlue;
                break;
        }
        // Copying the material lets this card's texture change without touching other images that
        // share the original.
        artWork.material = new Material(artWork.material);
        // Artwork comes from a Resources texture named card plus the ID, for example card12.
        artWork.material.mainTexture = Resources.Load("card" + cardID) as Texture;

        // Rarity 0 keeps the sprite already on the Image; rarities needs at least three entries.
        if (rarity == 1)
        {
            GetComponent<Image>().sprite = rarities[1];
        }

        if (rarity == 2)
        {
            GetComponent<Image>().sprite = rarities[2];
        }
    }

    public void SetCardManager(int posi, CardClicked callThis)
    {
        handPosition = posi;
        toCall = callThis;
    }

    public void SetCollectionManager(CollectionManager toSet, CardClicked callThis, int deckSlotSet)
    {
        toCall = callThis;
        deckSlot = deckSlotSet;
    }

    public void OpenDetails()
    {
        // A card with no registered callback ignores clicks.
        if (toCall != null)
        {
            toCall(cardID, this);
        }
    }

    public void ActivateCard(CardManager caller)
    {
        string eventName = "cardPlayed";
        Dictionary<string, object> eventdata = new Dictionary<string, object>();
        eventdata.Add("card_id", cardID.ToString());

        // Logs a cardPlayed event with the card ID as a string, then lets the cardBase component
        // carry out the effect.
        Analytics.CustomEvent(eventName, eventdata);

        GetComponent<cardBase>().Activate(caller);
    }

    public string GetCardDescription()
    {
        return GetComponent<cardBase>().GetDescription();
    }

    public void ShowCardNumber(int number)
    {
        cardNumber.SetActive(true);
        // A count of zero is shown in red.
        if (number == 0)
        {
            cardNumber.GetComponentInChildren<Text>().color = Color.red;
        }
        else
        {
            cardNumber.GetComponentInChildren<Text>().color = Color.black;
        }
        cardNumber.GetComponentInChildren<Text>().text = number.ToString();
    }

    public void FadeCard()
    {
        GetComponent<Button>().enabled = false;
        StartCoroutine(FadeAnimation());
    }

    IEnumerator FadeAnimation()
    {
        Vector3 startPosi = GetComponent<RectTransform>().anchoredPosition;
        float fadePhase = 1.5f;
        // fadePhase drops by 0.05 about every 0.02 seconds, roughly 30 steps or 0.6 seconds; alpha
        // stays at 1 or above for the first ten steps, and the card rises 3 units per step, about
        // 90 in all.
        while (fadePhase > 0)
        {
            fadePhase -= 0.05f;
            yield return new WaitForSeconds(0.02f);
            Color fade = new Color(1f, 1f, 1f, fadePhase);
            artWork.color = fade;
            GetComponent<Image>().color = fade;
            resCostImg.color = new Color(resCostImg.color.r, resCostImg.color.g, resCostImg.color.b, fadePhase);
            resCostTxt.color = new Color(0f, 0f, 0f, fadePhase);

            startPosi.y += 3;
            GetComponent<RectTransform>().anchoredPosition = startPosi;
        }
    }
}
