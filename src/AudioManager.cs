/*
 * Plays the game's music and sound effects through one persistent object made on first use of
 * SharedInstance, which builds three child AudioSources: main music, an extra one-shot clip, and
 * effects. Music and effects each have an on/off flag kept in PlayerPrefs as 1 or 0, read as 1
 * when unset, and the tap, button, music and extra-clip methods check their flag before playing.
 * An extra clip fades the main music and brings it back through ResumeCurrentMusic once the clip's
 * length has passed. Clips are loaded from Resources by name in Init.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    //Sound clips
    private AudioSource musicSource;
    private AudioSource musicExtraSource;
    private AudioSource sfxSource;
    private AudioClip buttonClip;
    private AudioClip tapClip;
    private AudioClip bgClip;
    private AudioClip gameplayBGClip;  //gameplay

    private static AudioManager _instance;
    private AudioManager() { }

    public static AudioManager SharedInstance
    {
        get
        {
            // The first read makes a new GameObject, keeps it across scene loads and runs Init, so
            // the sources and clips exist before the instance is returned.
            if (_instance == null)
            {
                _instance = new GameObject("_AudioManager").AddComponent<AudioManager>();
                DontDestroyOnLoad(_instance.gameObject);

                _instance.Init();
            }
            return _instance;
        }
    }

    // Use this for initialization
    void Init()
    {
        musicSource = new GameObject("bg music src").AddComponent<AudioSource>();
        musicExtraSource = new GameObject("bg music extra src").AddComponent<AudioSource>();
        sfxSource = new GameObject("sfx src").AddComponent<AudioSource>();

        // Parenting the sources under this object makes them persist across scene loads along with
        // it.
        musicSource.transform.parent = transform;
        musicExtraSource.transform.parent = transform;
        sfxSource.transform.parent = transform;

        //Assigning clips
        buttonClip = Resources.Load<AudioClip>("open");
        tapClip = Resources.Load<AudioClip>("click");
        bgClip = Resources.Load<AudioClip>("theme");
        gameplayBGClip = Resources.Load<AudioClip>("game");
    }

    public bool IsMusicEnabled()
    {
        return PlayerPrefs.GetInt("_isAudioEnabled", 1) == 1;
    }

    public bool IsSfxEnabled()
    {
        return PlayerPrefs.GetInt("_isSfxEnabled", 1) == 1;
    }

    public void ToggleMusicSettings()
    {
        int val = PlayerPrefs.GetInt("_isAudioEnabled", 1);
        // Flips the stored flag: 1 becomes 0 and 0 becomes 1; since an unset flag reads as 1, the
        // first toggle turns music off.
        val = 1 - val;
        PlayerPrefs.SetInt("_isAudioEnabled", val);

        if (val == 0)
        {
            // Music is paused rather than stopped, so switching it back on resumes the same clip
            // from where it was.
            PauseBackGroundMusic();
        }
        else
        {
            ResumeCurrentMusic();
        }
    }

    public void ToggleSfxSettings()
    {
        int val = PlayerPrefs.GetInt("_isSfxEnabled", 1);
        val = 1 - val;
        // Effects need only the flag; the next tap or button sound reads it.
        PlayerPrefs.SetInt("_isSfxEnabled", val);
    }

    public void PlayTapSound()
    {
        if (!IsSfxEnabled())
            return;

        sfxSource.PlayOneShot(tapClip);
    }

    public void PlayAssetCacheSound(string key)
    {
        // Hands the key to AssetCache without checking either the music or the effects flag.
        AssetCache.instance.PlayAudio(key);
    }

    public void PlayButtonClickedSound(AudioClip clip = null)
    {
        if (!IsSfxEnabled())
            return;

        if (clip == null)
        {
            //Use the default one
            sfxSource.PlayOneShot(buttonClip);
        }
        else
        {
            sfxSource.PlayOneShot(clip);
        }
    }

    public void PlayBackgroundMusic(bool isCrossFade = true, float volume = 0f, AudioClip clip = null)
    {
        if (!IsMusicEnabled())
            return;

        // A volume of 0 means keep the current volume: passing 0.5 sets 0.5, but this call cannot
        // set the volume to 0.
        if (volume != 0)
            musicSource.volume = volume;

        if (isCrossFade)
        {
        }

        if (clip != null)
        {
            musicSource.clip = clip;
        }
        else
        {
            musicSource.clip = bgClip;
        }

        musicSource.loop = true;
        musicSource.Play();
    }

    public void PlayExtraSoundClip(AudioClip clip)
    {
        if (!IsMusicEnabled())
            return;

        // The main music fades (FadeOut is given this component and 0.5) while the extra source
        // plays the clip once at full volume.
        musicSource.FadeOut(this, 0.5f);
        StartCoroutine(PlayExtraSoundClip_Coroutine(clip));
    }

    IEnumerator PlayExtraSoundClip_Coroutine(AudioClip clip)
    {
        musicExtraSource.volume = 1.0f;
        musicExtraSource.clip = clip;
        musicExtraSource.loop = false;
        musicExtraSource.Play();

        // After the clip's length, ResumeCurrentMusic restarts the main music if music is enabled
        // and it is not already playing.
        yield return new WaitForSeconds(clip.length);
        ResumeCurrentMusic();
    }

    public void StopAssetCacheSound()
    {
        musicExtraSource.FadeOut(this, 0.5f);
        ResumeCurrentMusic();
    }


    public void PlayGamePlayMusic(bool isCrossFade = true, float volume = 0f, AudioClip clip = null)
    {
        if (!IsMusicEnabled())
            return;

        if (volume != 0)
            musicSource.volume = volume;

        if (isCrossFade)
        { 
        }

        if (clip != null)
        {
            musicSource.clip = clip;
        }
        else
        {
            musicSource.clip = gameplayBGClip;
        }

        musicSource.loop = true;
        musicSource.Play();
    }

    public void PauseBackGroundMusic()
    {
        musicSource.Pause();
    }

    public void StopBackGroundMusic()
    {
        musicSource.Stop();
    }

    public void ResumeCurrentMusic()
    {
        if (!IsMusicEnabled())
            return;

        // Returning here keeps a call made during playback from restarting the track.
        if (musicSource.isPlaying)
            return;

        // With no clip assigned yet, this falls back to PlayBackgroundMusic with its defaults,
        // which select the theme clip.
        if (musicSource.clip == null)
        {
            PlayBackgroundMusic();
        }
        else
        {
            musicSource.Play();
        }
    }
}
