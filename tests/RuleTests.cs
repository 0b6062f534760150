/*
 * Checks the game's scoring and rule methods on a real board, often by setting GameArbiter fields
 * and calling its methods directly instead of clicking. Board starts a default game and overwrites
 * the chain, the held points, the run length and the static bonus, so payouts can be worked out by
 * hand. Other tests set coins, stats or prize collections on the singletons and call their checks.
 * Where a rule acts over frames, the test waits or runs 'wait' before reading. Achievements are
 * read back through Social.LoadAchievements.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the game rests on: scoring, compare, pile bonuses, decks, game end, coins and prizes, ads, achievements, save.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Each argument overwrites the matching scoring field after the game has started.
    /// </summary>
    private GameArbiter Board(int chain, int held, int run, int bonus)
    {
        StartMenu();
        GameArbiter board = StartGame();
        board.Chain = chain;
        board.PointsInHolding = held;
        board.RunLength = run;
        board.BonusStaticPointsInHolding = bonus;
        return board;
    }

    [Fact]
    public void PayoutIsChainTimesHeldTimesRunPlusStatic()
    {
        GameArbiter board = Board(3, 2, 4, 5);

        // 3 chain × 2 held × 4 run + 5 static = 29. Passing true counts one more held point, 3 × 3
        // × 4 + 5 = 41, and the second flag doubles the whole payout to 58.
        Assert.Equal(3 * 2 * 4 + 5, board.GetPointsPayoutIfCashedInNow(false));
        Assert.Equal(3 * 3 * 4 + 5, board.GetPointsPayoutIfCashedInNow(true));
        Assert.Equal((3 * 2 * 4 + 5) * 2, board.GetPointsPayoutIfCashedInNow(false, true));
        // Adding 0 refreshes the points text without changing the held points; the bracketed 41
        // matches the payout with one more held card.
        board.AddPointsInHolding(0);
        Assert.Contains(">(41)</color> 0 pts", board.PointsText.text);
    }

    /// <summary>
    /// Row one: 2 over 14 wins and scouts an Ace worth 20 static points, with nothing held. Row
    /// two: 5 under 9 loses. Row three: 7 against 7 loses, so a tie goes to the pile.
    /// </summary>
    [Theory]
    [InlineData(2, 14, GameManager.GameState.PushOrStop, 0, 20)]
    [InlineData(5, 9, GameManager.GameState.WaitingForPlayer, 0, 0)]
    [InlineData(7, 7, GameManager.GameState.WaitingForPlayer, 0, 0)]
    public void CompareHigherWinsTwoTakesAceEqualLoses(int hand, int pile, GameManager.GameState state, int held, int bonus)
    {
        GameArbiter board = Board(1, 0, 0, 0);
        FlipCard handCard = board.Hand.Cards[board.Hand.Cards.Count - 1];
        SetNumber(handCard, hand);
        SetNumber(board.GetPile(3).GetTopCard(), pile);

        // The hand card is clicked by its path, so the card given the number is the one played.
        Run("click " + PathOf(handCard), "click Pile 3");
        WaitUntil(() => GameManager.Instance.State == GameManager.GameState.PushOrStop
            || GameManager.Instance.State == GameManager.GameState.WaitingForPlayer);

        Assert.Equal(state, GameManager.Instance.State);
        Assert.Equal(held, board.PointsInHolding);
        Assert.Equal(bonus, board.BonusStaticPointsInHolding);
        Assert.Equal(bonus > 0, GameManager.Instance.ScoutedAce);
        bool won = state == GameManager.GameState.PushOrStop;
        Assert.Equal(won ? 1 : 0, board.RunLength);
        // A win keeps seven hand cards and pile 3's four cards; a loss takes each down by one.
        Assert.Equal(won ? 7 : 6, board.Hand.GetCount());
        Assert.Equal(won ? 4 : 3, board.GetPile(3).GetCount());
        Assert.Equal(!won, Screen().Contains("You Lose!"));
    }

    [Theory]
    [InlineData(FlipCard.BoostType.Bomb)]
    [InlineData(FlipCard.BoostType.Guardian)]
    [InlineData(FlipCard.BoostType.BirdOfParadise)]
    public void BombRevealsEveryPileGuardianAddsTwoToTheChainPhoenixDoublesThePile(FlipCard.BoostType boost)
    {
        GameArbiter board = Board(1, 0, 0, 0);
        FlipCard handCard = board.Hand.Cards[board.Hand.Cards.Count - 1];
        handCard.Boost = boost;
        SetNumber(handCard, 14);
        SetNumber(board.GetPile(3).GetTopCard(), 3);
        // The pile bonus is cleared so that only the boost can change it.
        board.GetPile(3).PileBonus = Pile.PileBonusType.None;

        Run("click " + PathOf(handCard), "click Pile 3");
        WaitUntil(() => GameManager.Instance.State == GameManager.GameState.PushOrStop && board.CardsDoneMoving());
        Assert.Equal(boost == FlipCard.BoostType.Bomb, Enumerable.Range(0, 8).All(i => board.GetPile(i).GetTopCard().IsFlipped));
        Assert.Equal(boost == FlipCard.BoostType.BirdOfParadise ? Pile.PileBonusType.ScoreX2 : Pile.PileBonusType.None, board.GetPile(3).PileBonus);

        Run("click CashInButton");
        WaitUntil(() => GameManager.Instance.State == GameManager.GameState.WaitingForPlayer && board.CardsDoneMoving());
        // The chain starts at 1: Guardian raises it to 3 after the cash-in, and the other boosts
        // leave it at 1.
        Assert.Equal(boost == FlipCard.BoostType.Guardian ? 3 : 1, board.Chain);
        Assert.Empty(Errors);
    }

    [Theory]
    [InlineData(Pile.PileBonusType.None, 8, 0, 0)]
    [InlineData(Pile.PileBonusType.ScoreX2, 16, 0, 0)]
    [InlineData(Pile.PileBonusType.StaticPointsSmall, 8 + 25, 0, 0)]
    [InlineData(Pile.PileBonusType.StaticPointsBig, 8 + 50, 0, 0)]
    [InlineData(Pile.PileBonusType.CoinsBig, 8, 10, 0)]
    [InlineData(Pile.PileBonusType.ExtraCard, 8, 0, 1)]
    public void PileBonusOnCompletion(Pile.PileBonusType bonus, int payout, int coins, int cards)
    {
        // The base payout is 2 chain × 2 held × 2 run = 8. ScoreX2 doubles it to 16, the static
        // bonuses add 25 or 50, CoinsBig pays 10 coins, and ExtraCard adds one card to the hand,
        // moving DealIndex on by one.
        GameArbiter board = Board(2, 2, 2, 0);
        int deck = board.DealIndex;
        Pile pile = board.GetPile(0);
        pile.PileBonus = bonus;

        // The completion is called directly, and three seconds of waiting let its effects finish
        // before anything is read.
        pile.DoPileComplete();
        Run("wait 3");

        Assert.Equal(payout, board.GetPointsPayoutIfCashedInNow(false));
        Assert.Equal(coins, CurrencyManager.Instance.Coins);
        Assert.Equal(coins, GameManager.Instance.CoinsEarnedThisGame);
        Assert.Equal(7 + cards, board.Hand.GetCount());
        Assert.Equal(deck + cards, board.DealIndex);
    }

    [Fact]
    public void DealRevealingALoneDemonOnAnExtraCardPilePlaysOn()
    {
        StartMenu();
        GameControl.Instance.TutorialCompleted = true;
        Run("click PlayButton", "click PlayButton_Hardcore");
        WaitUntil(() => GameManager.Instance && GameManager.Instance.GameBoard.GetPile(7).GetCount() == 8);
        GameArbiter board = GameManager.Instance.GameBoard;
        // Demons on the first four piles, so that the deal's reveal turns every pile; pile 0 holds its Demon alone.
        for (int i = 0; i < 8; i++)
        {
            board.GetPile(i).GetTopCard().Number = i < 4 ? 15 : 5;
        }
        // Pile 0 holds only its Demon, so after the reveal it is empty. The ExtraCard bonus then
        // brings the hand to 8.
        board.GetPile(0).PileBonus = Pile.PileBonusType.ExtraCard;
        WaitUntil(() => GameManager.Instance.State == GameManager.GameState.WaitingForPlayer && board.CardsDoneMoving());
        Assert.Equal(0, board.GetPile(0).GetCount());
        Assert.Equal(8, board.Hand.GetCount());

        FlipCard handCard = board.Hand.Cards[board.Hand.Cards.Count - 1];
        SetNumber(handCard, 14);
        // A 14 on pile 4, whose top is 5, wins; after cashing in, the hand is still 8.
        Run("click " + PathOf(handCard), "click Pile 4");
        WaitUntil(() => GameManager.Instance.State == GameManager.GameState.PushOrStop && board.CardsDoneMoving());
        Run("click CashInButton");
        WaitUntil(() => GameManager.Instance.State == GameManager.GameState.WaitingForPlayer && board.CardsDoneMoving());
        Assert.Equal(8, board.Hand.GetCount());
        Assert.Empty(Errors);
    }

    [Fact]
    public void DeckGetsTwoCardsPerBoost()
    {
        StartMenu();
        GameControl.Instance.TutorialCompleted = true;
        CurrencyManager.Instance.Mode2Unlocked = true;
        GameObject.Find("Canvas").GetComponent<MainMenu>().RefreshUI();
        // Forty coins buy all three boosts. The normal deal accounts for 54 cards (36 on the
        // piles, 7 in the hand and 11 in the deck), and two cards per boost gives 54 + 6 = 60.
        CurrencyManager.Instance.Coins = 40;
        Run("click PlayButton", "click PlayButton_Boost", "click BoostButton1", "click BoostButton2", "click BoostButton3", "click StartBoostModeButton");
        WaitUntil(() => GameManager.Instance && GameManager.Instance.State == GameManager.GameState.WaitingForPlayer);

        Assert.Equal(60, GameManager.Instance.GameBoard.DeckSize());
        // 60 cards less the 43 dealt leaves 17 on the counter.
        Assert.Equal("17", GameManager.Instance.GameBoard.DeckCountText.text);
    }

    [Fact]
    public void ClearedPilesEndTheGameWithTheVictoryBonus()
    {
        GameArbiter board = Board(3, 0, 0, 0);
        board.TotalCardsCaptured = 10;
        board.Points = 5;
        // Discarding all 36 pile cards clears every pile, so CheckVictory holds and
        // BeginPlayerTurn then ends the game.
        Enumerable.Range(0, 8).SelectMany(i => board.GetPile(i).Cards).ToList().ForEach(board.DiscardCard);
        WaitUntil(board.CardsDoneMoving);
        Assert.True(board.CheckVictory());

        board.BeginPlayerTurn();

        // 54 - 43 + 7 + 1 = 19, times chain 3 = 57. Points become 5 + 57 + 50 = 112, and the coins
        // become 10 + 11 + 7 = 28.
        int bonus = (54 - 43 + 7 + 1) * 3;
        int captured = 10 + 11 + 7;
        Assert.Equal(GameManager.GameState.Victory, GameManager.Instance.State);
        Assert.Equal(5 + bonus + 50, board.Points);
        Assert.Equal(bonus, GameManager.Instance.VictoryBonus);
        Assert.Equal(captured, CurrencyManager.Instance.Coins);
        Assert.Equal(1, StatManager.Instance.TotalClears);
        Assert.Equal(1, StatManager.Instance.TotalGamesCompleted);
        Assert.Contains("Coins earned: " + captured, Screen());
    }

    [Theory]
    [InlineData(25, 359, false)]
    [InlineData(25, 360, true)]
    public void GiftDueAlongTheSchedule(int index, int minutesAgo, bool due)
    {
        StartMenu();
        CurrencyManager currency = CurrencyManager.Instance;
        currency.RewardScheduleIndex = index;
        currency.LastRewardDate = DateTime.Now.AddMinutes(-minutesAgo);

        // At index 25, 359 minutes is not yet due and 360 is. In both rows the check brings the
        // index down to 10.
        Assert.Equal(due, currency.RewardCheck());
        Assert.Equal(Math.Min(index, 10), currency.RewardScheduleIndex);
    }

    [Fact]
    public void PrizeNeedsCoinsAndMissesWhenAllThemesOwned()
    {
        StartMenu();
        CurrencyManager currency = CurrencyManager.Instance;
        // Every theme is owned except index 3.
        for (int i = 0; i < currency.TotalUnlockables; i++)
        {
            currency.PatternCollection[i] = i == 3 ? 0 : 1;
        }
        currency.MissedPrizeCount = 2;
        currency.Coins = 99;

        // 99 coins can't pay 100, so the pull returns false, spends nothing and keeps the miss
        // count.
        Assert.False(currency.GiveRandomPrize(100));
        Assert.Equal(99, currency.Coins);
        Assert.Equal(2, currency.MissedPrizeCount);
        Assert.False(currency.AllPrizesEarned());

        currency.Coins = 200;
        // With 200 coins, the only missing theme, 3, is won and becomes active, and the miss count
        // resets to 0.
        Assert.True(currency.GiveRandomPrize(100));
        Assert.Equal(3, currency.ActivePattern);
        Assert.Equal(0, currency.MissedPrizeCount);
        Assert.True(currency.AllPrizesEarned());

        // Once every theme is owned, the pull still takes 100 coins (200 to 0) but returns false
        // and counts a miss.
        Assert.False(currency.GiveRandomPrize(100));
        Assert.Equal(0, currency.Coins);
        Assert.Equal(1, currency.MissedPrizeCount);
    }

    [Theory]
    [InlineData(2, 20, false)]
    [InlineData(10, 7, false)]
    [InlineData(3, 8, true)]
    public void AdNeedsWaitLimitAndEightGames(int gamesWithoutAds, int totalGames, bool allowed)
    {
        StartMenu();
        StatManager.Instance.GamesWithoutAdsCount = gamesWithoutAds;
        StatManager.Instance.TotalGamesCompleted = totalGames;

        // Two games without ads fails even with 20 completed, and 7 completed fails even with 10
        // without ads; 3 with 8 passes.
        Assert.Equal(allowed, AdManager.Instance.MinimumGamesPlayed());
    }

    [Fact]
    public void AdWaitsItsTimeAfterEachAd()
    {
        StartMenu();
        AdManager ads = AdManager.Instance;
        GameControl.Instance.TutorialCompleted = true;
        // With a 2 s wait, the time has not elapsed at 1.9 s but has at 2.1 s. A second ad is
        // still refused because showing one reset the count of games without ads to 0. It is
        // allowed again once that count is 3.
        ads.AdWaitTime = 2f;
        StatManager.Instance.GamesWithoutAdsCount = 3;
        StatManager.Instance.TotalGamesCompleted = 8;

        Assert.True(ads.ShowAd());
        Assert.False(ads.MinimumAdTimeElapsed());
        Assert.Equal(0, StatManager.Instance.GamesWithoutAdsCount);
        Run("wait 1.9");
        Assert.False(ads.MinimumAdTimeElapsed());
        Run("wait 0.2");
        Assert.True(ads.MinimumAdTimeElapsed());
        Assert.False(ads.ShowAd());

        StatManager.Instance.GamesWithoutAdsCount = 3;
        Assert.True(ads.ShowAd());
        Assert.False(ads.MinimumAdTimeElapsed());
        // Both successful ShowAd calls log a show of the 'video' placement.
        Assert.Equal(2, Log.Count(line => line.Contains("showing placement 'video'")));
    }

    [Fact]
    public void RewardedAdNotFinishedPaysNothing()
    {
        StartMenu();
        StatManager.Instance.GamesWithoutAdsCount = 5;
        // HandleShowResult is private and the Unity Ads stand-in always finishes: call it directly.
        typeof(AdManager).GetMethod("HandleShowResult", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(AdManager.Instance, new object[] { ShowResult.Skipped });

        // A skipped ad pays no coins, yet it still resets the games-without-ads count and restarts
        // the wait between ads.
        Assert.Equal(0, CurrencyManager.Instance.Coins);
        Assert.Equal(0, StatManager.Instance.GamesWithoutAdsCount);
        Assert.False(AdManager.Instance.MinimumAdTimeElapsed());
    }

    [Fact]
    public void AchievementsUnlockAtTheirConditions()
    {
        StartMenu();
        Platform platform = Platform.Instance;
        // UnlocksAt sets the stat one below the threshold and checks that the id is not newly
        // completed. It then sets the threshold itself and checks that the id is completed.
        void UnlocksAt(Action<int> set, int at, string id)
        {
            string[] before = Completed();
            set(at - 1);
            platform.CheckAchievementConditions();
            // Only ids completed by this step are compared, since earlier calls have already
            // completed other achievements.
            Assert.DoesNotContain(id, Completed().Except(before));
            set(at);
            platform.CheckAchievementConditions();
            Assert.Contains(id, Completed());
        }

        foreach (int score in new[] { 50, 100, 200, 300, 400, 500, 600 })
        {
            UnlocksAt(v => platform.Score = v, score, "ACHIEVEMENT_ID_SCORE_" + score + "_POINTS");
        }
        UnlocksAt(v => platform.Clears = v, 1, "ACHIEVEMENT_ID_CLEAR_8_STACKS");
        UnlocksAt(v => platform.Clears = v, 5, "ACHIEVEMENT_ID_5_CLEARS");
        UnlocksAt(v => platform.RunLength = v, 8, "ACHIEVEMENT_ID_RUN_THE_STACK");
        UnlocksAt(v => platform.GamesPlayed = v, 1, "ACHIEVEMENT_ID_PLAY_1_GAME");
        UnlocksAt(v => platform.GamesPlayed = v, 80, "ACHIEVEMENT_ID_PLAY_80_GAMES");
        UnlocksAt(v => platform.ModesPlayed = v, 2, "ACHIEVEMENT_ID_PLAY_NEW_MODE");
        UnlocksAt(v => platform.DiceRolled = v, 1, "ACHIEVEMENT_ID_ROLL_THE_DICE");
        UnlocksAt(v => platform.ScoutedAce = v > 0, 1, "ACHIEVEMENT_ID_SCOUT_AN_ACE");
        UnlocksAt(v => platform.ScoutedDemon = v > 0, 1, "ACHIEVEMENT_ID_DEMON");
    }

    private static string[] Completed()
    {
        string[] ids = null;
        // The ids are read right after the call, so the callback must have run before
        // LoadAchievements returns; otherwise the result is null.
        Social.LoadAchievements(achievements => ids = achievements.Where(a => a.completed).Select(a => a.id).ToArray());
        return ids;
    }
}
