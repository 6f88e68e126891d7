/*
 * Fills a card view from a Card: localized name, description, cost, a tint for the resource type,
 * a frame and shine color for the rarity, artwork loaded from Resources, and a scenario backdrop.
 * The one-argument FillIn hides the count badge, and the two-argument form fills the card and then
 * shows the count through RefreshCount.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class FillInCard : MonoBehaviour
{
    public Text cardName;
    public TextMeshProUGUI cardDesc;
    public Text resCost;
    public Text cardCount;
    public GameObject cardCountObj;
    public Image resImg;
    public Image cardImg;
    public Sprite[] rarities;

    public Image artWork;
    public Image shine;
    public Image scenarioBG;
    public Sprite[] scenSprites;

    public void FillIn(Card data, int count)
    {
        FillIn(data);
        RefreshCount(count);
    }

    public void FillIn(Card data)
    {
        // Hidden on every fill; only RefreshCount turns the badge back on.
        cardCountObj.SetActive(false);
        cardName.text = Loca.GetString("cards.name" + data.cardID);
        cardDesc.text = data.GetCardDescription();
        resCost.text = data.resCosts.ToString("N0");

        // A resType outside 0–2 leaves whatever tint the image already had.
        switch (data.resType)
        {
            case 0:
                resImg.color = GlobalVars.cardRed;
                break;
            case 1:
                resImg.color = GlobalVars.cardGreen;
                break;
            case 2:
                resImg.color = GlobalVars.cardBlue;
                break;
        }

        // rarity indexes rarities directly, so it must be a valid index into that array.
        cardImg.sprite = rarities[data.rarity];
        switch (data.rarity)
        {
            case 0:
                shine.color = Color.white;
                break;
            case 1:
                shine.color = new Color(0.65f, 0.7f, 1);
                break;
            case 2:
                shine.color = new Color(0.9f, 0.7f, 0.45f);
                break;
        }
        // Copying the material first means the texture change affects only this card, not other
        // images sharing the original material.
        artWork.material = new Material(artWork.material);
        // Resources.Load returns null when no asset matches, which leaves mainTexture null.
        artWork.material.mainTexture = Resources.Load("card" + data.cardID) as Texture;
        // Turned off on every fill so a reused view does not keep an earlier card's backdrop; only
        // scenario 2 shows it.
        scenarioBG.gameObject.SetActive(false);
        if(data.scenario == 2)
        {
            scenarioBG.gameObject.SetActive(true);
            scenarioBG.sprite = scenSprites[0];
        }
    }

    public void RefreshCount(int newCount)
    {
        // A count of 0 is drawn in red, any other count in black.
        if (newCount == 0)
        {
            cardCount.color = Color.red;
        }
        else
        {
            cardCount.color = Color.black;
        }

        cardCount.text = newCount.ToString("N0");
        cardCountObj.SetActive(true);
    }

    void RefreshDescription()
    {
        cardDesc.gameObject.SetActive(true);
    }
}
