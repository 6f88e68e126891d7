/*
 * Registers as the global bermuda, enables its Button if bermuda is unlocked, and on AddPoints
 * unlocks card 21 and shows cthul while deeper stays positive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class CountBermuda : MonoBehaviour
{
    private DataManager dm;

    public GameObject cthul;

    public float deeper = -5;

    private void Start()
    {
        GlobalVars.bermuda = this;
        dm = GlobalVars.dm;
        Invoke("CheckActive",5);
    }

    void CheckActive()
    {
        if (dm.data.playerD.bermudaUnlocked)
        {
            GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
    }

    public void AddPoints()
    {
        if(deeper > 0 && dm.data.cardD.unlockedCards[21] == 0)
        {
            Analytics.CustomEvent("cthulhuFound", new Dictionary<string, object>());
            dm.data.cardD.unlockedCards[21] = 1;
            cthul.SetActive(true);
        }
    }

    private void Update()
    {
        // At the default -5 nothing happens; a non-negative deeper counts down per frame to just
        // below zero.
        if(deeper >= 0)
        {
            deeper-= Time.deltaTime;
        }
    }
}
