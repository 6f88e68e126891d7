/*
 * Chooses a list entry's check-mark sprite from whether its scenario is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropDownDisable : MonoBehaviour
{
    public Image checkMark;
    public Sprite[] checkMarkSprites;
	// Use this for initialization
	void Start () {
        // The scenario index is the sibling index minus one, so an entry at 3 checks scenario 2;
        // unlocked gets sprite 0, locked gets sprite 1.
        if (GlobalVars.mm.ScenarioUnlocked(transform.GetSiblingIndex() - 1))
        {
            checkMark.sprite = checkMarkSprites[0];
        }
        else
        {
            checkMark.sprite = checkMarkSprites[1];
        }

    }
}
