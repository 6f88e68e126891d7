using UnityEngine;

// Removes a one-shot sound's object once its clip has played.
public class KillSound : MonoBehaviour
{
    void Start()
    {
        AudioClip clip = GetComponent<AudioSource>().clip;
        Destroy(gameObject, (clip != null) ? clip.length : 0f);
    }
}
