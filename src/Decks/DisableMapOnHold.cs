/*
 * Turns off the main camera's ZoomMap during a drag and turns it back on at drop, only if this
 * component turned it off.
 */
using UnityEngine;

public class DisableMapOnHold : MonoBehaviour
{
    bool isDisabled = false;

    public void DisableOnDrag()
    {
        Camera.main.GetComponent<ZoomMap>().enabl = false;
        isDisabled = true;
    }

    public void EnableOnDrop()
    {
        if (isDisabled)
        {
            Camera.main.GetComponent<ZoomMap>().enabl = true;
            isDisabled = false;
        }
    }
}
