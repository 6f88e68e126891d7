using UnityEngine;

// Removes a one-shot sound's object once its clip has played.
public class KillSound : MonoBehaviour
{
    private float timeLeft;

    void Start()
    {
        AudioClip clip = GetComponent<AudioSource>().clip;
        timeLeft = (clip != null) ? clip.length : 0f;
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
