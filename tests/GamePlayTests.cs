/*
 * Plays whole games through the console player's commands and checks the board, the game state,
 * the screen text, the saved data and the sound calls captured in the log. Each test opens the
 * Menu, enters a game with StartGame and waits for the deal to settle. It then fixes card numbers
 * with SetNumber before clicking, so every compare has a known outcome. WaitForTurn and WaitUntil
 * advance engine frames until the compare is over and the cards stop moving, and assertions read
 * state only after such a wait. Sounds parses PlayOneShot lines from Log, so it sees only clips
 * played since Log was last cleared.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A game played through the player's commands: turns, piles finished and the end of a game, the die, the tutorial, pause, sound and music.</summary>
public class GamePlayTests : GameTest
{
    /// <summary>
    /// This is read afresh on each access because GameManager.Instance is replaced when a game
    /// restarts, as the play-again case shows.
    /// </summary>
    private static GameManager.GameState State => GameManager.Instance.State;

    private void WaitForTurn()
    {
        // The wait checks the cards as well as the state, so the next click or assertion sees a
        // settled board rather than cards still moving after the state has changed.
        WaitUntil(() => State != GameManager.GameState.Comparing && GameManager.Instance.GameBoard.CardsDoneMoving());
    }

    /// <summary>The rightmost hand card takes on the top card of the pile, both given their numbers.</summary>
    private void PlayTurn(GameArbiter board, int hand, int pile, int pileNumber)
    {
        SetNumber(board.Hand.Cards.Last(), hand);
        SetNumber(board.GetPile(pile).GetTopCard(), pileNumber);
        // The numbers are set before the clicks so the result is fixed: for example, hand 10
        // against pile 5 wins and hand 3 against pile 12 loses in the tests below.
        Run("click Hand", "click Pile " + pile);
        WaitForTurn();
    }

    /// <summary>Each time the clip played: its volume and pitch.</summary>
    private (float volume, float pitch)[] Sounds(string clip)
    {
        // Only lines shaped like 'PlayOneShot <clip> volume V pitch P' are kept, and both numbers
        // are parsed with the invariant culture so a decimal point reads the same under any
        // locale. A line 'PlayOneShot Lose volume 0.5 pitch 1.02' gives (0.5, 1.02). Results keep
        // log order, so Last() is the latest play.
        return Log.Select(line => Regex.Match(line, "^PlayOneShot " + clip + " volume ([0-9.]+) pitch ([0-9.]+)")).Where(m => m.Success)
            .Select(m => (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture))).ToArray();
    }

    private static bool Active(string path)
    {
        // GameObject.Find returns only active objects, so this reports whether the named panel or
        // button is currently shown.
        return GameObject.Find(path) != null;
    }

    [Fact]
    public void TurnWinCashesInAndLossShakesAndDiscards()
    {
        StartMenu();
        GameArbiter board = StartGame();
        WaitForTurn();
        // A fresh deal puts i+1 cards on pile i, from 1 on pile 0 to 8 on pile 7, which is 36 in
        // all. It also puts seven cards in the hand, turns four pile tops face up and leaves 11 in
        // the deck.
        Assert.Equal(Enumerable.Range(1, 8), Enumerable.Range(0, 8).Select(i => board.GetPile(i).GetCount()));
        Assert.Equal(7, board.Hand.GetCount());
        Assert.Equal(4, Enumerable.Range(0, 8).Count(i => board.GetPile(i).GetTopCard().IsFlipped));
        Assert.Equal("11", board.DeckCountText.text);
        // The chain is set before the first turn; the expected '6 pts' payout and the '3 pts per
        // card' label both follow from it.
        board.Chain = 3;

        // The card is kept as a reference so its face can be checked after the turn without
        // relying on what GetTopCard returns then.
        FlipCard pileCard = board.GetPile(7).GetTopCard();
        PlayTurn(board, 10, 7, 5);
        Assert.True(pileCard.IsFlipped);
        Assert.Equal(GameManager.GameState.PushOrStop, State);
        Assert.True(Active("PushAndStopButtons"));
        Assert.Equal("6 pts", GameObject.Find("PtsText").GetComponent<Text>().text);

        // Cashing in banks the held 6 points and takes pile 7 from 8 cards to 7, while the deck
        // counter drops from 11 to 10 and the hand stays at seven. The Best label still reads 0
        // pts mid-game.
        Run("click CashInButton");
        WaitUntil(() => State == GameManager.GameState.WaitingForPlayer && board.CardsDoneMoving());
        Assert.False(Active("PushAndStopButtons"));
        Assert.Equal(6, board.Points);
        Assert.Equal(7, board.Hand.GetCount());
        Assert.Equal(7, board.GetPile(7).GetCount());
        Assert.Equal("10", board.DeckCountText.text);
        Assert.Equal("6 pts", board.PointsText.text);
        Assert.Equal("3 pts per card", board.ChainText.text);
        Assert.EndsWith("Best</color> 0 pts", board.BestPointsText.text);

        // The loss must shake the GUI camera. The largest offset seen over all frames is kept
        // because the shake is over by the time the wait returns, when the camera must be back at
        // zero.
        Transform guiCamera = GameObject.Find("GUI Camera").transform;
        float shake = 0;
        SetNumber(board.Hand.Cards.Last(), 3);
        SetNumber(board.GetPile(6).GetTopCard(), 12);
        Run("click Hand", "click Pile 6");
        WaitUntil(() =>
        {
            shake = Mathf.Max(shake, guiCamera.localPosition.magnitude);
            return State == GameManager.GameState.WaitingForPlayer && board.CardsDoneMoving();
        });
        Assert.True(shake > 1f);
        Assert.True(guiCamera.localPosition == Vector3.zero);
        Assert.Contains("You Lose!", Screen());
        // A loss leaves the hand at 6 and pile 6 at 6, puts 4 cards on the discard pile and keeps
        // the 6 points already banked.
        Assert.Equal(6, board.Hand.GetCount());
        Assert.Equal(6, board.GetPile(6).GetCount());
        Assert.Equal(4, board.Discard.GetCount());
        Assert.Equal(6, board.Points);
        Assert.Empty(Errors);
    }

    [Fact]
    public void LastPileFinishedGivesItsBonusChainAndVictory()
    {
        StartMenu();
        GameArbiter board = StartGame();
        WaitForTurn();
        // Discarding every card on piles 1 to 7 leaves pile 0, with its single card, as the only
        // pile, so winning on it finishes the last pile.
        Enumerable.Range(1, 7).SelectMany(i => board.GetPile(i).Cards).ToList().ForEach(board.DiscardCard);
        WaitForTurn();
        board.GetPile(0).PileBonus = Pile.PileBonusType.CoinsSmall;

        PlayTurn(board, 10, 0, 3);
        // Coins arrive over frames, so the test waits for the total it expects instead of reading
        // them right after the turn.
        WaitUntil(() => CurrencyManager.Instance.Coins >= 5 + board.TotalCardsCaptured);

        Assert.Equal(GameManager.GameState.Victory, State);
        Assert.Equal(2, board.Chain);
        Assert.True(Active("EndGamePanel"));
        string screen = Screen();
        Assert.Contains("ScoreText: " + board.Points + " pts", screen);
        Assert.Contains("BestText: <color=#00FFFFFF>Best</color> " + board.Points + " pts", screen);
        Assert.Contains("Coins earned: " + CurrencyManager.Instance.Coins, screen);
        // The victory stores the score as the best in save slot 0 and counts one clear and one
        // completed game.
        Assert.Equal(board.Points, SaveLoadManager.LoadGameSaveInfo(0).BestScore);
        Assert.Equal(1, StatManager.Instance.TotalClears);
        Assert.Equal(1, StatManager.Instance.TotalGamesCompleted);
        Assert.Empty(Errors);
    }

    /// <summary>
    /// A menuState of -1 marks the play-again rows, which expect a new game or a warning rather
    /// than a menu state.
    /// </summary>
    [Theory]
    [InlineData("PlayAgainButton", false, -1)]
    [InlineData("PlayAgainButton", true, -1)]
    [InlineData("PrizeButton", false, (int)MainMenu.MenuState.PrizeMachine)]
    [InlineData("CloseButton", false, (int)MainMenu.MenuState.Main)]
    public void EmptyHandEndsTheGameAndTheEndPanelLeads(string button, bool boost, int menuState)
    {
        StartMenu();
        // The unlock is set directly and RefreshUI is called so the menu shows PlayButton_Boost as
        // usable.
        CurrencyManager.Instance.Mode2Unlocked = true;
        GameObject.Find("Canvas").GetComponent<MainMenu>().RefreshUI();
        if (boost)
        {
            // Ten coins let BoostButton1 be bought before Boost mode starts.
            CurrencyManager.Instance.Coins = 10;
            Run("click PlayButton", "click PlayButton_Boost", "click BoostButton1");
        }
        GameArbiter board = StartGame(boost ? "StartBoostModeButton" : "PlayButton_Hardcore");
        WaitForTurn();
        // Only the first hand card is left, so the losing turn below empties the hand and ends the
        // game; PlayTurn's Last() is then that same card.
        board.Hand.Cards.Skip(1).ToList().ForEach(board.DiscardCard);
        // Each prize costs 100 coins, so this gives the PrizeButton row enough to spend.
        CurrencyManager.Instance.Coins = 100;

        PlayTurn(board, 3, 7, 12);
        Assert.Equal(GameManager.GameState.GameOver, State);
        Assert.True(Active("EndGamePanel"));
        GameManager game = GameManager.Instance;

        Run("click " + button, "wait 1");
        // In Boost mode, playing again shows the end-game boost warning and keeps the same
        // GameManager. The plain play-again row must instead reach a new GameManager waiting for
        // the player.
        if (boost)
        {
            Assert.True(Active("BoostWarningMessagePanelEndGameVersion"));
            Assert.Same(game, GameManager.Instance);
        }
        else if (menuState < 0)
        {
            WaitUntil(() => GameManager.Instance != game && State == GameManager.GameState.WaitingForPlayer);
        }
        else
        {
            Assert.Equal((MainMenu.MenuState)menuState, GameObject.Find("Canvas").GetComponent<MainMenu>().GetMenuState());
        }
        Assert.Empty(Errors);
    }

    [Fact]
    public void DieRollsTwiceRevealsThenDiscardsTheHandCardButNotTheLast()
    {
        StartMenu();
        GameArbiter board = StartGame();
        WaitForTurn();
        // The log is cleared so the roll lines counted below come only from this use of the die.
        Log.Clear();
        // A die smaller than one still ends its flips.
        GameObject.Find("DiceFlipCard").transform.localScale = new Vector3(0.8f, 0.8f, 1f);

        Run("click Hand", "click DiceFlipCard");
        WaitUntil(() => State == GameManager.GameState.WaitingForPlayer && board.CardsDoneMoving());

        // Substring(18) skips the 18-character prefix 'Doing Dice Roll = ', so a line ending in
        // '3' gives 3.
        int[] rolls = Log.Where(l => l.StartsWith("Doing Dice Roll = ")).Select(l => int.Parse(l.Substring(18))).ToArray();
        Assert.Equal(2, rolls.Length);
        // A roll r names pile r-1, so a roll of 1 reveals pile 0; each pile rolled must end with
        // its top face up.
        Assert.All(rolls, roll => Assert.True(board.GetPile(roll - 1).GetTopCard().IsFlipped));
        // Using the die costs the selected hand card, taking the hand from 7 to 6, and counts one
        // roll in both the game and the stats even though two rolls are logged.
        Assert.Equal(6, board.Hand.GetCount());
        Assert.Equal(1, GameManager.Instance.DiceRolled);
        Assert.Equal(1, StatManager.Instance.DiceRolled);

        // With one hand card left, the die must not be usable: it turns grey, nothing is rolled,
        // the state stays the same and the last card is kept.
        board.Hand.Cards.Skip(1).ToList().ForEach(board.DiscardCard);
        WaitForTurn();
        Run("click Hand", "click DiceFlipCard", "wait 2");
        Assert.Equal(Color.grey, GameObject.Find("DiceFlipCard").GetComponent<Image>().color);
        Assert.Equal(GameManager.GameState.WaitingForPlayer, State);
        Assert.Equal(1, board.Hand.GetCount());
        Assert.Equal(1, GameManager.Instance.DiceRolled);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TutorialLeadsToHandCardThenPileOneAndIsSaved()
    {
        StartMenu();
        GameArbiter board = StartGame(tutorial: true);
        WaitForTurn();
        // The tutorial deal sets pile 1's top to 2 and keeps every 2 out of the hand.
        Assert.Equal(2, board.GetPile(1).GetTopCard().Number);
        Assert.DoesNotContain(board.Hand.Cards, card => card.Number == 2);
        Assert.Contains("TutorialBanner/Text: Welcome!", Screen());
        // Pause does nothing while the tutorial's opening page is shown.
        Run("click PauseButton", "wait 0.5");
        Assert.False(Active("PauseMenu"));

        // Two Next clicks reach the hand step. There HandMask is off and BoardPile1Mask is on,
        // which steers the click to the hand, and after the hand click the two masks swap.
        Run("click NextButton", "click NextButton");
        Assert.Contains("TutorialBanner/Text: Pick a card from your hand.", Screen());
        Assert.False(Active("NextButton"));
        Assert.False(Active("HandMask"));
        Assert.True(Active("BoardPile1Mask"));

        Run("click Hand");
        Assert.Contains("TutorialBanner/Text: Now pick the top card of the second pile.", Screen());
        Assert.True(Active("HandMask"));
        Assert.False(Active("BoardPile1Mask"));

        Run("click Pile 1");
        WaitForTurn();
        Assert.Equal(GameManager.GameState.PushOrStop, State);
        Assert.False(Active("TutorialBanner"));
        // Finishing the first compare closes the banner and saves TutorialCompleted in slot 0 at
        // once.
        Assert.True(SaveLoadManager.LoadGameSaveInfo(0).TutorialCompleted);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TipFiveShowsOnceWhenTheHandIsDownToFour()
    {
        StartMenu();
        GameArbiter board = StartGame();
        WaitForTurn();
        // Each losing turn (3 against 12) costs one hand card, from 7 to 6 and then to 5, and no
        // tip shows yet.
        PlayTurn(board, 3, 7, 12);
        PlayTurn(board, 3, 7, 12);
        Assert.False(Active("TutorialBanner"));

        // The third loss leaves four cards, which brings up tip five and records it in the save
        // right away.
        PlayTurn(board, 3, 7, 12);
        Assert.Contains("TutorialBanner/Text: Your hand is getting small", Screen());
        Assert.True(SaveLoadManager.LoadGameSaveInfo(0).Tip5Completed);

        // Once the tip is dismissed, a fourth loss leaves three cards and shows no banner, because
        // the tip is already marked done.
        Run("click NextButton");
        PlayTurn(board, 3, 7, 12);
        Assert.False(Active("TutorialBanner"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void PauseShowsModeResumesHelpsAndExitsToTheMenu()
    {
        StartMenu();
        StartGame();
        WaitForTurn();

        Run("click PauseButton");
        // The pause menu names the mode: StartGame's default button, PlayButton_Hardcore, is
        // labelled Brave Mode here.
        Assert.Contains("ModeLabelText: Brave Mode", Screen());
        Run("click Resume", "wait 0.5");
        Assert.False(Active("PauseMenu"));

        Run("click PauseButton", "click HelpButton");
        Assert.True(Active("HowToPlay"));
        Assert.Contains("PageText: 1/5", Screen());
        Run("click ExitButton");
        Assert.False(Active("HowToPlay"));

        // After 0.42 s the exit fade has reached full white, before the Menu scene is found.
        Run("click Exit", "wait 0.42");
        Assert.True(GameManager.Instance.ScreenFader.Color == Color.white);
        WaitUntil(() => GameObject.Find("Canvas") && GameObject.Find("Canvas").GetComponent<MainMenu>());
        Assert.Equal(MainMenu.MenuState.Main, GameObject.Find("Canvas").GetComponent<MainMenu>().GetMenuState());
        // The Menu's ad check counts the exited game (the run's count, then the stats' one, which the save held at 0).
        Assert.Contains(Log, line => line.StartsWith("min games played data: 1 1 "));
        Assert.Empty(Errors);
    }

    [Fact]
    public void SoundsPlayAtTheSfxVolumeAndMusicQuietsAtTheEnd()
    {
        StartMenu();
        // The SFX volume is set to 0.5 in Options before the game, and the clip volumes below are
        // checked against it.
        Run("click Options", "slide SfxSlider 0.5", "click BackButton");
        GameArbiter board = StartGame();
        WaitForTurn();
        Run("wait 5");

        Run("click PauseButton", "click Resume", "wait 0.5");
        Assert.Equal(0.5f, Sounds("ButtonClick").Last().volume);
        // A slight random pitch: each within 5%, not all exactly 1.
        Assert.All(Sounds("ButtonClick"), click => Assert.InRange(click.pitch, 0.95f, 1.05f));
        Assert.Contains(Sounds("ButtonClick"), click => click.pitch != 1f);

        PlayTurn(board, 3, 7, 12);
        // The Lose clip is checked within 0.475 to 0.525 rather than at exactly 0.5.
        Assert.InRange(Sounds("Lose").Last().volume, 0.475f, 0.525f);
        Assert.Equal(0.5f, Sounds("CardFlip[12]").Last().volume);

        // The card under pile 7's top is set to 4, so the push after the 13-over-3 win meets a
        // known number and the state stays PushOrStop.
        SetNumber(board.GetPile(7).Cards[board.GetPile(7).GetCount() - 2], 4);
        PlayTurn(board, 13, 7, 3);
        Run("click PushButton");
        WaitForTurn();
        Assert.Equal(GameManager.GameState.PushOrStop, State);
        Assert.Equal(0.5f, Sounds("RunScale1").Last().volume);

        float music = MusicManager.Volume;
        // With QuickEnd set, this cash-in is expected to reach GameOver. Three seconds later the
        // music must be below half its volume from before.
        GameControl.Instance.QuickEnd = true;
        Run("click CashInButton");
        WaitUntil(() => State == GameManager.GameState.GameOver);
        Run("wait 3");
        Assert.True(MusicManager.Volume < music / 2);
        Assert.Empty(Errors);
    }
}
