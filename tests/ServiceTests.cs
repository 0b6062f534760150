/*
 * Drives the game through its menus and boards to check saving and loading, social reporting, ads,
 * loot and callouts, and tooltips. Each test starts the menu or a game through GameTest helpers
 * and clicks named UI objects with Run. It then waits on game state and reads back the save file,
 * social scores and achievements, log lines or the rendered screen text. PlayToEnd is the shared
 * route to a finished game, and FreshPlayGames clears the Play Games singleton before tests that
 * sign in. Tests that change process-wide values, such as the device model or the mobile flag, put
 * them back in finally blocks.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Save and load, achievements and leaderboards, ads, loot and callouts, tooltips.</summary>
public class ServiceTests : GameTest
{
    /// <summary>
    /// Turns QuickEnd on for this one play, plays a card onto Pile 0, waits for GameOver, then
    /// turns QuickEnd off again. It returns the same board so callers can read its points.
    /// </summary>
    private GameArbiter PlayToEnd(GameArbiter board)
    {
        GameControl.Instance.QuickEnd = true;
        // OrderBy(...).Last() picks the card with the largest Number: with a hand numbered 2, 9
        // and 5 it clicks the 9.
        Run("click " + PathOf(board.Hand.Cards.OrderBy(card => card.Number).Last()), "click Pile 0");
        WaitUntil(() => GameManager.Instance.State == GameManager.GameState.GameOver);
        GameControl.Instance.QuickEnd = false;
        return board;
    }

    private static void FreshPlayGames()
    {
        // Sets the private static _instance field of PlayGamesPlatform to null through reflection,
        // so no instance from an earlier test carries into this one.
        typeof(GooglePlayGames.PlayGamesPlatform).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    private static bool Completed(string achievement)
    {
        bool completed = false;
        // The flag is read straight after the call, so only a callback that runs before
        // LoadAchievements returns can change the false default.
        Social.LoadAchievements(all => completed = all.Any(a => a.id == achievement && a.completed));
        return completed;
    }

    private static long Best(string board)
    {
        long best = -1;
        // -1 means no score. It stays -1 if the callback hasn't run, and it is set to -1 for an
        // empty board; otherwise the first entry's value is taken.
        Social.LoadScores(board, scores => best = scores.Length > 0 ? scores[0].value : -1);
        return best;
    }

    [Fact]
    public void SavePointsWriteWhatTheNextStartReads()
    {
        StartMenu();
        CurrencyManager.Instance.Coins = 400;
        Run("click GiftButton", "click Collection", "click PrizeMachineButton");
        Run("click PrizeButton", "click PrizeButton", "click PrizeButton", "click PrizeButton", "click BackButton");
        // Slot 0 is read from disk right after BackButton, so leaving the prize machine must
        // already have saved the coins.
        Assert.Equal(25, SaveLoadManager.LoadGameSaveInfo(0).Coins);
        // Index 4 is the fifth tip; the save reports it as Tip5Completed.
        GameControl.Instance.TipsCompleted[4] = true;
        // Keeps the date set by the GiftButton click so it can be compared after the reload.
        System.DateTime gift = CurrencyManager.Instance.LastRewardDate;
        GameArbiter board = PlayToEnd(StartGame());
        Assert.True(board.Points > 0);
        // The tuple lists the values in order: coins plus this game's earnings, active pattern 4,
        // five owned patterns, mode 2 unlocked, best score, one completed game, tutorial and tip 5
        // done, gift date and reward index 1.
        var expected = (25 + GameManager.Instance.CoinsEarnedThisGame, 4, 5, true, board.Points, 1, true, true, gift, 1);
        // The Menu keeps what the game changed: the next Play's save writes it again.
        Run("click CloseButton", "wait 1");
        StartGame();

        // Reads the file itself rather than the managers, so this checks what was written.
        GameSaveInfo save = SaveLoadManager.LoadGameSaveInfo(0);
        Assert.Equal(expected, (save.Coins, save.ActivePattern, save.PatternCollection.Count(p => p == 1), save.Mode2Unlocked,
            save.BestScore, save.TotalGamesCompleted, save.TutorialCompleted, save.Tip5Completed, save.LastRewardDate, save.RewardScheduleIndex));

        // After the reset, the managers must hold the same tuple, loaded back from the file by
        // StartMenu.
        Engine.Reset();
        StartMenu();
        CurrencyManager currency = CurrencyManager.Instance;
        Assert.Equal(expected, (currency.Coins, currency.ActivePattern, currency.UnlockedThemes, currency.Mode2Unlocked, StatManager.Instance.BestScore,
            StatManager.Instance.TotalGamesCompleted, GameControl.Instance.TutorialCompleted, GameControl.Instance.TipsCompleted[4], currency.LastRewardDate, currency.RewardScheduleIndex));
        // The coin panel has to show the loaded count too, not only the manager field.
        Assert.Contains("CoinsPanel/Text: " + currency.Coins, Screen());
    }

    [Fact]
    public void BrokenSaveFailsTheLoadWritesACrashReportAndTheMenuStarts()
    {
        // Puts a three-byte file in place of slot 0's save before the menu starts; the test
        // expects the load to reject it.
        File.WriteAllBytes(Path.Combine(DataDir, "SavedGame0.hgsave"), new byte[] { 11, 0, 7 });
        StartMenu();

        Assert.True(GameControl.Instance.GameLoadFailed);
        Assert.Contains("CoinsPanel/Text: 0", Screen());
        // A failed load leaves the values as they are.
        CurrencyManager.Instance.Coins = 7;
        // A second load also fails and must leave the coin value of 7 as it is.
        Assert.False(SaveLoadManager.Load(0));
        Assert.Equal(7, CurrencyManager.Instance.Coins);
        // Two failed loads, one at start-up and one here, are expected to leave two report files.
        Assert.Equal(2, Directory.GetFiles(DataDir, "Crash Report *.txt").Length);
    }

    [Fact]
    public void AndroidSignsInUnlocksReportsAndShowsThroughPlayGames()
    {
        FreshPlayGames();
        StartMenu();
        Assert.IsType<AndroidPlatform>(Platform.Instance);
        Assert.True(Social.localUser.authenticated);

        int points = PlayToEnd(StartGame()).Points;
        // After one finished game, the play-one-game achievement must be complete and the top
        // score on the default board must equal that game's points.
        Assert.True(Completed("ACHIEVEMENT_ID_PLAY_1_GAME"));
        Assert.Equal(points, Best("LEADERBOARD_ID_DEFAULT"));

        // Closes the end panel, then opens leaderboards, achievements and rating from the menu;
        // each one is checked by the log line it writes.
        Run("click CloseButton", "wait 1", "click Leaderboards", "click Options", "click AchievementsButton", "click RateButton");
        Assert.Contains(Log, line => line.StartsWith("Leaderboards") && line.Contains("LEADERBOARD_ID_DEFAULT " + points));
        Assert.Contains(Log, line => line.StartsWith("Achievements") && line.Contains("ACHIEVEMENT_ID_PLAY_1_GAME 100% completed"));
        Assert.Contains("OpenURL market://details?id=com.dalrefen.bravehand", Log);
    }

    [Fact]
    public void BoostBestGoesToItsOwnBoard()
    {
        FreshPlayGames();
        // A saved Brave best above the Boost game's points.
        StartMenu();
        StatManager.Instance.BestScore = 1000;
        // Saving and then resetting leaves the best of 1000 in the file that the next StartMenu
        // loads.
        SaveLoadManager.Save(0);
        Engine.Reset();
        StartMenu();
        // Sets what this Boost path uses: mode 2 unlocked, coins for the boost, and the tutorial
        // done.
        CurrencyManager.Instance.Mode2Unlocked = true;
        CurrencyManager.Instance.Coins = 10;
        GameControl.Instance.TutorialCompleted = true;
        Run("click PlayButton", "click PlayButton_Boost", "click BoostButton1", "click StartBoostModeButton");
        // The Boost path doesn't go through StartGame, so the test waits for a GameManager to
        // exist and reach WaitingForPlayer.
        WaitUntil(() => GameManager.Instance && GameManager.Instance.State == GameManager.GameState.WaitingForPlayer);
        GameArbiter board = PlayToEnd(GameManager.Instance.GameBoard);

        Assert.True(board.Points > 0);
        // The Boost points must land in BestScoreMode3 and on the classic board, even though the
        // saved best of 1000 is higher.
        Assert.Equal(board.Points, SaveLoadManager.LoadGameSaveInfo(0).BestScoreMode3);
        Assert.Equal(board.Points, Best("LEADERBOARD_ID_CLASSIC"));
    }

    [Fact]
    public void IOSReportsThroughGameCenter()
    {
        FreshPlayGames();
        // Adding the component while the object is inactive holds back Unity's Awake until
        // SetActive(true). By then Social.Active is already cleared, and Platform.Instance must
        // turn out to be the iOS one.
        Social.Active = null;
        GameObject ios = new GameObject("iOSPlatform");
        ios.SetActive(false);
        ios.AddComponent<iOSPlatform>();
        ios.SetActive(true);
        StartMenu();
        Assert.IsType<iOSPlatform>(Platform.Instance);

        int points = PlayToEnd(StartGame()).Points;
        // Game Center uses its own ids for the leaderboard and the achievement.
        Assert.Equal(points, Best("highscoremode1"));
        Assert.True(Completed("play_1_game"));
    }

    [Fact]
    public void StartUpInterstitialWaitsForTheTutorial()
    {
        StartMenu();
        // On a first start without the tutorial done, no start-up ad is shown.
        Assert.False(AdManager.Instance.StartUpAdShown);
        GameControl.Instance.TutorialCompleted = true;
        SaveLoadManager.Save(0);

        Engine.Reset();
        StartMenu();
        // Once TutorialCompleted is saved and the game restarts, exactly one showAd event with
        // location mainMenu is logged.
        Assert.True(AdManager.Instance.StartUpAdShown);
        Assert.Single(Log, "Analytics event 'showAd': location=mainMenu");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoAdsWhenTurnedOffOrOnAmazon(bool amazon)
    {
        // Keeps the real model so the finally block can restore it for later tests.
        string model = SystemInfo.deviceModel;
        try
        {
            // In the Amazon case only the device model changes; in the other case ads are turned
            // off through SetShowAdPermissions after the menu starts.
            SystemInfo.deviceModel = amazon ? "Amazon KFTRWI" : model;
            StartMenu();
            if (!amazon)
            {
                AdManager.Instance.SetShowAdPermissions(false);
            }
            Assert.False(AdManager.Instance.AllowAds);
            // With ads off, there is no Shop object in the scene.
            Assert.Null(GameObject.Find("Shop"));
            PlayToEnd(StartGame());

            // A whole game must log no showAd event and must leave the end panel's video button
            // hidden.
            Assert.DoesNotContain(Log, line => line.Contains("'showAd'"));
            Assert.False(GameManager.Instance.VideoAdButton.activeSelf);
        }
        finally
        {
            SystemInfo.deviceModel = model;
        }
    }

    [Fact]
    public void RewardedVideosPayOnTheEndPanelTheMenuAndThePrizeMachine()
    {
        StartMenu();
        PlayToEnd(StartGame());
        int earned = GameManager.Instance.CoinsEarnedThisGame;
        int coins = CurrencyManager.Instance.Coins;
        // The end-panel video adds twice the game's earnings on top of the coins already credited;
        // for example, 30 coins with 6 earned become 42.
        Run("click VideoAdButton");
        Assert.Equal(coins + 2 * earned, CurrencyManager.Instance.Coins);
        // The button is hidden once the video has paid.
        Assert.False(GameManager.Instance.VideoAdButton.activeSelf);

        Run("click CloseButton", "wait 1", "click Shop", "click WatchVideoButton");
        // The Shop video pays a flat 40 more.
        Assert.Equal(coins + 2 * earned + 40, CurrencyManager.Instance.Coins);
        Run("click BackButton", "click Collection", "click PrizeMachineButton", "click VideoPrizeButton");
        // The prize-machine video costs no coins and gives pattern 1 instead.
        Assert.Equal(coins + 2 * earned + 40, CurrencyManager.Instance.Coins);
        Assert.Equal(1, CurrencyManager.Instance.PatternCollection[1]);
    }

    [Fact]
    public void IronSourceRewardedVideoGivesTheMenuReward()
    {
        // Builds an AdManager set to IronSource on an inactive object that is kept across scene
        // loads, so it exists before StartMenu. Assert.Same then shows the menu took it as
        // AdManager.Instance.
        GameObject ads = new GameObject("IronSourceAds");
        ads.SetActive(false);
        ads.AddComponent<AdManager>().AdNetwork = AdManager.AdNetworkType.IronSource;
        Object.DontDestroyOnLoad(ads);
        ads.SetActive(true);
        StartMenu();
        Assert.Same(ads.GetComponent<AdManager>(), AdManager.Instance);

        Run("click Shop", "click WatchVideoButton");
        // The Shop video must leave exactly 40 coins, the same reward the default network gives.
        Assert.Equal(40, CurrencyManager.Instance.Coins);
    }

    [Fact]
    public void LootFactoryMakesSavesAndLoadsStatBonuses()
    {
        StartMenu();
        StatBonus bonus = LootFactory.Create(StatBonusType.Money, 7);
        // Create builds a Money bonus of 7 whose callout icon is the sprite named Money Icon.
        Assert.Equal((StatBonusType.Money, 7, "Money Icon"), (bonus.Type, bonus.Value, bonus.CalloutIcon.name));

        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // Writes the bonus, then a null entry, then a stray byte 9. The three Loads below check
        // the round trip, the null case, and a byte that Load must not accept.
        LootFactory.Save(bonus, writer);
        LootFactory.Save(null, writer);
        writer.Write((byte)9);
        stream.Position = 0;
        BinaryReader reader = new BinaryReader(stream);
        StatBonus loaded = (StatBonus)LootFactory.Load(reader);
        Assert.Equal((StatBonusType.Money, 7), (loaded.Type, loaded.Value));
        Assert.Null(LootFactory.Load(reader));
        Assert.ThrowsAny<System.Exception>(() => LootFactory.Load(reader));
    }

    [Fact]
    public void LootHostGivesItsLootWithAGrowingCallout()
    {
        StartMenu();
        StartGame();
        // CreateHost wraps a Points bonus of 3.
        LootHost host = LootFactory.CreateHost(StatBonusType.Points, 3);
        bool complete = false;
        // The handler is attached before DoAction so the end of the action is caught.
        host.ActionComplete += action => complete = true;

        host.DoAction();
        // The callout is looked up under the HUD callout host, where DoAction put it.
        Callout callout = GameManager.Instance.HudCalloutHost.GetComponentInChildren<Callout>();
        Run("wait 0.1");
        // Width is sampled at 0.1 s and again when the action completes; a larger final width
        // shows the callout grew.
        float size = ((RectTransform)callout.transform).sizeDelta.x;
        Assert.True(size > 0f);
        WaitUntil(() => complete);
        Assert.True(((RectTransform)callout.transform).sizeDelta.x > size);
        Assert.Equal("+3", callout.Text);
    }

    [Fact]
    public void CalloutHostBanksCoinsAndShowsPassingCallouts()
    {
        StartMenu();
        StartGame();
        CalloutHost host = GameManager.Instance.HudCalloutHost;
        Transform pile = GameObject.Find("Pile 3").transform;
        int coins = CurrencyManager.Instance.Coins;

        // Sends 5 coins from Pile 3 as a callout. The test waits on the coin total, since the
        // coins aren't counted at once.
        host.GiveCoinToBank(pile, 5);
        Callout coin = host.GetComponentInChildren<Callout>();
        WaitUntil(() => CurrencyManager.Instance.Coins == coins + 5);
        // Arrival means the coin callout sits exactly on the board's coins icon, and the same 5
        // also count as earned this game.
        Assert.True(coin.transform.position == GameManager.Instance.GameBoard.CoinsIcon.transform.position);
        Assert.Equal(5, GameManager.Instance.CoinsEarnedThisGame);

        host.ShowBigBonusFeedback(pile, Color.white);
        host.FloatingMessage(pile, "Well done");
        // With the coin callout still there, the bonus and the message make three.
        Assert.Equal(3, host.GetComponentsInChildren<Callout>().Length);
        Assert.Contains("CalloutHost/Callout(Clone)/Text: Well done", Screen());
        // After 3 s, every callout has gone from the host.
        Run("wait 3");
        Assert.Empty(host.GetComponentsInChildren<Callout>());
    }

    [Theory]
    [InlineData(false, "hover DeckPanel", "click DeckPanel")]
    [InlineData(true, "click DeckPanel", "hover DeckPanel")]
    public void TooltipOpensOnPointingOrPressingAndClosesOnLeaving(bool mobile, string open, string other)
    {
        // Chooses the input mode: the desktop run opens on hover and the mobile run on click. The
        // finally block puts the flag back to false.
        Application.isMobilePlatform = mobile;
        try
        {
            StartMenu();
            StartGame();
            // First runs the action that must not open the tooltip in this mode.
            Run(other);
            Assert.DoesNotContain("TooltipWindow", Screen());
            Run(open);
            Assert.Contains("HUDCanvas/TooltipWindow/Text: Cards left in the deck", Screen());
            if (!mobile)
            {
                // Leaving the panel must close the tooltip on desktop.
                Run("leave DeckPanel");
                Assert.DoesNotContain("TooltipWindow", Screen());
            }
        }
        finally
        {
            Application.isMobilePlatform = false;
        }
    }
}
