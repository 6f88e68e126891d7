/*
 * Lets an empty deck slot report clicks by passing its stored slot number to a registered
 * callback.
 */
using UnityEngine;

public class EmptyCard : MonoBehaviour
{
    private int slotID = -1;
    private CardClicked toCall;

    public void RegisterCaller(int slot, CardClicked setTo)
    {
        slotID = slot;
        toCall = setTo;
    }

    public void Click()
    {
        // RegisterCaller must run first; until then toCall is null and invoking it throws.
        toCall(slotID);
    }

    public delegate void CardClicked(int slot);
}
