/*
 * Runs the state of one game scene: the current GameState, the HUD panels and the counters that
 * the board updates. Awake publishes the instance, and Start copies the saved bests and games
 * count from StatManager into the board before refreshing theme, music and coins. The counter
 * properties pass each change on to Platform and, for dice and scouting, to StatManager, as a
 * difference from the old value or as a one-way flag. The tutorial banner is driven by a stage
 * index whose value equal to the message count means "no tutorial". Leaving the game fades the
 * screen and then loads the scene one build index below.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The game scene's manager: the state of play, the HUD panels (end of game, how to play, tutorial banner)
/// and the totals that the board keeps. One per game scene and not kept across scenes, so the Menu has none.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        Init,
        Initializing,
        Tutorial,
        WaitingForPlayer,
        Comparing,
        PushOrStop,
        Victory,
        GameOver,
        PlayingAd
    }

    public static GameManager Instance { get; private set; }

    /// <summary>
    /// Play begins in Init; TutorialStartCheck moves it to Tutorial, and finishing the tutorial
    /// moves it to WaitingForPlayer.
    /// </summary>
    public GameState State = GameState.Init;

    public GameArbiter GameBoard;
    public CalloutHost HudCalloutHost;
    public ScreenFader ScreenFader;

    public GameObject EndGamePanel;
    public Text EndGameScoreText;
    public Text EndGameBestText;
    public Text EndGameBonusText;
    public Text EndGameCoinsText;
    public GameObject VideoAdButton;
    public GameObject VideoAdButtonLabel;
    public GameObject PrizeButton;
    public GameObject PrizeButtonLabel;
    public GameObject BoostWarningMessagePanel;

    public GameObject HowToPlayPanel;
    public Text HowToPlayText;
    public Text HowToPlayPageText;

    public GameObject TutorialBanner;
    public Text TutorialBannerText;
    public GameObject TutorialBannerButton;
    public ScreenMaskScript ScreenMask;

    public int AllPilesClearedPts = 50;
    public int DemonClearPts = 10;

    public int CoinsEarnedThisGame;
    public int VictoryBonus;

    // One language term per tutorial stage: at stage 2 the player picks a hand card, at stage 3 the top card of pile 1.
    public string[] TutorialStageMessages = { "Tutorial Stage 1", "Tutorial Stage 2", "Tutorial Stage 3", "Tutorial Stage 4" };
    /// <summary>
    /// Runs from 0 to TutorialStageMessages.Length; the value Length means the banner is off.
    /// </summary>
    public int TutorialStage;
    public bool StartedAsTutorialGame;

    private int _totalGamesCompleted;
    private int _totalClears;
    private int _diceRolled;
    private bool _scoutedAce;
    private bool _scoutedDemon;

    // The board counts these here; each change is handed on to the platform (achievements), and the dice and scouting
    // to the stats (saved) too. The board raises the stats' games and clears itself.
    public int TotalGamesCompleted
    {
        get { return _totalGamesCompleted; }
        set
        {
            _totalGamesCompleted = value;
            // Platform may be absent, so it is checked before forwarding.
            if (Platform.Instance)
            {
                Platform.Instance.GamesPlayed = value;
            }
        }
    }

    public int TotalClears
    {
        get { return _totalClears; }
        set
        {
            if (Platform.Instance)
            {
                // Only the difference is added, computed before the field changes: going from 3 to
                // 5 clears adds 2 to the platform's count.
                Platform.Instance.Clears += value - _totalClears;
            }
            _totalClears = value;
        }
    }

    public int DiceRolled
    {
        get { return _diceRolled; }
        set
        {
            if (StatManager.Instance)
            {
                // Both forwards use the old _diceRolled, which is why the field is written last.
                StatManager.Instance.DiceRolled += value - _diceRolled;
            }
            if (Platform.Instance)
            {
                Platform.Instance.DiceRolled += value - _diceRolled;
            }
            _diceRolled = value;
        }
    }

    public bool ScoutedAce
    {
        get { return _scoutedAce; }
        set
        {
            // Only true is forwarded; setting false clears this game's flag but leaves the stats
            // and platform flags as they were.
            _scoutedAce = value;
            if (value && StatManager.Instance)
            {
                StatManager.Instance.ScoutedAce = true;
            }
            if (value && Platform.Instance)
            {
                Platform.Instance.ScoutedAce = true;
            }
        }
    }

    public bool ScoutedDemon
    {
        get { return _scoutedDemon; }
        set
        {
            _scoutedDemon = value;
            if (value && StatManager.Instance)
            {
                StatManager.Instance.ScoutedDemon = true;
            }
            if (value && Platform.Instance)
            {
                Platform.Instance.ScoutedDemon = true;
            }
        }
    }

    public bool SettingMessyPiles
    {
        get { return SettingsMenu.MessyPiles; }
    }

    private void Awake()
    {
        // Other scripts reach this game's manager through Instance once Awake has run.
        Instance = this;
    }

    private void Start()
    {
        // The save was read when the run started; the board takes the best scores and the games count from the stats.
        StatManager stats = StatManager.Instance;
        // Going through the property also sends the loaded count to the platform.
        TotalGamesCompleted = stats.TotalGamesCompleted;
        GameBoard.BestPoints = stats.BestScore;
        GameBoard.BestPointsMode2 = stats.BestScoreMode2;
        GameBoard.BestPointsMode3 = stats.BestScoreMode3;

        ThemeManager.Instance.RefreshTheme();
        MusicManager.Instance.StartMusic();
        RefreshGameScreenCoinsUI();
    }

    public void RefreshGUI()
    {
        GameBoard.RefreshGUI();
    }

    public void RefreshGameScreenCoinsUI()
    {
        GameBoard.CoinsText.text = CurrencyManager.Instance.Coins.ToString();
    }

    //====
    // End of game
    //====

    public void ShowEndGameScreen()
    {
        // A Boost game spends the boosts it was dealt.
        if (GameControl.Instance.Mode == GameControl.GameMode.Boost)
        {
            ClearBoosts();
        }

        EndGamePanel.SetActive(true);
        PopulateEndGameScreen();

        // With no AdManager, or ads not allowed, the video button and its label are hidden.
        bool adsAllowed = AdManager.Instance && AdManager.Instance.AllowAds;
        VideoAdButton.SetActive(adsAllowed);
        VideoAdButtonLabel.SetActive(adsAllowed);

        if (AdManager.Instance)
        {
            AdManager.Instance.ShowAd();
        }
        MusicManager.Instance.QuietMusic();
    }

    public void PopulateEndGameScreen()
    {
        EndGameScoreText.text = string.Format(I2.Loc.ScriptLocalization.Get("pts"), GameBoard.Points);
        EndGameBestText.text = GameBoard.BestPointsText.text;
        EndGameBonusText.text = string.Format(I2.Loc.ScriptLocalization.Get("Victory Bonus"), VictoryBonus);
        EndGameCoinsText.text = string.Format(I2.Loc.ScriptLocalization.Get("Coins Earned"), CoinsEarnedThisGame);

        // With 99 coins, or with every prize already earned, the prize button and its label stay
        // hidden.
        bool prizeReady = CurrencyManager.Instance.Coins >= 100 && !CurrencyManager.Instance.AllPrizesEarned();
        PrizeButton.SetActive(prizeReady);
        PrizeButtonLabel.SetActive(prizeReady);
        if (prizeReady)
        {
            // The glint is looked up by the child name "Glint" under the prize button.
            PrizeButton.transform.Find("Glint").GetComponent<GlintScript>().LoopGlint(-10, 15, 2);
        }
    }

    public void HideEndGameScreen()
    {
        EndGamePanel.SetActive(false);
    }

    public void ReturnToMainMenu()
    {
        // As the pause menu's exit does, the info of the game that ended is reset.
        GameControl.Instance.Tutorial = false;
        ClearBoosts();
        // Boosts and the tutorial flag are reset before the fade starts, so the loaded menu sees
        // them cleared.
        StartCoroutine(DoReturnToMainMenu());
    }

    private static void ClearBoosts()
    {
        GameControl.Instance.boostOption1Active = false;
        GameControl.Instance.boostOption2Active = false;
        GameControl.Instance.boostOption3Active = false;
    }

    private IEnumerator DoReturnToMainMenu()
    {
        ScreenFader.FadeTo(Color.white, 0.25f);
        // The wait is a little longer than the 0.25 s fade, so the screen is fully white before
        // the scene changes.
        yield return new WaitForSeconds(0.28f);

        // From the game at build index 1 this loads index 0, the MainMenu scene.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }

    //====
    // How to play
    //====

    public void ShowHowToPlayScreen()
    {
        HowToPlayPanel.SetActive(true);
        HowToPlayText.text = GameControl.Instance.GetHowToPlayString();
        HowToPlayPageText.text = GameControl.Instance.GetHowToPlayPageNavigationString();
    }

    //====
    // Tutorial and tips
    //====

    public void TutorialStartCheck()
    {
        StartedAsTutorialGame = GameControl.Instance.Tutorial;
        // A normal game starts at Length, so ShowTutorialStage hides the banner and mask right
        // away.
        TutorialStage = StartedAsTutorialGame ? 0 : TutorialStageMessages.Length;

        if (StartedAsTutorialGame)
        {
            State = GameState.Tutorial;
        }
        ShowTutorialStage();
    }

    public void TutorialBannerButtonHandler(bool next)
    {
        // Back never goes below 0; next has no upper bound, and only the step onto Length ends the
        // tutorial.
        TutorialStage = next ? TutorialStage + 1 : Mathf.Max(0, TutorialStage - 1);

        // With four messages, next at stage 3 reaches 4: the tutorial is marked done, saved, and
        // play waits for the player.
        if (TutorialStage == TutorialStageMessages.Length)
        {
            GameControl.Instance.Tutorial = false;
            GameControl.Instance.TutorialCompleted = true;
            SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
            State = GameState.WaitingForPlayer;
        }
        ShowTutorialStage();
    }

    private void ShowTutorialStage()
    {
        bool inTutorial = TutorialStage < TutorialStageMessages.Length;
        TutorialBanner.SetActive(inTutorial);
        ScreenMask.gameObject.SetActive(inTutorial);

        if (inTutorial)
        {
            TutorialBannerText.text = I2.Loc.ScriptLocalization.Get(TutorialStageMessages[TutorialStage]);
            // The arrow button shows only at stages 0 and 1; at stages 2 and 3 the player moves on
            // by acting on the board.
            TutorialBannerButton.SetActive(TutorialStage < 2);
            // Hand gets false only at stage 2 and Pile1 only at stage 3, the stages that ask the
            // player to use the hand and pile 1.
            ScreenMask.ToggleMaskPiece(ScreenMaskScript.MaskPiece.Hand, TutorialStage != 2);
            ScreenMask.ToggleMaskPiece(ScreenMaskScript.MaskPiece.Pile1, TutorialStage != 3);
        }
    }

    public void ShowTipMessage(int tipNumber)
    {
        // A tip reuses the tutorial banner and its button but changes neither TutorialStage nor
        // the mask.
        TutorialBanner.SetActive(true);
        TutorialBannerButton.SetActive(true);
        TutorialBannerText.text = I2.Loc.ScriptLocalization.Get("Tip " + tipNumber);
    }

    public void SaveTipCompleted(int tipIndex)
    {
        // The tip is saved as soon as it is marked, in the same slot the tutorial uses.
        GameControl.Instance.TipsCompleted[tipIndex] = true;
        SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
    }
}
