using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;

/// <summary>
/// This class stores all (current) 'default' values for theming to be applied onload
/// A major part of this is the colour scheme of the menus
/// Also defined is the the default image used for the background, base and back of card
/// Each occurrence of this script is a singleton that does not destroy on load
/// </summary>
public class ThemeManager:MonoBehaviour
{
	private static ThemeManager _instance;
	// References to the background gameobject and respective animated texture script
	public GameObject Background;
	private AnimatedTexture _animatedPattern;

    // Colour scheme of the UI
	public Color CardTextColor;
	public Color CardSpecialColor; 
	[Space]
	public Color UIAccentColor;			// used for play button, collection button, AND achievs button
	public Color DisabledColor; 
	public Color CoinColor;
	public Color BuffColor;
	public Color OutlineColor;
	public Color CardIconBasicColor;
	public Button[] MainMenuButtons; // For setting accent color
	public Button[] GameSceneButtons;  // For setting accent color
	public Image TitleBackPanel;	// Set in array

	public int ThemeID;			// Unimplemented feature (in starting vision, plan to implement it as part of level up system)
	public Sprite Base { get; set; }
    public Texture ThemeSurface { get; set; }
	public Sprite CardBack { get; set; }
	public Texture Portrait { get; set; }
	public Color[] ColorList { get; set; }
	public static ThemeManager Instance{get {return _instance;}}
	public EffectType SpecialEffect;
	// A reference to all special effect gameobjects as children - get reference, turn them on and off as necessary
	private ParticleSystem LeafEffect;
	private ParticleSystem SunRayEffect;
	private ParticleSystem FireEmbersEffect;
	private ParticleSystem LowFogEffect;
	private ParticleSystem ToxicBubbleEffect;
	private ParticleSystem StarsEffect;
	private ParticleSystem WaterBubbleEffect;
	private ParticleSystem MagicEffect;
	private ParticleSystem WaterGlintEffect;
	private GameObject _lanternEffect;
	private ParticleSystem CardRewardEffect; // Not used currently

	private void Awake()
	{
		
		// The first instance is kept and survives scene loads. Any later copy is destroyed, so
		// every caller shares one theme state through Instance.
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
			
		}
		else
		{
			Destroy(gameObject);
			Debug.LogWarning("A redundant ThemeManager has been found and destroyed.");
		}
		
		// Each child effect below is looked up by exact name, then stopped and cleared. This way
		// nothing plays until SetSpecialEffects selects it. A renamed or missing child throws
		// here.
		_lanternEffect = transform.Find("LanternLight").gameObject;
		LeafEffect = transform.Find("LeafParticles").GetComponent<ParticleSystem>();
		LeafEffect.Stop();
		LeafEffect.Clear();

		SunRayEffect = transform.Find("SunRayParticles").GetComponent<ParticleSystem>();
		SunRayEffect.Stop();
		SunRayEffect.Clear();

		FireEmbersEffect = transform.Find("FireEmbersParticles").GetComponent<ParticleSystem>();
		FireEmbersEffect.Stop();
		FireEmbersEffect.Clear();

		LowFogEffect = transform.Find("FogParticles").GetComponent<ParticleSystem>();
		LowFogEffect.Stop();
		LowFogEffect.Clear();

		ToxicBubbleEffect = transform.Find("ToxicBubbleParticles").GetComponent<ParticleSystem>();
		ToxicBubbleEffect.Stop();
		ToxicBubbleEffect.Clear();

		StarsEffect = transform.Find("StarParticles").GetComponent<ParticleSystem>();
		StarsEffect.Stop();
		StarsEffect.Clear();

		WaterBubbleEffect = transform.Find("WaterBubbleParticles").GetComponent<ParticleSystem>();
		WaterBubbleEffect.Stop();
		WaterBubbleEffect.Clear();
		
		MagicEffect = transform.Find("MagicParticles").GetComponent<ParticleSystem>();
		MagicEffect.Stop();
		MagicEffect.Clear();

		WaterGlintEffect = transform.Find("WaterGlintParticles").GetComponent<ParticleSystem>();
		WaterGlintEffect.Stop();
		WaterGlintEffect.Clear();
	}

	private void Start()
	{
		// SetDefaults runs first because it loads Portrait, and RefreshTheme then assigns that
		// texture to the surface.
		SetDefaults();
		RefreshTheme();
		// Color is a struct, so this copies CoinColor's current value. Later changes to CoinColor
		// do not carry over to BuffColor.
		BuffColor = CoinColor; // Trying remaining consistent to CoinColor(played around) for now
	}

	public void SetDefaults()
	{
		// THIS METHOD SETS THEME THAT WILL BE APPLIED ON INIT
		// Set the default theme when the game is first opened
		// Any customisations/skins will change the colour scheme
		ColorList = new Color[2];
		// The default scheme has exactly two entries, at indices 0 and 1.
		ColorList[0] = Color.cyan;
		ColorList[1] = new Color(0.05f, 0.15f, 0.6f);
		
		// Set the initial portrait for main menu
		if(Background == null)
		{
			Background = GameObject.Find("Background");
			
		}
		if(Background){
			_animatedPattern = Background.GetComponentInChildren<AnimatedTexture>();
			Background.transform.Find("Pattern").gameObject.SetActive(false);
			// Resources.Load returns null if no texture exists at this path under a Resources
			// folder. In that case the surface gets a null texture.
			Instance.Portrait = Resources.Load<Texture>("Portraits/Giant_Tree_BG_flat"); 
			Background.transform.Find("Portrait").Find("Surface").GetComponent<Renderer>().material.mainTexture = Instance.Portrait;
		}	
	}

	public void RefreshTheme()
	{
		// Method for thematic changes AFTER the application has opened & themes are customised
		// Triggered whenever master ThemeManager is updated, and whenever returning to main menu from another scene

		Camera.main.GetComponent<Fader>().StopAllCoroutines();

		
		// Get (again) the reference to the animated background pattern (found on init)
		if(Background == null)
		{
			// A Background from a previous scene reads as null once it is destroyed, so both it
			// and the pattern are looked up again in the current scene. GameObject.Find returns
			// active objects only.
			Background = GameObject.Find("Background");
			_animatedPattern = Background.GetComponentInChildren<AnimatedTexture>();
		}

		// Change the portrait, as this is a mostly invariable theming property
		if(Background){
			Background.transform.Find("Pattern").gameObject.SetActive(false);
			Background.transform.Find("Portrait").Find("Surface").GetComponent<Renderer>().material.mainTexture = Instance.Portrait;
		}

		// Changing the theme in the main menu
		if(GameManager.Instance == null && MainMenuButtons != null)
		{	
			// This is the accent colour at 20% opacity, used only for the title back panel.
			Color translucentColor = new Color(UIAccentColor.r,UIAccentColor.g, UIAccentColor.b, 0.2f);

			// This must run before TitleBackPanel is coloured, because it is what assigns
			// TitleBackPanel on a fresh menu scene.
			SetMainMenuButtonsArray();
			TitleBackPanel.color = translucentColor;
			for(int i = 0; i < MainMenuButtons.Length; i++)
			{
				// Unassigned or destroyed entries are skipped instead of throwing.
				if(MainMenuButtons[i])
				{
					MainMenuButtons[i].GetComponent<Image>().color = UIAccentColor;
				}
			}
		}

		// Changing the theme in gameplay scene
		if(GameManager.Instance)
		{
			// Change outline of menu buttons to UI accent color (is UI accent color everywhere)
			if(GameSceneButtons != null){
				SetGameSceneButtonsArray();
				foreach(Button button in GameSceneButtons)
				{
					if(button)
					{
						button.GetComponent<Image>().color = UIAccentColor;
					}
				}
			}

			// Change the dicecard outline
			GameObject.Find("DiceFlipCard").GetComponent<Outline>().effectColor = UIAccentColor;
			// The prize portrait is hidden on every gameplay refresh; ToggleTreasurePortrait is
			// what shows it again.
			Background.transform.Find("PrizePortrait").gameObject.SetActive(false);

		}

		// Special effects for theme (works in both gameplay scene and main menu)
		if(SettingsMenu.BackgroundAnimation)
		{
			// Effects play only while the background animation setting is on; otherwise every
			// effect is stopped and cleared.
			SetSpecialEffects();
		} else {
			StopAllSpecialEffects();
		}
	}

	public void SetSpecialEffects()
	{	
		// Everything is stopped first so that only the current SpecialEffect's set plays. Without
		// this, effects from the previous theme keep running after a switch. Any EffectType with
		// no case leaves all effects off.
		StopAllSpecialEffects();
		// Set the animation based on the special effect came with the theme so you can visually see what skin you are wearing
		switch(SpecialEffect)
		{
			case EffectType.None:
				StopAllSpecialEffects();
				break;
			case EffectType.Leaf:
				if(LeafEffect)
				{
					LeafEffect.Play();
				}
				break;
			case EffectType.Stars:
				if(StarsEffect)
				{
					StarsEffect.Play();
				}
				break;
			case EffectType.SunRays:
				if(SunRayEffect)
				{
					SunRayEffect.Play();
				}
				break;
			case EffectType.SunPlusLeaf:
				if(LeafEffect)
				{
					LeafEffect.Play();
				}
				if(SunRayEffect)
				{
					SunRayEffect.Play();
				}
				break;
			case EffectType.FireEmbers:
				if(FireEmbersEffect)
				{
					FireEmbersEffect.Play();
				}
				break;
			case EffectType.Fog:
				if(LowFogEffect)
				{
					LowFogEffect.Play();
				}
				break;
			case EffectType.SunPlusFog:
				if(LowFogEffect)
				{
					LowFogEffect.Play();
				}
				if(SunRayEffect)
				{
					SunRayEffect.Play();
				}
				break;
			case EffectType.ToxicBubbles:
				if(ToxicBubbleEffect)
				{
					ToxicBubbleEffect.Play();
				}
				break;
			case EffectType.ToxicPlusFog:
				if(ToxicBubbleEffect)
				{
					ToxicBubbleEffect.Play();
				}
				if(LowFogEffect)
				{
					LowFogEffect.Play();
				}
				break;
			// The lantern is a GameObject rather than a ParticleSystem. It is activated before
			// StartPulsate so that its LanternScript is active when the call runs.
			case EffectType.Lantern:
				if(_lanternEffect)
				{
					_lanternEffect.SetActive(true);
					_lanternEffect.GetComponent<LanternScript>().StartPulsate();
				}
				break;
			case EffectType.Destiny:
				if(LowFogEffect)
				{
					LowFogEffect.Play();
				}
				if(SunRayEffect)
				{
					SunRayEffect.Play();
				}
				if(_lanternEffect)
				{
					_lanternEffect.SetActive(true);
					_lanternEffect.GetComponent<LanternScript>().StartPulsate();
				}
				break;
			case EffectType.StarsPlusFog:
				if(LowFogEffect)
				{
					LowFogEffect.Play();
				}
				if(StarsEffect)
				{
					StarsEffect.Play();
				}
				break;
			case EffectType.WaterBubbles:
				if(WaterBubbleEffect)
				{
					WaterBubbleEffect.Play();
				}
				break;
			case EffectType.SunPlusWaterBubbles:
				if(SunRayEffect)
				{
					SunRayEffect.Play();
				}
				if(WaterBubbleEffect)
				{
					WaterBubbleEffect.Play();
				}
				break;
			case EffectType.Magic:
				if(MagicEffect)
				{
					MagicEffect.Play();
				}
				break;
			case EffectType.SunPlusWaterGlint:
				if(SunRayEffect)
				{
					SunRayEffect.Play();
				}
				if(WaterGlintEffect)
				{
					WaterGlintEffect.Play();
				}
				break;

		}
	}

	public void StopAllSpecialEffects()
	{
		if(LeafEffect)
		{
			LeafEffect.Stop();
			// Stop alone lets particles that were already emitted finish their lifetime. Clear
			// removes them immediately.
			LeafEffect.Clear();
		}
		if(StarsEffect)
		{
			StarsEffect.Stop();
			StarsEffect.Clear();
		}
		if(SunRayEffect)
		{
			SunRayEffect.Stop();
			SunRayEffect.Clear();
		}
		if(FireEmbersEffect)
		{
			FireEmbersEffect.Stop();
			FireEmbersEffect.Clear();
		}
		if(LowFogEffect)
		{
			LowFogEffect.Stop();
			LowFogEffect.Clear();
		}
		if(ToxicBubbleEffect)
		{
			ToxicBubbleEffect.Stop();
			ToxicBubbleEffect.Clear();
		}
		if(WaterBubbleEffect)
		{
			WaterBubbleEffect.Stop();
			WaterBubbleEffect.Clear();
		}
		if(MagicEffect)
		{
			MagicEffect.Stop();
			MagicEffect.Clear();
		}
		if(WaterGlintEffect)
		{
			WaterGlintEffect.Stop();
			WaterGlintEffect.Clear();
		}
		if(_lanternEffect)
		{
			// Its coroutines are stopped before the object is deactivated, so the pulse restarts
			// cleanly on the next StartPulsate.
			_lanternEffect.GetComponent<LanternScript>().StopAllCoroutines();
			_lanternEffect.SetActive(false);
		}
	}

	public void ToggleBackgroundAnimation()
	{
		if(Background)
		{
			// If ToggleOn returns true, a full refresh re-enables effects according to
			// SettingsMenu.BackgroundAnimation; otherwise all effects stop. This relies on
			// _animatedPattern having been found whenever Background is set.
			if(_animatedPattern.ToggleOn())
			{
				RefreshTheme();
			} else {
				StopAllSpecialEffects();
			}
		}
	}

	public void ToggleTreasurePortrait(bool value)
	{
		// Requires Background to be set and to have a PrizePortrait child.
		Background.transform.Find("PrizePortrait").gameObject.SetActive(value);
	}

	public void SetMainMenuButtonsArray()
	{
		// The lookups run only while slot 0 is empty. After a scene change, destroyed buttons
		// compare equal to null, so the whole set is found again. The array must already hold at
		// least 33 slots, because indices 0 to 32 are written and it is never resized. Any missing
		// child in a Find chain throws.
		if(MainMenuButtons[0] == null)
		{
			GameObject canvas = GameObject.Find("Canvas");
			GameObject bottompanel = canvas.transform.Find("BottomPanelBack").gameObject;
			TitleBackPanel = canvas.transform.Find("TitleBackPanel").GetComponent<Image>();

            // Main
			MainMenuButtons[0] = bottompanel.transform.Find("PlayButton").GetComponent<Button>(); 
			MainMenuButtons[1] = bottompanel.transform.Find("Row2Buttons").Find("Collection").GetComponent<Button>(); 
			MainMenuButtons[2] = bottompanel.transform.Find("Row2Buttons").Find("Shop").GetComponent<Button>(); 
			MainMenuButtons[3] = bottompanel.transform.Find("Row3Buttons").Find("TutorialButton").GetComponent<Button>(); 
			MainMenuButtons[4] = bottompanel.transform.Find("Row3Buttons").Find("Options").GetComponent<Button>(); 
			MainMenuButtons[5] = bottompanel.transform.Find("Row3Buttons").Find("Leaderboards").GetComponent<Button>(); 
			MainMenuButtons[6] = bottompanel.transform.Find("Row3Buttons").Find("MoreButton").GetComponent<Button>(); 
			
			MainMenuButtons[7] = canvas.transform.Find("BackPanel").Find("BackButton").GetComponent<Button>();

			// Settings
			MainMenuButtons[8] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("SoundButton").GetComponent<Button>();
			MainMenuButtons[9] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("AchievementsButton").GetComponent<Button>();
			MainMenuButtons[10] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("Languages").GetComponent<Button>();
			MainMenuButtons[11] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("Credits").GetComponent<Button>();
			MainMenuButtons[12] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("MessyPilesButton").GetComponent<Button>();
			MainMenuButtons[13] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("BackgroundAnimationButton").GetComponent<Button>();
			MainMenuButtons[14] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("ResetTutorialButton").GetComponent<Button>();
			MainMenuButtons[15] = canvas.transform.Find("SettingsMenu").Find("SettingsButtonPanel").Find("RestorePurchasesButton").GetComponent<Button>();

            // Languages
			MainMenuButtons[16] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language").GetComponent<Button>();
			
			// Modes
			MainMenuButtons[17] = canvas.transform.Find("GameModesPanel").Find("PlayButton_Boost").GetComponent<Button>();
			MainMenuButtons[18] = canvas.transform.Find("GameModesPanel").Find("PlayButton_Hardcore").GetComponent<Button>();
			MainMenuButtons[19] = canvas.transform.Find("GameModesPanel").Find("PlayButton_Jumbo").GetComponent<Button>();
			MainMenuButtons[20] = canvas.transform.Find("GameModesPanel").Find("PlayButton_Boost").GetComponent<Button>();
			
			// HowToPlay
			MainMenuButtons[21] = canvas.transform.Find("HowToPlay").Find("NavigationPanel").Find("Button1").GetComponent<Button>();
			MainMenuButtons[22] = canvas.transform.Find("HowToPlay").Find("NavigationPanel").Find("Button2").GetComponent<Button>();
		
			// BoostMode
			MainMenuButtons[23] = canvas.transform.Find("BoostSelectPanel").Find("StartBoostModeButton").GetComponent<Button>();
			MainMenuButtons[24] = canvas.transform.Find("BoostSelectPanel").Find("BoostWarningMessagePanel").Find("WarningBackButton").GetComponent<Button>();
			
			// Language icons
			MainMenuButtons[25] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (1)").GetComponent<Button>();
			MainMenuButtons[26] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (2)").GetComponent<Button>();
			MainMenuButtons[27] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (3)").GetComponent<Button>();
			MainMenuButtons[28] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (4)").GetComponent<Button>();
			MainMenuButtons[29] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (5)").GetComponent<Button>();
			MainMenuButtons[30] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (6)").GetComponent<Button>();
			MainMenuButtons[31] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (7)").GetComponent<Button>();
			MainMenuButtons[32] = canvas.transform.Find("LanguagesMenu").Find("LanguagesButtonPanel").Find("Language (8)").GetComponent<Button>();
		}
	}


	public void SetGameSceneButtonsArray()
	{
		// This works the same way as the menu array but needs at least 13 slots (0 to 12). The HUD
		// canvas exists only after the game scene has loaded, so this runs from RefreshTheme
		// rather than from Awake.
		if(GameSceneButtons[0] == null)
		{
			GameObject hudCanvas = GameObject.Find("HUDCanvas");
			/// GameSceneButtons are not found by default on init as actually HUD Canvas is not loaded yet, so need to be set after game load
			GameSceneButtons[0] = hudCanvas.transform.Find("PauseButton").GetComponent<Button>(); 
			GameSceneButtons[1] = hudCanvas.transform.Find("PushAndStopButtons").Find("PushButton").GetComponent<Button>(); 
			GameSceneButtons[2] = hudCanvas.transform.Find("PushAndStopButtons").Find("CashInButton").GetComponent<Button>(); 
			GameSceneButtons[3] = hudCanvas.transform.Find("HowToPlay").Find("ExitButton").GetComponent<Button>(); 
			GameSceneButtons[4] = hudCanvas.transform.Find("PauseMenu").Find("PauseMenuBackground").Find("Buttons").Find("Exit").GetComponent<Button>(); 
			GameSceneButtons[5] = hudCanvas.transform.Find("PauseMenu").Find("PauseMenuBackground").Find("Buttons").Find("HelpButton").GetComponent<Button>(); 
			GameSceneButtons[6] = hudCanvas.transform.Find("PauseMenu").Find("PauseMenuBackground").Find("Buttons").Find("Resume").GetComponent<Button>(); 
			GameSceneButtons[7] = hudCanvas.transform.Find("EndGamePanel").Find("ScorePanel").Find("ShareButton").GetComponent<Button>(); 
			GameSceneButtons[8] = hudCanvas.transform.Find("EndGamePanel").Find("ButtonPanel").Find("CloseButton").GetComponent<Button>(); 

			GameSceneButtons[9] = hudCanvas.transform.Find("HowToPlay").Find("NavigationPanel").Find("Button1").GetComponent<Button>(); 
			GameSceneButtons[10] = hudCanvas.transform.Find("HowToPlay").Find("NavigationPanel").Find("Button2").GetComponent<Button>(); 
			
			GameSceneButtons[11] = hudCanvas.transform.Find("EndGamePanel").Find("BoostWarningMessagePanelEndGameVersion").Find("WarningBackButton").GetComponent<Button>();
			GameSceneButtons[12] = hudCanvas.transform.Find("EndGamePanel").Find("BoostWarningMessagePanelEndGameVersion").Find("WarningPlayButton").GetComponent<Button>();
		}
	}


	public void AdjustBackgroundScale()
	{
		// Fix a bug where ipads don't display the background correctly
		if(((float)Screen.width / (float)Screen.height) == 3f/4f)
		{
			Instance.Background.transform.Find("Portrait").localScale = new Vector3(1.45f, Instance.Background.transform.Find("Portrait").localScale.y, Instance.Background.transform.Find("Portrait").localScale.z);
			Instance.Background.transform.Find("PrizePortrait").localScale = new Vector3(1.45f, Instance.Background.transform.Find("PrizePortrait").localScale.y, Instance.Background.transform.Find("PrizePortrait").localScale.z);
		} else {
			// Keep default otherwise
		}
	}
}
