/*
 * Plays the click sound through a new SoundPlayer whenever Play is called.
 */
using UnityEngine;

public class BtnSound : MonoBehaviour
{

    public void Play()
    {
        ScriptableObject.CreateInstance<SoundPlayer>().Init("click", true);
    }
}
