/*
 * Persistent single-instance audio hub with one source for background music and one for effects.
 * Awake keeps the first instance across scenes, and Start begins the menu music. Music and the
 * button, game-over and win sounds check OthersManager's music or sound flags, while PlaySound and
 * Explosion play without checking, leaving that to callers such as BaseTank.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Фоновая музыка
    /// </summary>
    public AudioClip menusBackgroundMusic;
    public AudioClip[] gameBackgroundMusic;

    public AudioClip buttonSound;
    public AudioClip gameOverSound;
    public AudioClip winSound;
    public AudioClip explosion;



    /// <summary>
    /// Источник фоновой музыки
    /// </summary>
    public AudioSource bgMusicSource;

    /// <summary>
    /// Источник звуков
    /// </summary>
    public AudioSource soundSource;

    public static SoundManager instance = null;

    void Awake()
    {
        if (instance != null && instance != this)
            Destroy(this.gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        PlayMenusBackgroundMusic();
    }

    public void PlayMenusBackgroundMusic()
    {
        // The clip is swapped only when different, so returning to the menu does not restart menu
        // music already playing.
        if (bgMusicSource.clip != menusBackgroundMusic)
        {
            StopBackgroundMusic();
            bgMusicSource.clip = menusBackgroundMusic;
        }
        // Plays only if stopped and music is enabled, and sets full volume.
        if (!bgMusicSource.isPlaying && OthersManager.instance.info.isMusic)
        {
            bgMusicSource.Play();
            bgMusicSource.volume = 1;
        }
    }

    public void StopBackgroundMusic()
    {
        bgMusicSource.Stop();
    }

    public void PlayGameBackgroundMusic()
    {
        StopBackgroundMusic();
        if (OthersManager.instance.info.isMusic)
        {
            // Integer Random.Range excludes the maximum, so the index is 0 to Length - 1.
            bgMusicSource.clip = gameBackgroundMusic[Random.Range(0, gameBackgroundMusic.Length)];
            bgMusicSource.Play();
            bgMusicSource.volume = 1;
        }
    }
    public void PlayButton()
    {
        if (OthersManager.instance.info.isSound)
        {
            soundSource.PlayOneShot(buttonSound);
        }
        Debug.Log("PlayButton");
    }

    public void PlayGameOver()
    {
        if (OthersManager.instance.info.isSound)
        {
            soundSource.PlayOneShot(gameOverSound, 0.7f);
        }
    }

    public void PlayWin()
    {
        if (OthersManager.instance.info.isSound)
        {
            soundSource.PlayOneShot(winSound, 0.7f);
        }
    }

    public void PlaySound(AudioClip clip, float volumeScale = 1f)
    {
        // No sound-flag check here; PlayOneShot lets clips overlap, with volumeScale scaling the
        // source volume.
        soundSource.PlayOneShot(clip, volumeScale);
    }

    public void Explosion()
    {
        PlaySound(explosion, 1f);
    }
}
