/*
 * Waits delay seconds, fades the attached Image to zero alpha over fadeTime seconds, then destroys
 * its GameObject once the fade has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeMe : MonoBehaviour
{
    public float delay;
    public float fadeTime;
    void Start()
    {
        Invoke("StartFade", delay);
    }

    void StartFade()
    {
        GetComponent<Image>().CrossFadeAlpha(0, fadeTime, false);
        Invoke("KillThis", fadeTime);
    }

    void KillThis()
    {
        Destroy(this.gameObject);
    }
}
