/*
 * Keeps a single music player alive across scene loads and fades its volume. The first instance to
 * wake becomes the shared instance and survives scene changes, later copies destroy themselves,
 * and the static Volume reads and writes that instance's AudioSource, so it needs the instance to
 * exist. InitializeMusic caps the starting volume once, StartMusic fades in from silence to the
 * saved music volume, and QuietMusic cancels any running fade and fades out over half the time.
 */
using UnityEngine;

/// <summary>
/// Allows persistent playing of music across scenes
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance
    {
        get { return _instance; }
    }

    public static float Volume
    {
        get { return _instance.AudioSource.volume; }
        set { _instance.AudioSource.volume = value; }
    }

    public static float DefaultVolume = 0.55f;

    private enum Fade { In, Out };
    
    private static MusicManager _instance;

    public AudioSource AudioSource;

    private bool _initialized;
    private float fadeTime = 5f;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            AudioSource = GetComponent<AudioSource>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
    }

    public void InitializeMusic()
    {
        if (!_initialized)
        {
            // Caps the stored setting at DefaultVolume: a setting of 0.8 gives 0.55, while a
            // setting of 0.3 stays 0.3.
            Volume = SettingsMenu.MusicVolume > DefaultVolume ? DefaultVolume : SettingsMenu.MusicVolume;
        }
        _initialized = true;
    }

    public void StartMusic()
    {
        if (PlayerPrefs.GetFloat("Music Volume", DefaultVolume) > 0)
        {
            AudioSource.volume = 0;
            StartCoroutine(FadeAudio(fadeTime, Fade.In));
        }
    }

    private System.Collections.IEnumerator FadeAudio(float timer, Fade fadeType)
    {
        float start = fadeType == Fade.In ? 0.0f : PlayerPrefs.GetFloat("Music Volume", DefaultVolume);
        float end = fadeType == Fade.In ? PlayerPrefs.GetFloat("Music Volume", DefaultVolume) : 0.0f;
        float i = 0f;
        // step is the fraction of the fade covered per second; with fadeTime 5 it is 0.2, so i
        // passes 1 after about five seconds of frame time, and QuietMusic's 2.5 seconds gives a
        // step of 0.4.
        float step = 1f / timer;

        while(i <= 1.0f)
        {
            i += step * Time.deltaTime;
            GetComponent<AudioSource>().volume = Mathf.Lerp(start, end, i);
            yield return new WaitForSeconds(step * Time.deltaTime);
        }
    }

    public void QuietMusic()
    {
        if (_initialized && GetVolume() > 0 && PlayerPrefs.GetFloat("Music Volume", DefaultVolume) > 0)
        {
            StopAllCoroutines();
            StartCoroutine(FadeAudio(fadeTime / 2, Fade.Out));
        }
    }

    public float GetVolume()
    {
        return GetComponent<AudioSource>().volume;
    }
}
