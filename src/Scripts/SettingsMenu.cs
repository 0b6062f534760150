/*
 * Keeps user settings in PlayerPrefs through static properties, so any code can read them without
 * a SettingsMenu instance. The handler methods save a new value and push it to the matching audio
 * output and percentage label. Initialize replays the stored camera-effects and SFX values through
 * those handlers so that the live state matches what was saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour {
	const string PREF_KEY_CAMERA_EFFECTS_ON = "Camera Effects On";
	const string PREF_KEY_SFX_VOLUME = "Sfx Volume";
	const string PREF_KEY_MUSIC_VOLUME = "Music Volume";
    const string PREF_KEY_MESSY_PILES = "Messy Piles";
    const string PREF_KEY_BACKGROUND_ANIMATION = "Background Animation";
    const string PREF_KEY_NIGHT_MODE = "Night Mode";

    Toggle _useCameraEffectsToggle;

	Slider _musicVolumeSlider;
	Slider _sfxVolumeSlider;
	Text _musicVolumeSliderHandleText;
	Text _sfxVolumeSliderHandleText;

    public static bool[] GraphicsModesUnlocked { get; set; }

	public static bool UseCameraEffects {
		get {
			// With no stored value, camera effects default to off on mobile and on elsewhere.
			return PlayerPrefs.GetInt ( PREF_KEY_CAMERA_EFFECTS_ON, GameControl.IsMobile ? 0 : 1 ) != 0;
		}
		set {
			PlayerPrefs.SetInt ( PREF_KEY_CAMERA_EFFECTS_ON, value ? 1 : 0 );
		}
	}

	public static float MusicVolume {
		get {
			return PlayerPrefs.GetFloat ( PREF_KEY_MUSIC_VOLUME, 1 );
		}
		set {
			PlayerPrefs.SetFloat ( PREF_KEY_MUSIC_VOLUME, value );
		}
	}

	public static float SfxVolume {
		get {
			return PlayerPrefs.GetFloat ( PREF_KEY_SFX_VOLUME, 1 );
		}
		set {
			PlayerPrefs.SetFloat ( PREF_KEY_SFX_VOLUME, value );
		}
	}

    public static bool MessyPiles {
        get {
            return PlayerPrefs.GetInt ( PREF_KEY_MESSY_PILES, 1 ) != 0;
        }
        set {
            PlayerPrefs.SetInt ( PREF_KEY_MESSY_PILES, value ? 1 : 0 );
        }
    }

    public static bool BackgroundAnimation {
        get {
            return PlayerPrefs.GetInt ( PREF_KEY_BACKGROUND_ANIMATION, 1 ) != 0;
        }
        set {
            PlayerPrefs.SetInt ( PREF_KEY_BACKGROUND_ANIMATION, value ? 1 : 0 );
        }
    }

    public static bool NightMode {
        get {
            // Night mode defaults to on when nothing is stored.
            return PlayerPrefs.GetInt ( PREF_KEY_NIGHT_MODE, 1 ) != 0;
        }
        set {
            PlayerPrefs.SetInt ( PREF_KEY_NIGHT_MODE, value ? 1 : 0 );
        }
    }

    public AudioSource MusicAudioSource;

    public void Awake() {
    }

	void OnEnable() {
	}

	/// <summary>
	/// Music volume is not reapplied here; only the camera-effects and SFX settings are.
	/// </summary>
	public void Initialize() {
		OnCameraEffectsToggleChanged( UseCameraEffects );
		OnSfxVolumeChanged( SfxVolume );
	}

	public void OnCameraEffectsToggleChanged( bool value ) {
		SettingsMenu.UseCameraEffects = value;
	}

	public void OnMusicVolumeChanged( float value ) {
		PlayerPrefs.SetFloat ( PREF_KEY_MUSIC_VOLUME, value );
		if (MusicAudioSource) {
			MusicAudioSource.volume = value;
		}

		if (_musicVolumeSliderHandleText != null) {
			// Shows the volume as a whole percentage; 0.756 becomes 76.
			_musicVolumeSliderHandleText.text = Mathf.Round( 100 * value ).ToString();
		}
	}

	public void OnSfxVolumeChanged( float value ) {
		PlayerPrefs.SetFloat( PREF_KEY_SFX_VOLUME, value );
		// This setter also writes the SFX preference and sets the shared AudioSource's volume.
		SoundEffectsController.Volume = value;

		if (_sfxVolumeSliderHandleText != null) {
			_sfxVolumeSliderHandleText.text = Mathf.Round( 100 * value ).ToString();
		}
	}
}
