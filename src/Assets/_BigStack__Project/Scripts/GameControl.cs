/*
 * Holds game-wide state that outlives scene loads: the singleton Instance, mode, tutorial and menu
 * flags, tip progress and the three boost-mode selections. It builds localized, paged text for the
 * How To Play and Credits screens. Page numbers wrap around their max index, and each page turn
 * plays a pitched sound; How To Play pages also get theme accent colors and boost names injected.
 * Boost toggles charge or refund coins through CurrencyManager, restyle the passed-in buttons and
 * ask GameManager to refresh the coin display. Awake must run before other code reads Instance,
 * since most members and IsMobile in the Editor go through it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GameControl : MonoBehaviour
{
    // This class handles things that only need one instance in the whole project.
    // It becomes persistent while still being accessible from other objects and scenes.

    public bool Tutorial;
    public bool TutorialCompleted;
    public int SaveSlotIndex;

    public enum GameMode { Boost, Hardcore, JumboDeck }
    /// <summary>
    /// Hardcore is the default. GetActiveModeName shows it under the "Brave Mode" localization key.
    /// </summary>
    public GameMode Mode = GameMode.Hardcore;

    public bool MenuGameOver;
    public bool MenuPrize;
    public bool GameLoadFailed;
    public bool SaveLoaded;

    [SerializeField] private bool _simulateMobile;
    /// <summary>
    /// When running on a mobile platform, the check stops before touching Instance. In the Editor
    /// off mobile it reads Instance._simulateMobile, so it throws if no GameControl has awakened
    /// yet.
    /// </summary>
    public static bool IsMobile
    {
        get
        {
            // Return true if in mobile platform or if in Unity Editor mobile mode.
            return (Application.isMobilePlatform || (Application.isEditor && Instance._simulateMobile));
        }
    }

    public bool QuickEnd;

    /// <summary>
    /// Assigned only by Awake on the first instance. Later copies find it set and destroy
    /// themselves.
    /// </summary>
    public static GameControl Instance { get; set; }       

	/// <summary>
	/// Recreated as five false entries in every Awake, so any values set in the Inspector are
	/// replaced.
	/// </summary>
	public bool[] TipsCompleted;

    public bool ForceReturnToPrizeMachine;

    public string HowToPlayTextString = string.Empty;
    public int HowToPlayPageNumber = 0;
    /// <summary>
    /// Pages are indexed 0 to 4 (five pages), matching the cases in GetHowToPlayString; the
    /// navigation label shows these as 1 to 5.
    /// </summary>
    public int HowToPlayMaxPageIndex = 4;

    public string CreditsTextString = string.Empty;
    public int CreditsPageNumber = 0;
    /// <summary>
    /// Pages are indexed 0 to 2 (three pages), matching the cases in GetCreditsString.
    /// </summary>
    public int CreditsMaxPageIndex = 2;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            // Destroy takes effect later in the frame, so the rest of Awake still runs on the
            // duplicate before it disappears.
            Destroy(gameObject);
        }

        TipsCompleted = new bool[5];

        // Builds the first page now, so ThemeManager.Instance must already exist when this object
        // awakens, or the color lookups throw.
        GetHowToPlayString();
        GetCreditsString();

        Debug.Log("GameControl Awakened");

        // Cleared on every Awake, including when a duplicate awakens.
        PlatformActivated = false;
    }

	/// <summary>
	/// Caches the page text in CreditsTextString and returns it. A page number outside 0 to 2
	/// matches no case and returns the previous text unchanged.
	/// </summary>
	public string GetCreditsString()
	{
		switch (CreditsPageNumber)
		{
			case 0:
				CreditsTextString = I2.Loc.ScriptLocalization.Get("Credits Text Page 1");
				break;

			case 1:
				CreditsTextString = I2.Loc.ScriptLocalization.Get("Credits Text Page 2");
				break;

			case 2:
				CreditsTextString = I2.Loc.ScriptLocalization.Get("Credits Text Page 3");
				break;
		}

		return CreditsTextString;
	}

	public int GetCreditsPageNumber()
	{
		return CreditsPageNumber;
	}

	public string GetCreditsPageNavigationString()
	{
		// Reuses the How To Play navigation template and converts to one-based numbers; on page 0
		// with max index 2 the values passed are 1 and 3.
		return string.Format (I2.Loc.ScriptLocalization.Get("How To Play Navigation"), CreditsPageNumber + 1, CreditsMaxPageIndex + 1);		
	}

	public void GoToNextPageCredits()
	{
		CreditsPageNumber++;

		// Wraps past the end back to the first page: from page 2, the increment gives 3, which
		// exceeds 2, so the page becomes 0.
		if (CreditsPageNumber > CreditsMaxPageIndex)
		{
			CreditsPageNumber = 0;
		}

		GetCreditsString();

		// The pitch is randomized between 1 and 1.15 so repeated page turns do not sound
		// identical; turning backward uses a lower range.
		SoundEffectsController.Play(SoundType.TurnPage, SettingsMenu.SfxVolume, UnityEngine.Random.Range(1f,1.15f));
	}

	public void GoToPreviousPageCredits()
	{
		CreditsPageNumber--;

		// Wraps below zero to the last page: page 0 becomes -1, then CreditsMaxPageIndex.
		if (CreditsPageNumber < 0)
		{
			CreditsPageNumber = CreditsMaxPageIndex;
		}

		GetCreditsString();

		SoundEffectsController.Play(SoundType.TurnPage, SettingsMenu.SfxVolume, UnityEngine.Random.Range(0.85f,1.01f));
	}

	/// <summary>
	/// Every page fills its localized template with RGBA hex strings (no leading '#') of the
	/// current theme accent color, so the text picks up theme changes each time it is rebuilt. The
	/// template's placeholders must not reference more arguments than are supplied, or
	/// string.Format throws.
	/// </summary>
	public string GetHowToPlayString()
	{
		switch(HowToPlayPageNumber)
		{
			case 0:
				HowToPlayTextString = string.Format(I2.Loc.ScriptLocalization.Get("HowToPlay/How To Play Page 0"),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor)
				);
				break;

			case 1:
				HowToPlayTextString = string.Format(I2.Loc.ScriptLocalization.Get("HowToPlay/How To Play Page 1"),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor)
				);
				break;

			case 2:
				HowToPlayTextString = string.Format(I2.Loc.ScriptLocalization.Get("HowToPlay/How To Play Page 2"),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor)
				);
				break;

			case 3:
				HowToPlayTextString = string.Format(I2.Loc.ScriptLocalization.Get("HowToPlay/How To Play Page 3"),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor)

				);
				break;

			case 4:
				// Page 4 supplies ten arguments: two accent colors, then color, name and
				// description for Bomb, Guardian and Phoenix in turn. Only indices 0 to 9 are
				// valid in its template.
				HowToPlayTextString = string.Format(I2.Loc.ScriptLocalization.Get("HowToPlay/How To Play Page 4"),

					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					GetBoostCardName(FlipCard.BoostType.Bomb),
					GetBoostCardDescription(FlipCard.BoostType.Bomb),

					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					GetBoostCardName(FlipCard.BoostType.Guardian),
					GetBoostCardDescription(FlipCard.BoostType.Guardian),

					ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor),
					GetBoostCardName(FlipCard.BoostType.BirdOfParadise),
					GetBoostCardDescription(FlipCard.BoostType.BirdOfParadise)

				);
				break;
		}

		return HowToPlayTextString;
	}

	public int GetHowToPlayPageNumber()
	{
		return HowToPlayPageNumber;
	}

	public string GetHowToPlayPageNavigationString()
	{
		return string.Format (I2.Loc.ScriptLocalization.Get("How To Play Navigation"),HowToPlayPageNumber + 1, HowToPlayMaxPageIndex + 1);		
	}

	public void GoToNextPageHowToPlay()
	{
		HowToPlayPageNumber++;

		if (HowToPlayPageNumber > HowToPlayMaxPageIndex)
		{
			HowToPlayPageNumber = 0;
		}

		GetHowToPlayString();

		SoundEffectsController.Play(SoundType.TurnPage, SettingsMenu.SfxVolume, UnityEngine.Random.Range(1f,1.15f));

		// Redraws the in-game How To Play screen only when a GameManager exists. Its Unity bool
		// check also treats a destroyed manager as absent.
		if(GameManager.Instance)
		{
			GameManager.Instance.ShowHowToPlayScreen();
		}
	}

	public void GoToPreviousPageHowToPlay()
	{
		HowToPlayPageNumber--;

		if (HowToPlayPageNumber < 0)
		{
			HowToPlayPageNumber = HowToPlayMaxPageIndex;
		}

		GetHowToPlayString();

		SoundEffectsController.Play(SoundType.TurnPage, SettingsMenu.SfxVolume, UnityEngine.Random.Range(0.85f,1.01f));

		if(GameManager.Instance)
		{
			GameManager.Instance.ShowHowToPlayScreen();
		}
	}

    /// <summary>
    /// The selections live on the persistent singleton, so they carry across scenes. While a flag
    /// is true its price has already been taken from the coin balance.
    /// </summary>
    public bool boostOption1Active = false;
    public bool boostOption2Active = false;
    public bool boostOption3Active = false;

    /// <summary>
    /// Index 0, 1 and 2 map to boost options 1, 2 and 3, and any further button is always drawn as
    /// unselected. Each button needs child objects named "PricePanel" and "Image", because
    /// Transform.Find returns null otherwise and the chained calls throw.
    /// </summary>
    public void InitializeBoostButtons(GameObject[] BoostButtons)
    {
        for (int i = 0; i < BoostButtons.Length; i++)
        {
            if((i == 0 && Instance.boostOption1Active) || (i == 1 && Instance.boostOption2Active) || (i == 2 && Instance.boostOption3Active))
            {
                BoostButtons[i].GetComponent<Image>().color = ThemeManager.Instance.UIAccentColor;
                BoostButtons[i].transform.Find("PricePanel").gameObject.SetActive(false);
            }
            else
            {
                BoostButtons[i].GetComponent<Image>().color = Color.gray;                
                BoostButtons[i].transform.Find("Image").GetComponent<Image>().color = Color.black;
            }
        }
    }

    public void ToggleWarningMessagePanel(GameObject MsgPanelObject, bool value)
    {
        MsgPanelObject.SetActive(value);
    }

    /// <summary>
    /// boostSlot is one-based (1 to 3) and picks BoostButtons[boostSlot - 1]; any other value
    /// changes no flag or coins. Each slot flips its flag first. When the flag is now on, it buys
    /// if affordable or else flips back and flashes red. When the flag is now off, it refunds the
    /// same price. Example: with 15 coins, slot 2 costs 20, so the flag reverts and 15 remain. Slot
    /// 1 costs 10, leaving 5, and toggling it off again restores 15.
    /// </summary>
    public void ToggleBoostOptionActiveState(int boostSlot, GameObject[] BoostButtons, Text BoostDescriptionText)
    {
        if (boostSlot == 1)
        {
            Instance.boostOption1Active = !Instance.boostOption1Active;

            if (Instance.boostOption1Active)
            {
                // Boost 1 (Bomb) Purchase

                if (CurrencyManager.Instance.Coins >= 10)
                {
                    BoostButtons[0].GetComponent<Image>().color = ThemeManager.Instance.UIAccentColor;
                    BoostButtons[0].transform.Find("PricePanel").gameObject.SetActive(false);
                    BoostButtons[0].transform.Find("Image").GetComponent<Image>().color = Color.white;
                    CurrencyManager.Instance.Coins -= 10;
                    SoundEffectsController.Play(SoundType.Coins1, 1, 1);
                }
                else
                {
                    // Undoes the flip made above, so a failed purchase leaves the boost unselected
                    // and the coins untouched.
                    Instance.boostOption1Active = !Instance.boostOption1Active;
                    BoostButtons[0].transform.Find("PricePanel").Find("CoinIconBoost").GetComponent<Scaler>().Pulse();
                    BoostButtons[0].transform.Find("Image").GetComponent<Fader>().PulseColor(0.2f, Color.black, Color.red, 1);
                    // GameObject.Find only returns active objects, so an active "CoinsPanel" with
                    // a "Text" child holding a Fader must be in the scene whenever a purchase
                    // fails.
                    GameObject.Find("CoinsPanel").transform.Find("Text").GetComponent<Fader>().PulseColor(0.2f, Color.white, Color.red, 1);
                    SoundEffectsController.Play(SoundType.Lose, 1, 1);
                }
            }
            else
            {
                BoostButtons[0].GetComponent<Image>().color = Color.gray;
                BoostButtons[0].transform.Find("PricePanel").gameObject.SetActive(true);
                BoostButtons[0].transform.Find("Image").GetComponent<Image>().color = Color.black;
                // The refund uses the same amount charged on purchase, so the balance after a
                // select-then-deselect pair is unchanged.
                CurrencyManager.Instance.Coins += 10;
                SoundEffectsController.Play(SoundType.Coins1, 1, 1);
            }

            // Shows the boost's description even when the purchase just failed, unless the check
            // below replaces it.
            BoostDescriptionText.text = GetBoostCardDescription(FlipCard.BoostType.Bomb);
        }
        else if(boostSlot == 2)
        {
            Instance.boostOption2Active = !Instance.boostOption2Active;

            if (Instance.boostOption2Active)
            {
                // Bust Guard Purchase

                if (CurrencyManager.Instance.Coins >= 20)
                {
                    BoostButtons[1].GetComponent<Image>().color = ThemeManager.Instance.UIAccentColor;
                    BoostButtons[1].transform.Find("PricePanel").gameObject.SetActive(false);
                    BoostButtons[1].transform.Find("Image").GetComponent<Image>().color = Color.white;
                    CurrencyManager.Instance.Coins -= 20;
                    SoundEffectsController.Play(SoundType.Coins1, 1, 1);
                }
                else
                {
                    Instance.boostOption2Active = !Instance.boostOption2Active;
                    BoostButtons[1].transform.Find("PricePanel").Find("CoinIconBoost").GetComponent<Scaler>().Pulse();
                    BoostButtons[1].transform.Find("Image").GetComponent<Fader>().PulseColor(0.2f, Color.black, Color.red, 1);
                    GameObject.Find("CoinsPanel").transform.Find("Text").GetComponent<Fader>().PulseColor(0.2f, Color.white, Color.red, 1);
                    SoundEffectsController.Play(SoundType.Lose, 1, 1);
                }
            }
            else
            {
                BoostButtons[1].GetComponent<Image>().color = Color.gray;
                BoostButtons[1].transform.Find("PricePanel").gameObject.SetActive(true);
                BoostButtons[1].transform.Find("Image").GetComponent<Image>().color = Color.black;
                CurrencyManager.Instance.Coins += 20;
                SoundEffectsController.Play(SoundType.Coins1, 1, 1);
            }

            BoostDescriptionText.text = GetBoostCardDescription(FlipCard.BoostType.Guardian);
        }
        else if(boostSlot == 3)
        {
            Instance.boostOption3Active = !Instance.boostOption3Active;

            if (Instance.boostOption3Active)
            {
                // Bird of Paradise Purchase

                if (CurrencyManager.Instance.Coins >= 10)
                {
                    BoostButtons[2].GetComponent<Image>().color = ThemeManager.Instance.UIAccentColor;
                    BoostButtons[2].transform.Find("PricePanel").gameObject.SetActive(false);
                    BoostButtons[2].transform.Find("Image").GetComponent<Image>().color = Color.white;
                    CurrencyManager.Instance.Coins -= 10;
                    SoundEffectsController.Play(SoundType.Coins1, 1, 1);
                }
                else
                {
                    Instance.boostOption3Active = !Instance.boostOption3Active;
                    BoostButtons[2].transform.Find("PricePanel").Find("CoinIconBoost").GetComponent<Scaler>().Pulse();
                    BoostButtons[2].transform.Find("Image").GetComponent<Fader>().PulseColor(0.2f, Color.black, Color.red, 1);
                    GameObject.Find("CoinsPanel").transform.Find("Text").GetComponent<Fader>().PulseColor(0.2f, Color.white, Color.red, 1);
                    SoundEffectsController.Play(SoundType.Lose, 1, 1);
                }
            }
            else
            {
                BoostButtons[2].GetComponent<Image>().color = Color.gray;
                BoostButtons[2].transform.Find("PricePanel").gameObject.SetActive(true);
                BoostButtons[2].transform.Find("Image").GetComponent<Image>().color = Color.black;
                CurrencyManager.Instance.Coins += 10;
                SoundEffectsController.Play(SoundType.Coins1, 1, 1);
            }

            BoostDescriptionText.text = GetBoostCardDescription(FlipCard.BoostType.BirdOfParadise);
        }

        // When no boost remains selected, the generic selection prompt replaces whichever single
        // description was just written.
        if(!Instance.boostOption1Active && !Instance.boostOption2Active && !Instance.boostOption3Active)
        {
            BoostDescriptionText.text = I2.Loc.ScriptLocalization.Get("Boost Selection Descriptions");
        }

        // Coins changed, or a purchase was refused, so any in-game coin display is asked to
        // redraw.
        if (GameManager.Instance)
        {
            GameManager.Instance.RefreshGameScreenCoinsUI();
        }
    }

    /// <summary>
    /// Get the number of power up types selected in boost mode.
    /// </summary>
    /// <returns>The number of boost types selected (0 to 3).</returns>
    public int GetBoostTypesSelectedCount()
    {
        // Reads the flags through Instance rather than this object, like the toggle methods do.
        int result = 0;

        if(Instance.boostOption1Active)
        {
            result ++;
        }

        if(Instance.boostOption2Active)
        {
            result ++;
        }

        if(Instance.boostOption3Active)
        {
            result ++;
        }

        return result;
    }

    public string GetActiveModeName()
    {
        switch (Mode)
        {
            case GameControl.GameMode.Hardcore:
                return I2.Loc.ScriptLocalization.Get("Brave Mode");
            case GameControl.GameMode.Boost:
                return I2.Loc.ScriptLocalization.Get("Boost Mode");
            case GameControl.GameMode.JumboDeck:
                return I2.Loc.ScriptLocalization.Get("Jumbo Deck");
            // Reached only by a GameMode value outside the three declared ones, for example an
            // integer cast.
            default:
                return string.Empty;
        }        
    }

    public string GetStandardCardDescription(int value)
    {
        // Value 2 is the Scout. Its description template receives the Ace's name (value 14), while
        // every other value inserts the number itself.
        if(value == 2)
        {
            return string.Format(I2.Loc.ScriptLocalization.Get("Scout Card Description"), GetStandardCardName(14));
        }
        else
        {
            return string.Format(I2.Loc.ScriptLocalization.Get("Standard Card Description"), value);
        }        
    }

    public string GetStandardCardName(int value)
    {        
        // Only 2 and 11 to 15 have names. Values 3 to 10 and anything else return an empty string,
        // so callers must show the number instead.
        switch (value)
        {
            case 2:
                return I2.Loc.ScriptLocalization.Get("Scout");
            case 11:
                return I2.Loc.ScriptLocalization.Get("Jack");
            case 12:
                return I2.Loc.ScriptLocalization.Get("Queen");
            case 13:
                return I2.Loc.ScriptLocalization.Get("King");
            case 14:
                return I2.Loc.ScriptLocalization.Get("Ace");
            case 15:
                return I2.Loc.ScriptLocalization.Get("Demon");
            default:
                return string.Empty;
        }        
    }

    public string GetBoostCardDescription(FlipCard.BoostType btype)
    {
        switch (btype)
        {
            case FlipCard.BoostType.Bomb:
                return I2.Loc.ScriptLocalization.Get("Bomb Description");
            case FlipCard.BoostType.Guardian:
                // The "+" is prepended to the localized text for every language.
                return "+" +I2.Loc.ScriptLocalization.Get("Guardian Description");
            case FlipCard.BoostType.BirdOfParadise:
                return I2.Loc.ScriptLocalization.Get("Phoenix Description");
            default:
                return string.Empty;
        }        
    }

    public string GetBoostCardName(FlipCard.BoostType btype)
    {
        switch (btype)
        {
            case FlipCard.BoostType.Bomb:
                return I2.Loc.ScriptLocalization.Get("Bomb");
            case FlipCard.BoostType.Guardian:
                return I2.Loc.ScriptLocalization.Get("Guardian");
            case FlipCard.BoostType.BirdOfParadise:
                return I2.Loc.ScriptLocalization.Get("Phoenix");
            default:
                return string.Empty;
        }        
    }

	public bool NoAdsUpsellShown;

	/// <summary>
	/// Reset to false on every Awake.
	/// </summary>
	public bool PlatformActivated;
}
