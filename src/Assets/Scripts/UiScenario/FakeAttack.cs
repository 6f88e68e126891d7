/*
 * Plays a staged attack: three hits at delay, delay+2 and delay+4 seconds, then hides the
 * attacking unit at delay+5.5. Each hit shows the attack strength and a defender value 3,000 to
 * 11,999 higher, and emits smoke and sparks.
 */
using UnityEngine;
using UnityEngine.UI;

public class FakeAttack : MonoBehaviour
{
    public float delay;
    public Text attNr;
    public Text defNr;
    public Text cName;
    public string countryName;
    public ParticleSystem sparks;
    public ParticleSystem smoke;
    public GameObject attUnit;

    private int attStrength;

	// Use this for initialization
	void Start ()
    {
        // The strength is picked once and then shrinks with each hit.
        attStrength = UnityEngine.Random.Range(15000, 50000);

        Invoke("PlayHit", delay);
        Invoke("PlayHit", delay + 2f);
        Invoke("PlayHit", delay + 4f);

        Invoke("Hide", delay + 5.5f);
    }
    void PlayHit()
    {
        attUnit.SetActive(true);
        attUnit.GetComponent<Animation>().Play();
        cName.text = Loca.GetString(countryName);
        attNr.text = attStrength.ToString("N0");
        defNr.text = (attStrength + UnityEngine.Random.Range(3000, 12000)).ToString("N0");
        // The shown strength falls to 70% per hit, e.g. 20,000, then 14,000, then 9,800.
        attStrength = Mathf.RoundToInt(attStrength * 0.7f);
        smoke.Emit(30);
        sparks.Emit(10);
    }

    void Hide()
    {
        attUnit.SetActive(false);
    }
}
