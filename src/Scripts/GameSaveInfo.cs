/*
 * Holds a snapshot of the player's saved state and converts it to and from a binary stream.
 * SetValues copies the fields from the CurrencyManager, StatManager and GameControl singletons, so
 * all three must exist when it is called. Save then writes every field in a fixed order, and Load
 * reads the fields back in that same order. The byte layout is defined only by that order, so
 * adding, removing or reordering a field must be done the same way in Save and Load, or every
 * later field is read from the wrong bytes.
 */
using System;
using System.IO;

/// <summary>
/// Everything the save file holds. SetValues gathers it from the managers, SaveLoadManager.Load hands it back to them.
/// </summary>
public class GameSaveInfo
{
    public int Coins;
    public int ActivePattern;
    public int ActiveCardBack;
    public int[] PatternCollection;
    /// <summary>
    /// This is saved as a 64-bit value through ToBinary, so its DateTimeKind survives a save and
    /// load.
    /// </summary>
    public DateTime LastRewardDate;
    public int RewardScheduleIndex;
    public bool Mode2Unlocked;
    public bool Mode3Unlocked;
    public int ModesPlayed;
    public int MissedPrizeCount;
    public bool StoryBeat2;
    public bool StoryBeat3;
    public bool StoryBeat4;

    public int BestScore;
    public int TotalGamesCompleted;
    public int BestScoreMode2;
    public int BestScoreMode3;
    public int TotalClears;
    public int DiceRolled;
    public bool ScoutedAce;
    public bool ScoutedDemon;
    public int GamesWithoutAdsCount;

    public bool TutorialCompleted;
    public bool Tip1Completed;
    public bool Tip2Completed;
    public bool Tip3Completed;
    public bool Tip4Completed;
    public bool Tip5Completed;
    public bool NoAdsUpsellShown;

    public void SetValues()
    {
        CurrencyManager currency = CurrencyManager.Instance;
        Coins = currency.Coins;
        ActivePattern = currency.ActivePattern;
        ActiveCardBack = currency.ActiveCardBack;
        PatternCollection = currency.PatternCollection;
        LastRewardDate = currency.LastRewardDate;
        RewardScheduleIndex = currency.RewardScheduleIndex;
        Mode2Unlocked = currency.Mode2Unlocked;
        Mode3Unlocked = currency.Mode3Unlocked;
        ModesPlayed = currency.ModesPlayed;
        MissedPrizeCount = currency.MissedPrizeCount;
        StoryBeat2 = currency.StoryBeat2;
        StoryBeat3 = currency.StoryBeat3;
        StoryBeat4 = currency.StoryBeat4;

        StatManager stats = StatManager.Instance;
        BestScore = stats.BestScore;
        TotalGamesCompleted = stats.TotalGamesCompleted;
        BestScoreMode2 = stats.BestScoreMode2;
        BestScoreMode3 = stats.BestScoreMode3;
        TotalClears = stats.TotalClears;
        DiceRolled = stats.DiceRolled;
        ScoutedAce = stats.ScoutedAce;
        ScoutedDemon = stats.ScoutedDemon;
        GamesWithoutAdsCount = stats.GamesWithoutAdsCount;

        // While a game runs, the board holds the best scores (GameManager hands them to it); the stats, kept across scenes, take them back.
        if (GameManager.Instance)
        {
            // These lines overwrite the three best scores read just above with the board's values,
            // and the chained assignment also stores them back into StatManager, so SetValues
            // changes StatManager as well as reading from it.
            BestScore = stats.BestScore = GameManager.Instance.GameBoard.BestPoints;
            BestScoreMode2 = stats.BestScoreMode2 = GameManager.Instance.GameBoard.BestPointsMode2;
            BestScoreMode3 = stats.BestScoreMode3 = GameManager.Instance.GameBoard.BestPointsMode3;
        }

        GameControl control = GameControl.Instance;
        TutorialCompleted = control.TutorialCompleted;
        // TipsCompleted must hold at least five entries; indexes 0 to 4 map to Tip1 through Tip5.
        Tip1Completed = control.TipsCompleted[0];
        Tip2Completed = control.TipsCompleted[1];
        Tip3Completed = control.TipsCompleted[2];
        Tip4Completed = control.TipsCompleted[3];
        Tip5Completed = control.TipsCompleted[4];
        NoAdsUpsellShown = control.NoAdsUpsellShown;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(Coins);
        writer.Write(ActivePattern);
        writer.Write(ActiveCardBack);
        // The element count goes first so that Load can size the array before reading; for
        // example, [3, 7] is written as 2, 3, 7, three 4-byte ints. PatternCollection must not be
        // null here.
        writer.Write(PatternCollection.Length);
        for (int i = 0; i < PatternCollection.Length; i++)
        {
            writer.Write(PatternCollection[i]);
        }
        writer.Write(LastRewardDate.ToBinary());
        writer.Write(RewardScheduleIndex);
        // Each bool takes one byte and each int takes four bytes, little-endian.
        writer.Write(Mode2Unlocked);
        writer.Write(Mode3Unlocked);
        writer.Write(ModesPlayed);
        writer.Write(MissedPrizeCount);
        writer.Write(StoryBeat2);
        writer.Write(StoryBeat3);
        writer.Write(StoryBeat4);

        writer.Write(BestScore);
        writer.Write(TotalGamesCompleted);
        writer.Write(BestScoreMode2);
        writer.Write(BestScoreMode3);
        writer.Write(TotalClears);
        writer.Write(DiceRolled);
        writer.Write(ScoutedAce);
        writer.Write(ScoutedDemon);
        writer.Write(GamesWithoutAdsCount);

        writer.Write(TutorialCompleted);
        writer.Write(Tip1Completed);
        writer.Write(Tip2Completed);
        writer.Write(Tip3Completed);
        writer.Write(Tip4Completed);
        writer.Write(Tip5Completed);
        writer.Write(NoAdsUpsellShown);
    }

    /// <summary>
    /// Reads in exactly the order Save writes; a stream that ends early throws
    /// EndOfStreamException, and the fields read before that point are already overwritten.
    /// </summary>
    public void Load(BinaryReader reader, int saveFileVersion)
    {
        Coins = reader.ReadInt32();
        ActivePattern = reader.ReadInt32();
        ActiveCardBack = reader.ReadInt32();
        // A negative length from a damaged file makes this allocation throw an OverflowException.
        PatternCollection = new int[reader.ReadInt32()];
        for (int i = 0; i < PatternCollection.Length; i++)
        {
            PatternCollection[i] = reader.ReadInt32();
        }
        // FromBinary restores the kind stored by ToBinary and converts a Local value back into
        // this machine's local time.
        LastRewardDate = DateTime.FromBinary(reader.ReadInt64());
        RewardScheduleIndex = reader.ReadInt32();
        Mode2Unlocked = reader.ReadBoolean();
        Mode3Unlocked = reader.ReadBoolean();
        ModesPlayed = reader.ReadInt32();
        MissedPrizeCount = reader.ReadInt32();
        StoryBeat2 = reader.ReadBoolean();
        StoryBeat3 = reader.ReadBoolean();
        StoryBeat4 = reader.ReadBoolean();

        BestScore = reader.ReadInt32();
        TotalGamesCompleted = reader.ReadInt32();
        BestScoreMode2 = reader.ReadInt32();
        BestScoreMode3 = reader.ReadInt32();
        TotalClears = reader.ReadInt32();
        DiceRolled = reader.ReadInt32();
        ScoutedAce = reader.ReadBoolean();
        ScoutedDemon = reader.ReadBoolean();
        GamesWithoutAdsCount = reader.ReadInt32();

        TutorialCompleted = reader.ReadBoolean();
        Tip1Completed = reader.ReadBoolean();
        Tip2Completed = reader.ReadBoolean();
        Tip3Completed = reader.ReadBoolean();
        Tip4Completed = reader.ReadBoolean();
        Tip5Completed = reader.ReadBoolean();
        NoAdsUpsellShown = reader.ReadBoolean();
    }
}
