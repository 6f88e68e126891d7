/*
 * Shows a compact card by loading the artwork for cardID into a per-instance copy of the material.
 * It then looks up the Card in GlobalVars.cm.allCards and picks this Image's frame sprite for
 * rarity 0, 1 or 2; any other rarity keeps the current sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillInCardSmall : MonoBehaviour
{
    public Image artWork;
    public Image backGround;
    public Sprite[] rarities;

    public void FillInCard(int cardID)
    {
        artWork.material = new Material(artWork.material);
        artWork.material.mainTexture = Resources.Load("card" + cardID) as Texture;
        Card data = GlobalVars.cm.allCards[cardID].GetComponent<Card>();

        if (data.rarity == 0)
        {
            GetComponent<Image>().sprite = rarities[0];
        }
        if (data.rarity == 1)
        {
            GetComponent<Image>().sprite = rarities[1];
        }
        if (data.rarity == 2)
        {
            GetComponent<Image>().sprite = rarities[2];
        }
    }
}
