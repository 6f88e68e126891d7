/*
 * Shows the current scenario's icon and localized name each time the object is enabled, or hides
 * the panel instead; all values come from the shared data manager.
 */
using UnityEngine.UI;

using UnityEngine;

public class ScenarioLabel : MonoBehaviour
{
    public GameObject scenPanel;
    public Text scenLabel;
    public Image scenIcon;

    public Sprite[] scenSprites;

    private void OnEnable()
    {
        // Scenario 3 hides the panel and sets neither icon nor label.
        if(GlobalVars.dm.data.playerD.currentScenario == 3)
        {
            scenPanel.SetActive(false);
        }
        else
        {
            // Scenario 0 uses sprite index 2; any other scenario uses its number minus one, e.g.
            // scenario 2 shows scenSprites[1].
            if (GlobalVars.dm.data.playerD.currentScenario == 0)
            {
                scenIcon.sprite = scenSprites[2];
            }
            else
            {
                scenIcon.sprite = scenSprites[GlobalVars.dm.data.playerD.currentScenario - 1];
            }

            // The key is the number appended to the prefix, e.g. scenario 1 reads
            // "scenario.name1".
            scenLabel.text = Loca.GetString("scenario.name" + GlobalVars.dm.data.playerD.currentScenario);
            scenPanel.SetActive(true);
        }        
    }
}
