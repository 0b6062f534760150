/*
 * Implements the platform layer on Game Center through Unity's Social API, authenticating the
 * local user when the object wakes. After a successful sign-in it requests achievement
 * descriptions and the player's achievement progress. It maps each Game Center ID back to a
 * Platform.Achievement and copies the completed flag and text into m_Achievements, so
 * CheckAchievementConditions skips ones already earned. Unlocks mark the local record and send its
 * Game Center ID to GKAchievementReporter. Scores go to one of three leaderboards chosen by the
 * current game mode.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using System.Runtime.InteropServices;

public class iOSPlatform : Platform
{
    /// <summary>
    /// Becomes true only in ProcessAuthentication after a successful sign-in; Awake reads it before
    /// starting authentication.
    /// </summary>
    private bool m_authenticated;

    // The Game Center achievement IDs, in the order of Platform.Achievement
    private static readonly string[] GameCenterAchievementIDs = {
        "clear_8_stacks", "5_clears", "run_the_stack",
        "score_50_points", "score_100_points", "score_200_points", "score_300_points", "score_400_points", "score_500_points", "score_600_points",
        "play_1_game", "play_80_games", "win_a_prize", "win_5_prizes", "scout_an_ace", "roll_the_dice", "demon", "play_new_mode"
    };

    public iOSPlatform()
    {
    }

    protected override void Awake()
    {
        Debug.Log("In iOS Platform Awake");

        // base.Awake runs first so Instance is set before authentication is requested.
        base.Awake();

        if (!m_authenticated)
        {
            m_authenticated = false;

            // Authenticate returns at once; ProcessAuthentication runs later with the outcome.
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }

    void ProcessAuthentication(bool success)
    {
       if (success)
        {
            Debug.Log ("Authenticated, checking achievements");

            // Request loaded achievements, and register a callback to process them
            m_authenticated = true;
            // Descriptions and progress are requested one after the other without waiting, so
            // their callbacks may arrive in either order; both write m_strName with the same ID,
            // and otherwise each sets different fields.
            Social.LoadAchievementDescriptions((IAchievementDescription[] descriptions) =>
            {
                if (descriptions.Length > 0)
                {
                    Debug.Log ("Got " + descriptions.Length + " achievement descriptions");

                    string logtext = "Achievement Descriptions:\n";
                    foreach(IAchievementDescription entry in descriptions) {
                        logtext += "\t" + entry.id + " " +
                           entry.title + " " +
                           entry.unachievedDescription + "\n";
                    }

                    Debug.Log(logtext);
                    ProcessLoadedAchievementDescriptions(descriptions);
                }
                else
                    Debug.Log("Failed to load achievement descriptions");
            });
            // Logged right after issuing the request, so it can appear before the callback's own
            // output.
            Debug.Log("after load achievement descriptions");
            Social.LoadAchievements((IAchievement[] achievements) =>
            {
                Debug.Log ("In Load Achievements");
                // An empty array skips ProcessLoadedAchievements, leaving every record's
                // m_bAchieved as it was.
                if (achievements.Length > 0)
                {
                    Debug.Log ("Got " + achievements.Length + " achievement instances");

                     string logtext = "My achievements:\n";
                    foreach(IAchievement entry in achievements) {
                        Debug.Log ("at achievement id: " + entry.id);
                        logtext += "\t" + entry.id + " " +
                            entry.percentCompleted + " " +
                            entry.completed + " " +
                            entry.lastReportedDate + "\n";
                    }

                    Debug.Log (logtext);
                    ProcessLoadedAchievements(achievements);
                }
                else
                    Debug.Log ("No achievements returned");
            });
        }
       else
            Debug.Log("Failed to authenticate");
    }

    /// <summary>
    /// Score keeps the highest value seen, so Score 120 with newScore 90 stays 120, yet newScore is
    /// still uploaded in both cases; raising Score here also feeds the score-tier checks in
    /// CheckAchievementConditions.
    /// </summary>
    public override void CheckAndUpdateLeaderboardScore(int newScore)
    {
        print ("lb best: " + Score + " vs new score: " + newScore);
        if (newScore > Score)
        {
            Score = newScore;
        }
        // Each mode has its own leaderboard, and newScore is the best of the mode played
        UploadLeaderboardScore(newScore);
    }

    public override void ShowLeaderboards()
    {
        Debug.Log ("Showing Leaderboard UI");
        Social.ShowLeaderboardUI();
    }

	protected bool UploadLeaderboardScore(int score)
    {
        // Mode picks the leaderboard: JumboDeck uses highscoremode2, Boost uses highscoremode3,
        // and any other mode uses highscoremode1. ReportScore's result arrives later in the
        // callback, so returning true only means the request was issued.
        string lbKey = "highscoremode1";

        if (GameControl.Instance.Mode == GameControl.GameMode.JumboDeck)
        {
            lbKey = "highscoremode2";
        }
        else if (GameControl.Instance.Mode == GameControl.GameMode.Boost)
        {
            lbKey = "highscoremode3";
        }
        Social.ReportScore(score, lbKey, (bool success) => {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
        });
        return true;
    }
    
	void ProcessLoadedAchievements (IAchievement[] achievements)
    {
        Debug.Log ("In iOSPlatform.ProcessLoadedAchievements");
        if (achievements.Length == 0)
            Debug.Log ("Error: no achievements to process");
        else
        {
            Debug.Log ("Got " + achievements.Length + " achievements from Social");

            // Null entries and IDs that GetAchievementFromiOSID cannot match are skipped; a
            // matched record takes Game Center's completed flag, which replaces any value already
            // set locally, including true with false.
            for (int j = 0; j < achievements.Length; j++)
            {
                if (achievements[j] != null)
                {
                    Achievement_t cheev = GetAchievementFromiOSID(achievements[j].id);
                    if (cheev != null)
                    {
                        cheev.m_bAchieved = achievements[j].completed;
                        cheev.m_strName = achievements[j].id; // may not need this
                        Debug.Log ("Achievement " + cheev.m_eAchievementID + " achieved: " + cheev.m_bAchieved);
                    }
                }
            }
        }
    }
    
	void ProcessLoadedAchievementDescriptions (IAchievementDescription[] achievements)
    {
        Debug.Log ("In iOSPlatform.ProcessLoadedAchievementDescriptions");
        if (achievements.Length == 0)
            Debug.Log ("Error: no achievements to process");
        else
        {
            Debug.Log ("Got " + achievements.Length + " achievement descriptions from Social");

            for (int j = 0; j < achievements.Length; j++)
            {
                // cheev is reset on every pass so a null entry cannot reuse the previous
                // iteration's record.
                Achievement_t cheev = null;
                if (achievements[j] != null)
                {
                    cheev = GetAchievementFromiOSID(achievements[j].id);
                }
                if (cheev != null)
                {
                    cheev.m_strName = achievements[j].id; // may not need this
                    // Stores the achieved text rather than the unachieved one as the description.
                    cheev.m_strDescription = achievements[j].achievedDescription;
                    Debug.Log ("Achievement " + cheev.m_eAchievementID + " achieved: " + cheev.m_bAchieved);
                }
            }
        }
    }

    protected override void UnlockAchievement(Achievement ach)
    {
        // Relies on m_Achievements being in enum order; for example, ACH_SCORE_TIER_1 has value 3
        // and maps to entry 3.
        UnlockAchievement(m_Achievements[(int)ach]);
    }

    void UnlockAchievement(Achievement_t achievement)
    {
        if (achievement != null)
        {
            achievement.m_bAchieved = true;
            // Marking the record first makes later CheckAchievementConditions passes skip it; the
            // ID is looked up by enum value, so ACH_ROLL_THE_DICE (15) sends roll_the_dice along
            // with 100.0f and true.
            GKAchievementReporter.ReportAchievement(GameCenterAchievementIDs[(int)achievement.m_eAchievementID], 100.0f, true);
        }
        else
        {
            Debug.Log ("achievement sent to unlock was null");
        }
    }

    public override void ShowAchievements()
    {
        Debug.Log ("Showing Achievements UI iOS");
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// Returns null when the ID is unknown, lies beyond the array, or its slot is null, so both
    /// callers null-check the result.
    /// </summary>
    Achievement_t GetAchievementFromiOSID(string iosID)
    {
        Achievement_t retVal = null;
        Achievement outID;
        if (GetAchievementIDFromiOSID(iosID, out outID))
        {
            if ((int)outID < m_Achievements.Length)
            {
                if (m_Achievements[(int)outID] != null)
                {
                    retVal = m_Achievements[(int)outID];
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// Inverse of GameCenterAchievementIDs, matched by exact, case-sensitive string; the two must
    /// be kept in step when IDs change.
    /// </summary>
    bool GetAchievementIDFromiOSID(string iosID, out Achievement achievement)
    {
        Debug.Log("checking " + iosID);
        bool retVal = true;
        switch (iosID)
        {
            case "clear_8_stacks":
                achievement = Achievement.ACH_CLEAR_8_STACKS;
                break;
            case "5_clears":
                achievement = Achievement.ACH_5_VICTORIES;
                break;
            case "run_the_stack":
                achievement = Achievement.ACH_PERFECT_LAST_STACK;
                break;
            case "score_50_points":
                achievement = Achievement.ACH_SCORE_TIER_1;
                break;
            case "score_100_points":
                achievement = Achievement.ACH_SCORE_TIER_2;
                break;
            case "score_200_points":
                achievement = Achievement.ACH_SCORE_TIER_3;
                break;
            case "score_300_points":
                achievement = Achievement.ACH_SCORE_TIER_4;
                break;
			case "score_400_points":
				achievement = Achievement.ACH_SCORE_TIER_5;
				break;
            case "score_500_points":
                achievement = Achievement.ACH_SCORE_TIER_6;
                break;
            case "score_600_points":
                achievement = Achievement.ACH_SCORE_TIER_7;
                break;
            case "play_1_game":
                achievement = Achievement.ACH_PLAY_1_GAME;
                break;
            case "play_80_games":
                achievement = Achievement.ACH_PLAY_80_GAMES;
                break;
            case "win_a_prize":
                achievement = Achievement.ACH_PRIZE_MACHINE;
                break;
            case "win_5_prizes":
                achievement = Achievement.ACH_PRIZE_MACHINE_5;
                break;
            case "scout_an_ace":
                achievement = Achievement.ACH_SCOUT_ACE;
                break;
            case "roll_the_dice":
                achievement = Achievement.ACH_ROLL_THE_DICE;
                break;
            case "demon":
                achievement = Achievement.ACH_SCOUT_A_DEMON;
                break;
            case "play_new_mode":
                achievement = Achievement.ACH_PLAY_OTHER_MODE;
                break;
            default:
                Debug.Log("hit default in check iosID!");
                // C# requires the out parameter to be assigned on every path, so a value is set
                // here even though the false return tells callers to ignore it.
                achievement = Achievement.ACH_CLEAR_8_STACKS;
                retVal = false;
                break;
        }
        return retVal;
    }

    public override void OpenRateGame()
    {
        Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
    }
}
