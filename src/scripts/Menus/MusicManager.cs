using UnityEngine;

/// <summary>
/// Plays the background music and stops it at the end of a mission (victory or game over).
/// When its object is kept across scenes (DontDestoryOnlyOneInstance), the copy that each new scene brings
/// starts the kept one's music again before that copy is destroyed.
/// </summary>
public class MusicManager : MonoBehaviour
{
    private static MusicManager instance;

    public AudioSource musicSource; //this object's AudioSource when empty
    public bool playOnStart = true;

    public static MusicManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MusicManager>();
            }

            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            //The music of an earlier scene is still alive: a new scene has started.
            instance.PlayMusic();
            return;
        }

        instance = this;
        if (musicSource == null)
        {
            musicSource = GetComponent<AudioSource>();
        }
    }

    void Start()
    {
        if (instance == this && playOnStart)
        {
            PlayMusic();
        }
    }

    /// <summary>
    /// Starts the music, unless it already plays.
    /// </summary>
    private void PlayMusic()
    {
        if (musicSource != null && !musicSource.isPlaying)
        {
            musicSource.Play();
        }
    }

    /// <summary>
    /// Stops the music.
    /// </summary>
    public void StopMusic()
    {
        if (musicSource != null)
        {
            musicSource.Stop();
        }
    }
}
