/*
 * After a configurable delay, turns the object's image red. If a shield text is set, it shows the
 * shield's parent 1.3 seconds later with a random army number.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountryRed : MonoBehaviour
{
    public float delay;
    public Text armyShield;

	// Use this for initialization
	void Start ()
    {
        Invoke("TurnRed", delay);
	}

    private void TurnRed()
    {
        GetComponent<Image>().color = Color.red;
        if (armyShield != null)
        {
            Invoke("ShowShield", 1.3f);
        }
    }

    private void ShowShield()
    {
        // With int arguments the upper bound is excluded, giving 15,000 to 49,999.
        armyShield.text = UnityEngine.Random.Range(15000, 50000).ToString("N0");
        armyShield.transform.parent.gameObject.SetActive(true);
    }
}
