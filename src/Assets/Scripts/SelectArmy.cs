/*
 * Lets the player split a country's army with a slider by pressing and holding on it. OnDrag
 * starts a 0.3 s hold timer and records the pointer. Update counts the timer down. If the pointer
 * stayed within 50 reference units, Update opens the slider and maps horizontal movement to the
 * share moved into army2. OnDrop then reads the holdTime sentinel: it either opens the country or
 * starts an army move with the split, and it always hides the slider. holdTime is the state these
 * three methods share.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectArmy : MonoBehaviour
{
    public GameObject slider;

    private bool dragging;
    private PointerEventData e;
    /// <summary>
    /// Pointer x when the slider opened; the split fraction is measured from here.
    /// </summary>
    private float saveX;
    /// <summary>
    /// Last pointer x handled, so the split is recomputed only when the pointer actually moves.
    /// </summary>
    private float newX;
    private MoveArmy ma;

    /// <summary>
    /// -1 when the pressed country had no army or selection was not allowed, which keeps Update
    /// from starting a drag.
    /// </summary>
    private int currentArmy;
    /// <summary>
    /// Kept even when the country has no army, so OnDrop can still open or select it.
    /// </summary>
    private int saveCountry;
    private Country[] countries;
    private DataManager dm;

    private Vector3 savePosition;
    private Vector3 offSet;

    public bool selectActive = true;

    /// <summary>
    /// Sentinel states: -10 idle or cancelled, 0.3 counting down after a press, -1 slider at zero,
    /// -2 a nonzero split chosen.
    /// </summary>
    private float holdTime = -10;

	// Use this for initialization
	void Start ()
    {
        dm = GlobalVars.dm;
        ma = GlobalVars.ma;
        countries = dm.countries;
    }

    public void OnDrag(int armyID)
    {
        saveCountry = armyID;
        holdTime = 0.3f;

        // A split is only possible when either army count is positive, no move is already selected
        // and selection is active.
        if ((dm.data.countryD[armyID].army1 > 0 || dm.data.countryD[armyID].army2 > 0) && !ma.selected && selectActive)
        {
            offSet = new Vector3();
            currentArmy = armyID;

            // In the Windows or Linux editor the mouse position is read; elsewhere the first touch
            // is read.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxEditor)
            {
                savePosition = Input.mousePosition;
            }
            else
            {
                savePosition = Input.touches[0].position;
            }
        }
        else
        {
            currentArmy = -1;
        }
    }

    public void OnDrop()
    {
        // -1 means the slider was left at zero. Above 0.15 means the release came within 0.15 s of
        // the 0.3 s press. Both count as a tap that opens the country.
        if (holdTime == -1 || holdTime > 0.15f)
        {
            if (!ma.selected)
            {
                Camera.main.GetComponent<ZoomMap>().enabl = true;
                ma.CancelMove();

                ma.selected = false;
                GlobalVars.mc.StartDrag();
                GlobalVars.mc.OpenCountry(saveCountry);
            }
        }
        else
        {
            if (currentArmy != -1)
            {
                // Only -2, a nonzero split, starts an army move; a cancelled drag (-10) does
                // nothing here.
                if ((dm.data.countryD[currentArmy].army1 > 0 || dm.data.countryD[currentArmy].army2 > 0) && !ma.selected && selectActive && holdTime == -2)
                {
                    Camera.main.GetComponent<ZoomMap>().enabl = true;
                    ma.MoveArmyTo(currentArmy);

                    ma.ShowCMDCosts(currentArmy);
                }
            }
        }
        
        slider.SetActive(false);
        dragging = false;
        if (ma.selected)
        {
            ma.SelectCountry(saveCountry);
        }

        // Resetting to -10 keeps Update's hold check from running again until the next press.
        holdTime = -10;
    }

    void Update () {

        // The countdown stops at the first frame that takes it to zero or just below, so it lands
        // in (-deltaTime, 0].
        if (holdTime > 0)
        {
            holdTime -= Time.deltaTime;
        }

        // This range is entered only from the countdown. Once the slider sets -1 or -2, or a
        // cancel sets -10, the check stops.
        if (holdTime <= 0f && holdTime > -1f && !ma.selected && currentArmy != -1)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                offSet = (savePosition - Input.mousePosition);
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    offSet.x = (savePosition.x - Input.touches[0].position.x);
                    offSet.y = (savePosition.y - Input.touches[0].position.y);
                }
            }
            // Scales pixels to an 800-wide reference, e.g. on a 1600-pixel screen a 100-pixel move
            // counts as 50.
            offSet *= (800f / Screen.width);
            // Moving more than 50 reference units on either axis during the hold cancels the
            // split, treating the gesture as a map drag.
            if (Mathf.Abs(offSet.x) > 50f || Mathf.Abs(offSet.x) < -50f || Mathf.Abs(offSet.y) > 50f || Mathf.Abs(offSet.y) < -50f)
            {
                dragging = false;
                holdTime = -10f;
            }
            else
            {
                GlobalVars.eh.popupOpen = true;
                dragging = true;
            }
        }

        if (dragging)
        {
            // On the first dragging frame army2 is merged back into army1, so the slider starts
            // from the whole army.
            if (!slider.activeSelf)
            {
                if (countries[currentArmy].data.army2 > 0)
                {
                    countries[currentArmy].data.army1 += countries[currentArmy].data.army2;
                    countries[currentArmy].data.army2 = 0;
                }
            
                Camera.main.GetComponent<ZoomMap>().enabl = false;
                slider.SetActive(true);
                slider.transform.position = GetComponent<Image>().transform.position;

                if (Application.platform == RuntimePlatform.Android)
                {
                    saveX = Input.touches[0].position.x;
                }
                else
                {
                    saveX = Input.mousePosition.x;
                }
            }

            float v = 0f;

            if (Application.platform == RuntimePlatform.Android)
            {
                v = Input.touches[0].position.x;
            }
            else
            {
                v = Input.mousePosition.x;
            }

            if (v != newX)
            {
                newX = v;
                float n = newX - saveX;
                // Rightward movement over 160 reference units maps to 0..1; leftward clamps to 0.
                // E.g. on an 800-pixel screen an 80-pixel move gives 0.5. Values below 0.1 snap to
                // 0.
                n = Mathf.Clamp(n * (800f / Screen.width), 0f, 160f) / 160f;
                if (n < 0.1f)
                {
                    n = 0f;
                }
                // Tells OnDrop whether the release should open the country (-1) or move the split
                // army (-2).
                if (n == 0f)
                {
                    holdTime = -1f;
                } else
                {
                    holdTime = -2f;
                }

                slider.GetComponent<Slider>().value = n;

                // The total is preserved; e.g. 1,000 troops at 0.5 become 500 in army2 and 500 in
                // army1.
                long count = countries[currentArmy].data.army1 + countries[currentArmy].data.army2;
                countries[currentArmy].data.army2 = Mathf.RoundToInt(n * count);
                countries[currentArmy].data.army1 = count - countries[currentArmy].data.army2;
                countries[currentArmy].RefreshDisplay();
                ma.RefreshAttacker(currentArmy, currentArmy, -16f);
            }
        }
	}
}
