/*
 * Drives the main menu through the console player and checks the managers, the theme visuals, the
 * settings, coin gifts, the prize machine and mode unlocks. Helpers reach scene objects by path
 * (Get, PortraitShown, Playing) or count them by type. WinPrizes funds and spends prize pulls
 * through the Collection screen, so later steps see more themes owned. Several tests then start a
 * game to check that menu choices such as unlocked modes, boosts, themes and settings carry into
 * play. Values are read straight after commands, or after 'wait' commands that advance engine
 * time.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Menu driven through the player's commands: the start, the Boost and Jumbo Deck modes, how to play and credits, settings, coin gifts, the prize machine and themes.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// If no active object has that path, the call on the null result throws, so a missing panel
    /// fails the test at this point.
    /// </summary>
    private static T Get<T>(string path) where T : Component
    {
        return GameObject.Find(path).GetComponent<T>();
    }

    private static Texture PortraitShown()
    {
        // The portrait texture is read from the material on Background/Portrait/Surface, which is
        // where a theme's PortraitTexture must end up.
        return Get<Renderer>("Background/Portrait/Surface").material.mainTexture;
    }

    private static bool Playing(string effect)
    {
        return Get<ParticleSystem>("ThemeManager/" + effect).isPlaying;
    }

    /// <summary>
    /// Each prize costs 100 coins, so exactly count pulls are funded. The Menu starts with one
    /// theme, so WinPrizes(4) gives five themes and WinPrizes(10) gives eleven.
    /// </summary>
    private void WinPrizes(int count)
    {
        CurrencyManager.Instance.Coins = 100 * count;
        Run("click Collection", "click PrizeMachineButton");
        for (int i = 0; i < count; i++)
        {
            Run("click PrizeButton");
        }
        Run("click BackButton");
    }

    private static FlipCard[] DeckCards()
    {
        // FlipCards are filtered by the 'Card ' name prefix, so only deck cards are returned.
        return UnityEngine.Object.FindObjectsOfType<FlipCard>().Where(card => card.name.StartsWith("Card ")).ToArray();
    }

    private static int Count<T>() where T : UnityEngine.Object
    {
        // FindObjectsOfType counts active objects of the type, so a duplicated manager would show
        // as 2.
        return UnityEngine.Object.FindObjectsOfType<T>().Length;
    }

    [Fact]
    public void StartKeepsOneOfEachManagerAppliesTheThemeAndFadesMusicIn()
    {
        // The music fades in: it is under 0.01 at start, above 0.1 after one second, and at the
        // saved music volume (to two decimals) after six.
        Player.Start();
        float firstVolume = MusicManager.Instance.AudioSource.volume;
        Run("wait 1");
        Assert.True(firstVolume < 0.01f && MusicManager.Instance.AudioSource.volume > 0.1f);
        Run("wait 5");
        Assert.Equal(SettingsMenu.MusicVolume, MusicManager.Instance.AudioSource.volume, 2);

        // A round trip through a game and back to the Menu must leave exactly one of each
        // persistent manager, with the 130 coins set here still shown.
        CurrencyManager.Instance.Coins = 130;
        StartGame();
        Run("click PauseButton", "click Exit", "wait 1");

        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1 }, new[] { Count<ThemeManager>(), Count<GameControl>(), Count<CurrencyManager>(),
            Count<StatManager>(), Count<SoundEffectsController>(), Count<MusicManager>(), Count<AdManager>(), Count<Platform>() });
        Assert.Equal(GameAssets.Themes[0].PortraitTexture, PortraitShown());
        Assert.Equal(ThemeManager.Instance.UIAccentColor, Get<Image>("PlayButton").color);
        Assert.True(Playing("LeafParticles"));
        string screen = Screen();
        Assert.Contains("Canvas/CoinsPanel/Text: 130", screen);
        Assert.Contains("GiftButton/Text: Free Coins!", screen);
    }

    [Fact]
    public void BoostModeUnlocksAtFiveThemesAndItsPanelBuysBoosts()
    {
        StartMenu();
        Run("click PlayButton");
        // Boost mode starts locked and is unlocked by the four prizes below, which bring the
        // themes to five.
        Assert.False(Get<Button>("PlayButton_Boost").interactable);
        Run("click BackButton");
        WinPrizes(4);
        // With 25 coins, the two boosts bought below leave 15, so together they cost 10.
        CurrencyManager.Instance.Coins = 25;
        // Starting Boost mode with no boost chosen shows a warning panel instead of a game.
        Run("click PlayButton", "click PlayButton_Boost", "click StartBoostModeButton");
        Assert.NotNull(GameObject.Find("BoostWarningMessagePanel"));

        Run("click WarningBackButton", "click BoostButton1", "click BoostButton2");
        Assert.Equal(15, CurrencyManager.Instance.Coins);
        Assert.True(Get<Fader>("Canvas/CoinsPanel/Text").isColorFading());
        // Two clicks on BoostButton3 show its description and leave the coins at 15.
        Run("click BoostButton3");
        Assert.Contains("DescriptionText: Win with it to turn the pile's bonus into double points.", Screen());
        Run("click BoostButton3");
        Assert.Contains("Canvas/CoinsPanel/Text: 15", Screen());

        GameControl.Instance.TutorialCompleted = true;
        Run("click StartBoostModeButton");
        WaitUntil(() => GameManager.Instance && GameManager.Instance.State == GameManager.GameState.WaitingForPlayer);
        GameArbiter board = GameManager.Instance.GameBoard;
        Assert.Equal(GameControl.GameMode.Boost, GameControl.Instance.Mode);
        // The Boost deck holds 56 cards, with exactly two boosted cards, both of them bombs.
        Assert.Equal(56, board.DeckSize());
        Assert.Equal(2, DeckCards().Count(card => card.Boost == FlipCard.BoostType.Bomb));
        Assert.Equal(2, DeckCards().Count(card => card.Boost != FlipCard.BoostType.None));
    }

    [Fact]
    public void JumboDeckUnlocksAtElevenThemesAndDealsNinetyCardsEightPerPile()
    {
        StartMenu();
        Run("click PlayButton");
        Assert.False(Get<Button>("PlayButton_Jumbo").interactable);
        Run("click BackButton");
        WinPrizes(10);

        // Eight cards on each of the eight piles make up the 64 logged as dealt, out of 90.
        Assert.Equal(90, StartGame("PlayButton_Jumbo").DeckSize());
        Assert.Contains("Total Cards Dealt: 64", Log);
        Assert.Contains("DeckCountText: 19", Screen());
    }

    [Fact]
    public void HowToPlayAndCreditsPagesWrapAroundWithAccentAndBoostNames()
    {
        StartMenu();
        // The tag is built from the current theme's accent colour, so the help pages must embed
        // that colour.
        string accent = "<color=#" + ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor) + ">";
        Run("click MoreButton");
        Assert.Contains("HowToPlay/NavigationPanel/PageText: 1/5", Screen());
        Assert.Contains(accent, Get<Text>("HowToPlayText").text);

        // Button1 on page 1 goes to page 5 and Button2 on page 5 returns to page 1, so the pages
        // wrap both ways; the credits wrap the same way over three pages.
        Run("click Canvas/HowToPlay/NavigationPanel/Button1");
        string page5 = Get<Text>("HowToPlayText").text;
        Assert.Contains("HowToPlay/NavigationPanel/PageText: 5/5", Screen());
        Assert.True(page5.Contains(accent) && page5.Contains("Bomb") && page5.Contains("Guardian") && page5.Contains("Phoenix"));
        Run("click Canvas/HowToPlay/NavigationPanel/Button2");
        Assert.Contains("HowToPlay/NavigationPanel/PageText: 1/5", Screen());

        Run("click BackButton", "click Options", "click Credits", "click Canvas/CreditsPanel/NavigationPanel/Button1");
        Assert.Contains("CreditsPanel/NavigationPanel/PageText: 3/3", Screen());
        Run("click Canvas/CreditsPanel/NavigationPanel/Button2");
        Assert.Contains("CreditsPanel/NavigationPanel/PageText: 1/3", Screen());
    }

    [Fact]
    public void SettingsAreKeptAndApplied()
    {
        StartMenu();
        bool cameraEffects = SettingsMenu.UseCameraEffects;
        // The slider value is saved to PlayerPrefs at once, and the click sound already plays at
        // the new 0.4.
        Run("click Options", "slide SfxSlider 0.4", "toggle CameraEffectsToggle", "click MessyPilesButton");
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("Sfx Volume"));
        Assert.Contains(Log, line => line.StartsWith("PlayOneShot ButtonClick volume 0.4"));
        // After six seconds the start's fade-in is over, so the slider's 0.3 is the actual source
        // volume.
        Run("wait 6", "slide MusicSlider 0.3");
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("Music Volume"));
        Assert.Equal(0.3f, MusicManager.Instance.AudioSource.volume, 3);
        Run("slide MusicSlider 0");
        Assert.NotEqual(cameraEffects, SettingsMenu.UseCameraEffects);
        Assert.False(SettingsMenu.MessyPiles);

        Assert.True(Playing("LeafParticles"));
        Run("click BackgroundAnimationButton");
        Assert.False(Playing("LeafParticles") || SettingsMenu.BackgroundAnimation);
        Run("click BackgroundAnimationButton");
        Assert.True(Playing("LeafParticles") && SettingsMenu.BackgroundAnimation);

        GameControl.Instance.TutorialCompleted = true;
        Run("click ResetTutorialButton", "click BackButton", "click PlayButton", "click PlayButton_Hardcore");
        WaitUntil(() => GameManager.Instance && GameManager.Instance.State == GameManager.GameState.Tutorial);
        // With messy piles off, every hand card keeps a z rotation of 0; the theme test, with
        // default settings, finds a tilted card.
        Assert.All(GameManager.Instance.GameBoard.Hand.Cards, card => Assert.Equal(0f, card.transform.eulerAngles.z));

        // The next start keeps the music volume, 0 too.
        Engine.Reset();
        StartMenu();
        Run("wait 6");
        // The saved 0 is kept through the reset rather than being replaced by another volume.
        Assert.Equal(0f, MusicManager.Volume);
    }

    [Fact]
    public void GiftGivesCoinsThenShowsTheTimeToTheNext()
    {
        StartMenu();
        DateTime before = DateTime.Now;
        Run("click GiftButton");

        // The first gift pays 25 coins, moves the schedule to index 1, stamps the time and saves
        // the coins at once. The button then hides and a countdown to the next gift, 15 minutes
        // away, shows.
        Assert.Equal(25, CurrencyManager.Instance.Coins);
        Assert.Equal(1, CurrencyManager.Instance.RewardScheduleIndex);
        Assert.InRange(CurrencyManager.Instance.LastRewardDate, before, DateTime.Now);
        Assert.Equal(25, SaveLoadManager.LoadGameSaveInfo(0).Coins);
        Assert.Null(GameObject.Find("GiftButton"));
        Assert.Contains("GiftTimeText: Free coins in: / 15 m", Screen());

        // Moving the last reward 16 minutes back passes the 15-minute wait; going through
        // Collection and back refreshes the menu, which shows the button again.
        CurrencyManager.Instance.LastRewardDate = DateTime.Now.AddMinutes(-16);
        Run("wait 1", "click Collection", "click BackButton");
        Assert.NotNull(GameObject.Find("GiftButton"));
    }

    [Fact]
    public void PrizeMachineWinsTheNextThemeForHundredCoinsAndUnlocksModes()
    {
        StartMenu();
        // At 99 coins, one short of the price, the pull fails and nothing is spent.
        CurrencyManager.Instance.Coins = 99;
        Run("click Collection", "click PrizeMachineButton", "click PrizeButton");
        Assert.Contains("PrizeResultText: You need 100 coins for a prize.", Screen());
        Assert.Equal(99, CurrencyManager.Instance.Coins);

        CurrencyManager.Instance.Coins = 100;
        Run("click PrizeButton");
        // The first paid pull wins theme 1, Starry Night, marked as owned in PatternCollection[1].
        Assert.Contains("PrizeResultText: You found a new page: Starry Night!", Screen());
        Assert.Equal(0, CurrencyManager.Instance.Coins);
        Assert.Equal(1, CurrencyManager.Instance.PatternCollection[1]);
        Run("click BackButton", "click Collection");
        string screen = Screen();
        Assert.Contains("Starry Night/NamePanel/NameText: Starry Night", screen);
        // Themes not yet found show as 'Page N', and the count reads 2 of 16.
        Assert.Contains("Sunlit Glade/NamePanel/NameText: Page 3", screen);
        Assert.Contains("found 2 of 16", screen);

        CurrencyManager.Instance.Coins = 900;
        Run("click PrizeMachineButton");
        // Each pull adds one theme: Boost unlocks at 5 themes and Jumbo at 11.
        for (int themes = 3; themes <= 11; themes++)
        {
            Run("click PrizeButton");
            Assert.Equal(themes, CurrencyManager.Instance.UnlockedThemes);
            Assert.Equal(themes >= 5, CurrencyManager.Instance.Mode2Unlocked);
            Assert.Equal(themes >= 11, CurrencyManager.Instance.Mode3Unlocked);
        }
        Run("click BackButton", "click PlayButton");
        Assert.True(Get<Button>("PlayButton_Boost").interactable && Get<Button>("PlayButton_Jumbo").interactable);
    }

    [Fact]
    public void ChoosingAThemeAppliesItInTheMenuAndTheGame()
    {
        StartMenu();
        WinPrizes(9);
        Customizer starry = GameAssets.Themes[1], lantern = GameAssets.Themes[9];
        Run("click Collection", "click Destiny");
        Assert.Equal(lantern.ColorValue1, ThemeManager.Instance.UIAccentColor);
        Run("click Starry Night");
        Assert.Equal(starry.ColorValue1, ThemeManager.Instance.UIAccentColor);
        Assert.Equal(starry.ColorValue1, Get<Image>("BackButton").color);
        Assert.Equal(starry.CardBack, ThemeManager.Instance.CardBack);
        Assert.Equal(starry.PortraitTexture, PortraitShown());
        // Starry Night plays star particles, stops the leaves and has no lantern light; Lantern
        // Hall stops the stars and adds the light.
        Assert.True(Playing("StarParticles") && !Playing("LeafParticles"));
        Assert.Null(GameObject.Find("LanternLight"));

        Run("click Lantern Hall");
        Assert.False(Playing("StarParticles"));
        Assert.NotNull(GameObject.Find("LanternLight"));

        Run("click BackButton");
        GameArbiter board = StartGame();
        // In the game, every deck card's back, the die outline and the portrait follow the theme
        // last chosen in the Menu.
        Assert.All(DeckCards(), card => Assert.Equal(lantern.CardBack, card.BackSprite));
        Assert.Equal(lantern.ColorValue1, Get<Outline>("DiceFlipCard").effectColor);
        Assert.Equal(lantern.PortraitTexture, PortraitShown());
        Assert.NotNull(GameObject.Find("LanternLight"));
        Assert.Contains(board.Hand.Cards, card => card.transform.eulerAngles.z != 0f);
    }
}
