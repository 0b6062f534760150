/*
 * Drives the Menu scene. Start reads the save once per run, hands the music source to the
 * settings, applies the saved theme, then opens either the prize machine or the main panel and
 * shows an ad. SwitchToMenuState activates the panel at the state's index, hides the rest and
 * redraws the page texts and the coin, gift and mode displays from CurrencyManager and
 * GameControl. The play handlers set GameControl's mode, save, then load the next scene by build
 * index. The gift and prize handlers change CurrencyManager and then redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The Menu scene's controller, on the Menu's "Canvas": it shows one panel at a time, starts the games,
/// and runs the gift, the prize machine, the collection and the settings.
/// </summary>
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Each member's integer value is the index of its panel in Panels, so reordering these members
    /// means reordering Panels too.
    /// </summary>
    public enum MenuState
    {
        Main,
        GameModes,
        BoostSelect,
        Collection,
        PrizeMachine,
        Settings,
        HowToPlay,
        Credits,
        CustomAd
    }

    // One panel per MenuState, in that order.
    public GameObject[] Panels;
    /// <summary>
    /// Shown in every state except Main (see SwitchToMenuState).
    /// </summary>
    public GameObject BackPanel;

    public Text CoinsText;
    public GameObject GiftButton;
    public Text GiftTimeText;
    /// <summary>
    /// Passed to CurrencyManager.GiveGift when the gift button is pressed; 25 unless the scene sets
    /// another value.
    /// </summary>
    public int GiftCoins = 25;
    public GameObject ShopButton;
    public Button BoostModeButton;
    public Button JumboModeButton;

    public GameObject[] BoostButtons;
    public Text BoostDescriptionText;
    public GameObject BoostWarningMessagePanel;

    public CustomizeButton[] CustomizeButtons;
    public Text CollectionInfoText;
    public Text PrizeResultText;

    public SettingsMenu Settings;
    public Slider SfxVolumeSlider;
    public Slider MusicVolumeSlider;

    public Text HowToPlayText;
    public Text HowToPlayPageText;
    public Text CreditsText;
    public Text CreditsPageText;

    /// <summary>
    /// The last state given to SwitchToMenuState; GetMenuState reads it.
    /// </summary>
    private MenuState _menuState;

    private void Start()
    {
        // The save is read once per run, at the Menu's first start: a return to the Menu keeps what the games changed.
        if (!GameControl.Instance.SaveLoaded)
        {
            GameControl.Instance.SaveLoaded = true;
            int slot = GameControl.Instance.SaveSlotIndex;
            // GameLoadFailed is set only when the load fails and a save file for the slot exists.
            // A new player with no file is not a failure: Load false with a file present gives
            // true, while Load false with no file gives false.
            GameControl.Instance.GameLoadFailed = !SaveLoadManager.Load(slot) && SaveLoadManager.SaveFileExists(slot);
        }

        Settings.MusicAudioSource = MusicManager.Instance.AudioSource;
        Settings.Initialize();
        SfxVolumeSlider.value = SettingsMenu.SfxVolume;
        MusicVolumeSlider.value = SettingsMenu.MusicVolume;
        MusicManager.Instance.InitializeMusic();
        // The slider's change runs only when its value moves; the saved music volume holds at 0 too.
        Settings.OnMusicVolumeChanged(SettingsMenu.MusicVolume);
        MusicManager.Instance.StartMusic();

        // Applying the saved theme refreshes the ThemeManager.
        RefreshCollection();
        // ActivePattern indexes CustomizeButtons directly, so the array order has to match the
        // pattern numbers.
        CustomizeButtons[CurrencyManager.Instance.ActivePattern].SetAsSelectedOption();

        RefreshStoreUI();

        // MenuPrize is cleared before the switch, so a later return to the Menu opens the main
        // panel unless the flag is set again.
        if (GameControl.Instance.MenuPrize)
        {
            GameControl.Instance.MenuPrize = false;
            SwitchToMenuState(MenuState.PrizeMachine);
        }
        else
        {
            SwitchToMenuState(MenuState.Main);
        }

        AdManager.Instance.ShowAd();
    }

    public MenuState GetMenuState()
    {
        return _menuState;
    }

    public void SwitchToMenuState(MenuState state)
    {
        _menuState = state;
        // Panels[i] is active only when i equals the state's integer value. If there are fewer
        // panels than states, a state past the end leaves every panel hidden.
        for (int i = 0; i < Panels.Length; i++)
        {
            Panels[i].SetActive(i == (int)state);
        }
        BackPanel.SetActive(state != MenuState.Main);

        // The boost buttons are reinitialized each time the boost panel opens, and the collection
        // is refreshed each time its panel opens. RefreshPages and RefreshUI run after either
        // case.
        if (state == MenuState.BoostSelect)
        {
            GameControl.Instance.InitializeBoostButtons(BoostButtons);
        }
        else if (state == MenuState.Collection)
        {
            RefreshCollection();
        }
        RefreshPages();
        RefreshUI();
    }

    public void RefreshUI()
    {
        CurrencyManager currency = CurrencyManager.Instance;

        CoinsText.text = currency.Coins.ToString();

        // When the gift is due, the button shows and the countdown is blanked. Otherwise the
        // button hides and the time until the next gift is shown.
        bool giftDue = currency.RewardCheck();
        GiftButton.SetActive(giftDue);
        GiftTimeText.text = giftDue ? string.Empty : currency.GetTimeUntilNextRewardString();

        // Unlocked themes are recalculated before the collection progress text is read.
        currency.CalculateUnlockedThemes();
        CollectionInfoText.text = currency.GetCollectionProgressString();

        // The mode buttons stay visible but cannot be pressed until CurrencyManager reports them
        // unlocked.
        BoostModeButton.interactable = currency.Mode2Unlocked;
        JumboModeButton.interactable = currency.Mode3Unlocked;
    }

    public void RefreshStoreUI()
    {
        ShopButton.SetActive(AdManager.Instance.AllowAds);
    }

    public void RefreshPages()
    {
        HowToPlayText.text = GameControl.Instance.GetHowToPlayString();
        HowToPlayPageText.text = GameControl.Instance.GetHowToPlayPageNavigationString();
        CreditsText.text = GameControl.Instance.GetCreditsString();
        CreditsPageText.text = GameControl.Instance.GetCreditsPageNavigationString();
    }

    private void RefreshCollection()
    {
        // A button's lock state is looked up in PatternCollection by its asset's ItemID, not by
        // its array index. Only buttons active in the hierarchy get UpdateAppearance, so hidden
        // ones keep their old look until a later refresh.
        for (int i = 0; i < CustomizeButtons.Length; i++)
        {
            CustomizeButtons[i].SetLockStatus(CurrencyManager.Instance.PatternCollection[CustomizeButtons[i].CustomizerAsset.ItemID]);
            if (CustomizeButtons[i].gameObject.activeInHierarchy)
            {
                CustomizeButtons[i].UpdateAppearance();
            }
        }
    }

    //====
    // Playing
    //====

    public void PlayBrave()
    {
        StartGame(GameControl.GameMode.Hardcore);
    }

    public void PlayJumbo()
    {
        StartGame(GameControl.GameMode.JumboDeck);
    }

    public void PlayBoost()
    {
        // With no boost selected, the game does not start and the warning panel is shown instead.
        if (GameControl.Instance.GetBoostTypesSelectedCount() <= 0)
        {
            GameControl.Instance.ToggleWarningMessagePanel(BoostWarningMessagePanel, true);
            return;
        }
        StartGame(GameControl.GameMode.Boost);
    }

    public void PlayTutorial()
    {
        // The tutorial is played in the Hardcore (Brave) mode.
        GameControl.Instance.Tutorial = true;
        StartGame(GameControl.GameMode.Hardcore);
    }

    private void StartGame(GameControl.GameMode mode)
    {
        GameControl.Instance.Mode = mode;

        // Brave counts as the first mode played; any other one makes it two.
        if (mode != GameControl.GameMode.Hardcore && CurrencyManager.Instance.ModesPlayed < 2)
        {
            CurrencyManager.Instance.ModesPlayed = 2;
        }

        // A player who has not completed the tutorial gets it in any mode. This code only sets the
        // flag and never clears it.
        if (!GameControl.Instance.TutorialCompleted)
        {
            GameControl.Instance.Tutorial = true;
        }

        // What the Menu changed (boosts paid) is saved before the game.
        SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
        // The game scene has to sit at the build index right after the Menu's.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    //====
    // Coins and prizes
    //====

    public void GiftButtonHandler()
    {
        CurrencyManager.Instance.GiveGift(GiftCoins);
        RefreshUI();
    }

    public void PrizeButtonHandler(bool free)
    {
        // A paid pull costs 100 coins. For example, with 90 coins it stops here and shows the
        // not-enough-coins message without touching CurrencyManager.
        int cost = free ? 0 : 100;

        if (CurrencyManager.Instance.Coins < cost)
        {
            PrizeResultText.text = I2.Loc.ScriptLocalization.Get("Not Enough Coins");
            SoundEffectsController.Play(SoundType.Lose, 1, 1);
            return;
        }

        bool won = CurrencyManager.Instance.GiveRandomPrize(cost);

        // The prize machine makes the theme it lands on the active one.
        CustomizeButton prize = CustomizeButtons[CurrencyManager.Instance.ActivePattern];
        if (won)
        {
            PrizeResultText.text = string.Format(I2.Loc.ScriptLocalization.Get("Prize Won"), I2.Loc.ScriptLocalization.Get(prize.CustomizerAsset.NameKey));
            SoundEffectsController.Play(SoundType.Win, 1, 1);
        }
        else
        {
            PrizeResultText.text = I2.Loc.ScriptLocalization.Get("Prize Missed");
        }

        // The collection is refreshed before the landed theme's button is marked selected, so lock
        // states reflect the pull. RefreshUI then redraws the coins and collection progress.
        RefreshCollection();
        prize.SetAsSelectedOption();
        RefreshUI();
    }

    //====
    // Settings
    //====

    public void ToggleMessyPiles()
    {
        SettingsMenu.MessyPiles = !SettingsMenu.MessyPiles;
    }

    public void ResetTutorial()
    {
        // Clearing TutorialCompleted makes the next StartGame turn the tutorial on. It is saved at
        // once so the reset outlasts the run.
        GameControl.Instance.TutorialCompleted = false;
        SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
    }
}
