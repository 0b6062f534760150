/*
 * Plays sound effects through one AudioSource that lives across scenes. Clips are indexed by
 * SoundType, and the volume for each play is the saved SFX volume times a per-call scale. The
 * static helpers choose a clip, such as a random card flip or a pitch step of a run scale, and
 * pass it to Play.
 */
using System;
using UnityEngine;

public class SoundEffectsController : MonoBehaviour {
	static SoundEffectsController _instance;
	public static float Volume {
		get {
			return _instance.AudioSource.volume;
		}
		set {
			SettingsMenu.SfxVolume = value;
			_instance.AudioSource.volume = value;
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
			// The first instance persists across scene loads; any later copy destroys its whole
			// GameObject, so all static calls use this first one.
			DontDestroyOnLoad(gameObject);
			AudioSource = GetComponent<AudioSource>();
		}
		else {
			Destroy(gameObject);
		}
	}

	public AudioSource AudioSource;

	public AudioClip[] SfxClips;

	public static void Play(SoundType sType, float volume = 1f, float pitch = 1f) {
		if (_instance) {
			int index = (int)sType;
			// A SoundType whose index is past the end of SfxClips, or that has no clip assigned,
			// plays nothing.
			if (index < _instance.SfxClips.Length && _instance.SfxClips[index]) {
				// The source's volume is reset on every play, so Play(type, 0.5f) with a saved
				// volume of 0.8 plays at 0.4.
				_instance.AudioSource.volume = SettingsMenu.SfxVolume * volume;
				_instance.AudioSource.pitch = pitch;
				_instance.AudioSource.PlayOneShot( _instance.SfxClips[index] );
			}
		}
	}

    public static void PlayRandomCardFlipSound() {
        int random = UnityEngine.Random.Range(0,2);

        switch (random) {
            case 0:
                Play( SoundType.CardFlip1 );
                break;
            case 1:
                Play( SoundType.CardFlip2 );
                break;
        }
    }

	public void UIButtonClicked() {
		float randomPitch = 1;
		// Random.Range with int bounds excludes the upper bound, so this gives 0 or 1, and about
		// half the clicks get a pitch between 0.95 and 1.05.
		int randomNumber = UnityEngine.Random.Range( 0, 2 );

		if (randomNumber == 1) {
			randomPitch = UnityEngine.Random.Range( (1 - 0.05f) , (1 + 0.05f) );
		}

		Play(SoundType.ButtonClick, pitch: randomPitch);
	}

    public void UIButtonClickedMenu() {
        float randomPitch = 1.05f;

        Play(SoundType.ButtonClick2, 1, randomPitch);
    }

	public void TogglePanelSound( bool on = true ) {
		if ( on ) {
			Play( SoundType.Swipe );
		}
		else {
			Play( SoundType.OpenWindow );
		}
	}

    /// <summary>
    /// Values 2 to 9 map to RunScale1 to RunScale8, so 4 plays RunScale3; any other value plays
    /// nothing.
    /// </summary>
    public static void PlayRunScaleSound( int value ) {
        switch ( value ) {
            case 2:
                Play( SoundType.RunScale1 );
                break;
            case 3:
                Play( SoundType.RunScale2 );
                break;
            case 4:
                Play( SoundType.RunScale3 );
                break;
            case 5:
                Play( SoundType.RunScale4 );
                break;
            case 6:
                Play( SoundType.RunScale5 );
                break;
            case 7:
                Play( SoundType.RunScale6 );
                break;
            case 8:
                Play( SoundType.RunScale7 );
                break;
            case 9:
                Play( SoundType.RunScale8 );
                break;
        }
    }
}
