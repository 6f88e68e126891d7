using UnityEngine;

/// <summary>
/// Plays the background music songs.
/// </summary>
public class PlayMusic : MonoBehaviour
{
    /// <summary>
    /// List of songs to choose from.
    /// </summary>
    public AudioClip[] songs;

    private AudioClip currentClip;

    private void Awake() => GlobalVars.pm = this;

    private void Start()
    {
        Object.DontDestroyOnLoad(this);

        this.NextSong();
    }

    /// <summary>
    /// Plays the next song.
    /// </summary>
    public void NextSong()
    {
        // Music plays only while the "sound" preference is 0. Any other value schedules nothing,
        // so the song chain stops until NextSong is called again.
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            if (this.currentClip != null)
            {
                // Each call plays an instantiated copy, so the previous copy is destroyed before
                // it is replaced.
                Object.Destroy(this.currentClip);
            }

            int songToPlay = Random.Range(0, this.songs.Length);
            this.currentClip = Object.Instantiate(this.songs[songToPlay]);
            this.GetComponent<AudioSource>().clip = this.currentClip;
            this.GetComponent<AudioSource>().Play();
            // Schedules the next call after the chosen song's length, so songs play back to back.
            this.Invoke("NextSong", this.songs[songToPlay].length);
        }
    }

    /// <summary>
    /// Stops the music.
    /// </summary>
    public void StopMusic() => this.GetComponent<AudioSource>().Stop();
}
