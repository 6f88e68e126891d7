/*
 * Plays a sound from Resources/Sounds on a new GameObject, but only when the "sound" preference is
 * 0, which is also what an unset key returns; the sound either plays once and cleans itself up, or
 * loops until it is faded or destroyed.
 */
using UnityEngine;

public class SoundPlayer : ScriptableObject {

	private GameObject sfxOBJ;
	private AudioSource src;

	private float totalTime;
	/// <summary>
	/// -1 leaves the AudioSource at its default volume; the three-argument Init sets this field
	/// before delegating.
	/// </summary>
	private float volume = -1;
	private float fadeTime = -10;

	public void Init(string whatSound,bool autoDestroy, float vol){
		volume = vol;
		Init(whatSound,autoDestroy);
	}

	public void Init(string whatSound,bool autoDestroy = true){
		if(PlayerPrefs.GetInt("sound") == 0){
		
			sfxOBJ = new GameObject("SFX");
			src = sfxOBJ.AddComponent<AudioSource>();
			AudioClip clip = (AudioClip)Resources.Load("Sounds/"+whatSound, typeof(AudioClip));

			src.playOnAwake = false;
			src.clip = clip;
			src.loop = !autoDestroy;
			if(volume >= 0){
				src.volume = volume;
			}
			src.Play();

			// One-shot sounds hand cleanup to KillSound and destroy this instance, while looping
			// sounds keep it so that FadeOut or DestroySound can use it.
			if(autoDestroy){
				sfxOBJ.AddComponent<KillSound>();
				Destroy (this);
			}

		}
	}

	public void FadeOut(float duration){
		totalTime = duration;
		fadeTime = duration;
	}

    public void DestroySound()
    {
        if (sfxOBJ != null)
        {
            Destroy(sfxOBJ);
        }
        Destroy(this);
    }

	void Update () {
		
		if(fadeTime > -1){
			fadeTime -= Time.deltaTime;
		}

		if(fadeTime > 0){
			// Linear fade: with volume 0.8 and a 2 s fade, 0.5 s in gives 0.8 × 1.5 / 2 = 0.6.
			src.volume = volume * (fadeTime/totalTime);
		}

	}
}
