/*
 * Saves and loads game progress as binary files, one per numbered slot, under Unity's persistent
 * data path. Save writes an Int16 format version and then hands the writer to a GameSaveInfo that
 * copies live game state in and serializes it. Load reads the version first and passes it to
 * GameSaveInfo.Load so older formats can be parsed, then pushes the values into whichever
 * singletons exist. Messages passed to Log build up between loads and are written out with the
 * exception if a load fails. The class also adds BinaryWriter and BinaryReader extensions for
 * Color32.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SaveLoadManager
{
    /// <summary>
    /// Written as the first two bytes of every save file and handed to GameSaveInfo.Load on read,
    /// so it must change whenever GameSaveInfo's on-disk layout changes.
    /// </summary>
    public const Int16 SAVE_FILE_VERSION = 11;

    /// <summary>
    /// Messages gathered through Log since the last Load began; Load clears them, and
    /// SaveCrashReport appends them after the exception text.
    /// </summary>
    static private List<string> _log = new List<string>();

    public static bool SaveFileExists(int slotIndex) {
        return File.Exists( SaveSlotPath( slotIndex ) );
    }

    /// <summary>
    /// A missing file is not an error, and any exception from the delete is logged and swallowed
    /// rather than passed to the caller.
    /// </summary>
    public static void DeleteSaveFile(int slotIndex) {
        string path = SaveSlotPath(slotIndex);
        try {
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }
        catch (Exception e) {
            Debug.LogError("Delete Game file Failed");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Returns true only if the whole write finished; on any exception the partly written file is
    /// deleted so a later Load cannot read a truncated save.
    /// </summary>
    public static bool Save(int slotIndex) {
        bool result = false;

        float startTime = Time.realtimeSinceStartup;

        FileStream file = null;

        try {
            string savePath = SaveSlotPath(slotIndex);

            // File.Create overwrites any existing save in this slot, so the old data is lost as
            // soon as writing starts.
            file = File.Create(savePath);
            Debug.Log("Saving Path: " + savePath);

            BinaryWriter writer = new BinaryWriter(file);

            writer.Write( SAVE_FILE_VERSION ); // Add a version number so that we can handle old save formats

            // The version has to come before the GameSaveInfo payload, because Load reads the
            // Int16 first to decide how to parse the rest.
            SaveGameSaveInfo( writer );

            result = true;
        }
        catch (Exception e) {
            Debug.LogError("Save Game Failed");
            Debug.LogException(e, GameManager.Instance);
        }
        finally {
            // Close the opened file before we return or throw a new exception
            if (file != null) {
                file.Close();
            }

            // This runs after the file is closed, which releases the handle so DeleteSaveFile can
            // remove the file.
            if (result == false) {
                // Clean-up
                DeleteSaveFile(slotIndex);
            }
        }

        // Elapsed time is reported in milliseconds here, while Load reports seconds.
        Debug.Log(System.String.Format("Save complete in {0:F2}ms.", ((Time.realtimeSinceStartup - startTime)*1000)));
        return result;
    }

    /// <summary>
    /// Returns false without logging an error when the slot has no file, and false with a crash
    /// report when reading throws; true means the values were read and copied into every manager
    /// that exists.
    /// </summary>
    public static bool Load(int slotIndex) {
        float startTime = Time.realtimeSinceStartup;
        // Clearing here limits the crash report to messages logged during this load attempt.
        _log.Clear();

        bool result = false;

        FileStream file = null;

        try {
            string path = SaveSlotPath(slotIndex);
            if (File.Exists(path)) {
                file = GetFileStream(slotIndex);
                BinaryReader reader = new BinaryReader(file);
                // Reading the version before the payload mirrors the order Save writes them; a
                // file shorter than two bytes throws here and ends in the catch block.
                Int16 saveFileVersion = reader.ReadInt16();

                GameSaveInfo ssi = LoadGameSaveInfo( reader, saveFileVersion );

                // Each block checks its singleton first, because a Unity object that is missing or
                // destroyed tests false, so Load still works in scenes where only some managers
                // exist.
                if (CurrencyManager.Instance) {
                    CurrencyManager.Instance.Coins = ssi.Coins;
                    CurrencyManager.Instance.ActivePattern = ssi.ActivePattern;
                    CurrencyManager.Instance.ActiveCardBack = ssi.ActiveCardBack;
                    CurrencyManager.Instance.PatternCollection = ssi.PatternCollection;
                    CurrencyManager.Instance.LastRewardDate = ssi.LastRewardDate;
                    CurrencyManager.Instance.RewardScheduleIndex = ssi.RewardScheduleIndex;
                    CurrencyManager.Instance.Mode2Unlocked = ssi.Mode2Unlocked;
                    CurrencyManager.Instance.Mode3Unlocked = ssi.Mode3Unlocked;
                    CurrencyManager.Instance.ModesPlayed = ssi.ModesPlayed;
                    CurrencyManager.Instance.MissedPrizeCount = ssi.MissedPrizeCount;
                    CurrencyManager.Instance.StoryBeat2 = ssi.StoryBeat2;
                    CurrencyManager.Instance.StoryBeat3 = ssi.StoryBeat3;
                    CurrencyManager.Instance.StoryBeat4 = ssi.StoryBeat4;
                }

                if (StatManager.Instance) {
                    StatManager.Instance.BestScore = ssi.BestScore;
                    StatManager.Instance.TotalGamesCompleted = ssi.TotalGamesCompleted;
                    StatManager.Instance.BestScoreMode2 = ssi.BestScoreMode2;
                    StatManager.Instance.BestScoreMode3 = ssi.BestScoreMode3;
                    StatManager.Instance.TotalClears = ssi.TotalClears;
                    StatManager.Instance.DiceRolled = ssi.DiceRolled;
                    StatManager.Instance.ScoutedAce = ssi.ScoutedAce;
                    StatManager.Instance.ScoutedDemon = ssi.ScoutedDemon;
                    StatManager.Instance.GamesWithoutAdsCount = ssi.GamesWithoutAdsCount;

                }

                // TotalGamesCompleted and the best scores are copied into StatManager, GameManager
                // and Platform too, so the same saved value ends up in several places.
                if (GameManager.Instance) {
                    GameManager.Instance.TotalGamesCompleted = ssi.TotalGamesCompleted;
                    GameManager.Instance.GameBoard.BestPoints = ssi.BestScore;
                    GameManager.Instance.GameBoard.BestPointsMode2 = ssi.BestScoreMode2;
                    GameManager.Instance.GameBoard.BestPointsMode3 = ssi.BestScoreMode3;
                }

                if (GameControl.Instance) {
                    GameControl.Instance.TutorialCompleted = ssi.TutorialCompleted;
                    GameControl.Instance.TipsCompleted[0] = ssi.Tip1Completed;
                    GameControl.Instance.TipsCompleted[1] = ssi.Tip2Completed;
                    GameControl.Instance.TipsCompleted[2] = ssi.Tip3Completed;
                    GameControl.Instance.TipsCompleted[3] = ssi.Tip4Completed;
                    GameControl.Instance.TipsCompleted[4] = ssi.Tip5Completed;
                    GameControl.Instance.NoAdsUpsellShown = ssi.NoAdsUpsellShown;
                }

                // Platform gets the best score from the first mode only, not the Mode2 or Mode3
                // scores.
                if (Platform.Instance) {
                    Platform.Instance.Score = ssi.BestScore;
                    Platform.Instance.GamesPlayed = ssi.TotalGamesCompleted;
                    Platform.Instance.Clears = ssi.TotalClears;
                    Platform.Instance.DiceRolled = ssi.DiceRolled;
                    Platform.Instance.ModesPlayed = ssi.ModesPlayed;
                    Platform.Instance.ScoutedAce = ssi.ScoutedAce;
                    Platform.Instance.ScoutedDemon = ssi.ScoutedDemon;

                    Debug.Log("Platform variables set in Load " + Platform.Instance.Clears);
                }

                result = true;
            } // if files exists
        }
        catch (Exception e) {
            // Any exception from reading or applying values lands here, so some managers may
            // already hold new values while others keep their old ones.
            result = false;
            Debug.LogError("Load Game Failed");
            if (GameManager.Instance) {
                Debug.LogException(e, GameManager.Instance);
            }

            // Save a crash report
            SaveCrashReport(e);
        }
        finally {
            // Close the opened file before we return or throw a new exception
            if (file != null) {
                file.Close();
            }
        }

        Debug.Log(System.String.Format("Load complete in {0:F3}s.", (Time.realtimeSinceStartup - startTime)));
        return result;
    }

    /// <summary>
    /// Opens the slot file for reading; FileMode.Open throws if the file is missing, so callers
    /// check that it exists first.
    /// </summary>
    private static FileStream GetFileStream(int slotIndex) {
        string path = SaveSlotPath(slotIndex);
        Debug.Log("Loading Save Data Path: " + path);

        FileStream fileStream = File.Open( SaveSlotPath(slotIndex), FileMode.Open );
        return fileStream;
    }

    /// <summary>
    /// SetValues fills the new GameSaveInfo from the current game state before it is written out.
    /// </summary>
    private static void SaveGameSaveInfo(BinaryWriter writer) {
        GameSaveInfo ssi = new GameSaveInfo();

        ssi.SetValues();
        ssi.Save( writer );
    }

    /// <summary>
    /// Reads a slot's data without applying it to any manager. Unlike Load, it does not check that
    /// the file exists, and exceptions reach the caller.
    /// </summary>
    public static GameSaveInfo LoadGameSaveInfo(int slotIndex) {
        using FileStream fileStream = GetFileStream(slotIndex);
        BinaryReader reader = new BinaryReader(fileStream);
        Int16 saveFileVersion = reader.ReadInt16();
        GameSaveInfo ssi = LoadGameSaveInfo( reader, saveFileVersion );
        // Closing the reader closes the stream as well; the using declaration then disposes a
        // stream that is already closed.
        reader.Close();

        return ssi;
    }

    private static GameSaveInfo LoadGameSaveInfo( BinaryReader reader, int saveFileVersion ) {
        GameSaveInfo ssi = new GameSaveInfo();

        ssi.Load( reader, saveFileVersion );

        return ssi;
    }

    /// <summary>
    /// Slot 2, for example, maps to "&lt;persistentDataPath&gt;/SavedGame2.hgsave".
    /// </summary>
    private static string SaveSlotPath(int index) {
        return string.Format("{0}/SavedGame{1}.hgsave", Application.persistentDataPath, index);
    }

    private static string DataPath() {
        return string.Format("{0}/Data.hgdata", Application.persistentDataPath);
    }

    private static void SaveCrashReport(Exception e) {
        // A random file name part gives each report its own file, so a new report never overwrites
        // an earlier one.
        StreamWriter writerStream = new StreamWriter( string.Format("{0}/Crash Report {1}.txt", Application.persistentDataPath, Path.GetRandomFileName()) );

        writerStream.WriteLine(DateTime.Now.ToString());
        writerStream.WriteLine(e.ToString());

        // Log the rest
        for (int iii = 0; iii < _log.Count; iii++) {
            writerStream.WriteLine(_log[iii]);
        }

        writerStream.Close();
    }

    /// <summary>
    /// Adds a message to the buffer that a failed Load writes into its crash report.
    /// </summary>
    public static void Log(string message) {
        _log.Add(message);
    }

    /// <summary>
    /// Writes r, g and b as single bytes, then alpha only when includeAlpha is true; the reader
    /// must pass the same includeAlpha or every later field is read out of step.
    /// </summary>
    public static void Write( this BinaryWriter writer, Color32 color, bool includeAlpha = true ) {
        writer.Write( color.r );
        writer.Write( color.g );
        writer.Write( color.b );
        if ( includeAlpha ) {
            writer.Write( color.a );
        }
    }

    public static Color32 ReadColor32( this BinaryReader reader, bool includeAlpha = true ) {
        // Alpha starts at 255, so a color read with includeAlpha false comes back fully opaque.
        Color32 color = new Color32( 0, 0, 0, 255 );
        color.r = reader.ReadByte();
        color.g = reader.ReadByte();
        color.b = reader.ReadByte();
        if ( includeAlpha ) {
            color.a = reader.ReadByte();
        }

        return color;
    }
}
