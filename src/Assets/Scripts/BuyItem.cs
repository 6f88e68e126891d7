/*
 * Forwards a shop item click to the Shop set by RegisterShop, with its item ID and this object's
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyItem : MonoBehaviour
{
    Shop caller;
    int itemID;

    public void RegisterShop(Shop called, int id)
    {
        caller = called;
        itemID = id;
    }

    public void BuyIt()
    {
        caller.ShowItemDetails(itemID, transform.position);
    }
}
