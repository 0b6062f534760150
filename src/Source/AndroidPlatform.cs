/*
 * Connects the game's achievement and leaderboard calls to Google Play Games on Android. Awake
 * activates the Play Games platform and starts sign-in; a successful sign-in loads both the
 * achievement descriptions and the player's achievement progress and copies them into the matching
 * entries of m_Achievements. The string constants name the platform achievement IDs, and two
 * switches translate between them and the game's Achievement enum, one for unlocking and one for
 * loading. Scores go to a leaderboard chosen by the current game mode.
 */
using UnityEngine;

using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

public class AndroidPlatform : Platform
{
    // str name ids
    public const string achievement_clear_8_stacks    = "ACHIEVEMENT_ID_CLEAR_8_STACKS";
    /// <summary>
    /// Every constant in this group is matched in both UnlockAchievement and
    /// GetAchievementIDFromGpgID, so adding one means adding a case to each switch.
    /// </summary>
    public const string achievement_5_clears          = "ACHIEVEMENT_ID_5_CLEARS";
    public const string achievement_run_the_stack     = "ACHIEVEMENT_ID_RUN_THE_STACK";
    public const string achievement_score_50_points   = "ACHIEVEMENT_ID_SCORE_50_POINTS";
    public const string achievement_score_100_points  = "ACHIEVEMENT_ID_SCORE_100_POINTS";
	public const string achievement_score_200_points  = "ACHIEVEMENT_ID_SCORE_200_POINTS";
	public const string achievement_score_300_points  = "ACHIEVEMENT_ID_SCORE_300_POINTS";
	public const string achievement_score_400_points  = "ACHIEVEMENT_ID_SCORE_400_POINTS";
	public const string achievement_score_500_points  = "ACHIEVEMENT_ID_SCORE_500_POINTS";
	public const string achievement_score_600_points  = "ACHIEVEMENT_ID_SCORE_600_POINTS";
    public const string achievement_play_1_game       = "ACHIEVEMENT_ID_PLAY_1_GAME";
    public const string achievement_play_80_games     = "ACHIEVEMENT_ID_PLAY_80_GAMES";
    public const string achievement_win_a_prize       = "ACHIEVEMENT_ID_WIN_A_PRIZE";
    public const string achievement_win_5_prizes      = "ACHIEVEMENT_ID_WIN_5_PRIZES";
    public const string achievement_scout_an_ace      = "ACHIEVEMENT_ID_SCOUT_AN_ACE";
    public const string achievement_roll_the_dice     = "ACHIEVEMENT_ID_ROLL_THE_DICE";
    public const string achievement_demon 			  = "ACHIEVEMENT_ID_DEMON";
	public const string achievement_play_new_mode	  = "ACHIEVEMENT_ID_PLAY_NEW_MODE";

    /// <summary>
    /// Set only once sign-in succeeds; Awake skips platform setup when it is already true.
    /// </summary>
    private bool m_authenticated;
    /// <summary>
    /// Set in Awake; sign-in, achievement loading, progress reports and both UI calls go through
    /// it, so they need Awake to have run.
    /// </summary>
    private ISocialPlatform _pgPlatform;
    
    protected override void Awake()
    {
        Debug.Log("In Android Platform Awake");
        if (m_authenticated == false)
        {
            m_authenticated = false;
            base.Awake();
            
            _pgPlatform = GooglePlayGames.PlayGamesPlatform.Activate();
            // Sign-in completes asynchronously; ProcessAuthentication receives the result.
            _pgPlatform.Authenticate(_pgPlatform.localUser, ProcessAuthentication);
        }
    }

    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            Debug.Log("Authenticated, checking achievements");
            m_authenticated = true;

            // Request loaded achievements, and register a callback to process them
            _pgPlatform.LoadAchievementDescriptions((IAchievementDescription[] descriptions) =>
            {
                // An empty result is treated as a failed load and nothing is copied.
                if (descriptions.Length > 0)
                {
                    Debug.Log("Got " + descriptions.Length + " achievement descriptions");
                    string msg = "Achievement Descriptions:\n";
                    foreach (IAchievementDescription ach in descriptions)
                    {
                        // Builds a log listing each description's id, title and unachieved text
                        // before the entries are copied.
                        msg += "\t" + ach.id + " " + ach.title + " " + ach.unachievedDescription + "\n";
                    }
                    Debug.Log(msg);
                    ProcessLoadedAchievementDescriptions(descriptions);
                }
                else
                {
                    Debug.Log("Failed to load achievement descriptions");
                }
            });

            // Both loads are started together and their callbacks may finish in either order;
            // descriptions fill in the name and description, while this one sets the achieved
            // flag.
            _pgPlatform.LoadAchievements((IAchievement[] achievements) =>
            {
                if (achievements.Length > 0)
                {
                    Debug.Log("Got " + achievements.Length + " achievement instances");
                    string myAchievements = "My achievements:\n";
                    foreach (IAchievement ach in achievements)
                    {
                        myAchievements += "\t" + ach.id + " " + ach.percentCompleted + " " + ach.completed + " " + ach.lastReportedDate + "\n";
                    }
                    Debug.Log(myAchievements);
                    ProcessLoadedAchievements(achievements);
                }
                else
                {
                    Debug.Log("No achievements returned");
                }
            });
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }     
    }

    public override void CheckAndUpdateLeaderboardScore(int newScore)
    {
        print ("lb best: " + Score + " vs new score: " + newScore);
        // update the platform's leaderboard score if the new value is larger
        if( newScore > Score )
        {
            // Score only keeps the highest value passed in here, but the new score is uploaded
            // either way.
            Score = newScore;
        }

        // Each mode has its own leaderboard, and newScore is the best of the mode played
        UploadLeaderboardScore(newScore);
    }
    
    override public void ShowLeaderboards()
    {
        Debug.Log("Showing Leaderboard UI");
        _pgPlatform.ShowLeaderboardUI();
    }

    protected bool UploadLeaderboardScore(int score)
    {
        // string name of the leaderboard to save score to
        string leaderboard_id = "LEADERBOARD_ID_DEFAULT";
		// Jumbo Deck and Boost each get their own board, with Boost reporting to the board named
		// classic; any other mode uses the default id.
		if (GameControl.Instance.Mode == GameControl.GameMode.JumboDeck) {
			leaderboard_id = "LEADERBOARD_ID_JUMBO_DECK";
		} else if (GameControl.Instance.Mode == GameControl.GameMode.Boost) {
			leaderboard_id = "LEADERBOARD_ID_CLASSIC";
		}

        // Reported through Unity's Social API, which Play Games serves once activated; the result
        // is only logged.
        Social.ReportScore (score, leaderboard_id, (bool success) =>
        {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
        });
        // Returns true straight away, whether or not the report later succeeds, since the report
        // finishes asynchronously.
        return true;
    }

    private void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        if (achievements.Length == 0)
        {
            Debug.Log("Error: no achievements to process");
        }
        else
        {
            Debug.Log("Got " + achievements.Length + " achievements from Social");

            for (int i = 0; i < achievements.Length; ++i)
            {
                // Ids with no matching enum value, or whose enum value is outside m_Achievements,
                // give null and are skipped.
                Achievement_t ach = GetAchievementFromGpgID(achievements[i].id);
                if (ach != null)
                {
                    ach.m_bAchieved = achievements[i].completed;
                    ach.m_strName = achievements[i].id;
                    Debug.Log("Achievement " + ach.m_eAchievementID + " achieved: " + ach.m_bAchieved);
                }
            }
        }
    }

    private void ProcessLoadedAchievementDescriptions(IAchievementDescription[] achievements)
    {
        Debug.Log("In AndroidPlatform.ProcessLoadedAchievementDescriptions");
        if (achievements.Length == 0)
        {
            Debug.Log("Error: no achievements to process");
        }
        else
        {
            Debug.Log("Got " + achievements.Length + " achievement descriptions from Social");

            for (int i = 0; i < achievements.Length; ++i)
            {
                Achievement_t ach = GetAchievementFromGpgID(achievements[i].id);
                if (ach != null)
                {
                    ach.m_strName = achievements[i].id;
                    // Stores the achieved text, not the unachieved text that ProcessAuthentication
                    // logs.
                    ach.m_strDescription = achievements[i].achievedDescription;
                    Debug.Log("Achievement " + ach.m_eAchievementID + " achieved: " + ach.m_bAchieved);
                }
            }
        }
    }

    protected override void UnlockAchievement(Achievement ach)
    {
        // Casts the enum to an index into m_Achievements, so the enum order must match that array.
        UnlockAchievement(m_Achievements[(int)ach]);
    }

    void UnlockAchievement(Achievement_t achievement)
    {
        // Marks the local copy achieved before reporting, so it reads as achieved whatever the
        // report's outcome.
        achievement.m_bAchieved = true;
        string platformAchID = null;
        // The reverse of GetAchievementIDFromGpgID: turns the enum value into the platform ID
        // string.
        switch (achievement.m_eAchievementID)
        {
            case Achievement.ACH_CLEAR_8_STACKS:
                platformAchID = achievement_clear_8_stacks;
                break;
            case Achievement.ACH_5_VICTORIES:
                platformAchID = achievement_5_clears;
                break;
            case Achievement.ACH_PERFECT_LAST_STACK:
                platformAchID = achievement_run_the_stack;
                break;
            case Achievement.ACH_SCORE_TIER_1:
                platformAchID = achievement_score_50_points;
                break;
            case Achievement.ACH_SCORE_TIER_2:
                platformAchID = achievement_score_100_points;
                break;
            case Achievement.ACH_SCORE_TIER_3:
                platformAchID = achievement_score_200_points;
                break;
            case Achievement.ACH_SCORE_TIER_4:
                platformAchID = achievement_score_300_points;
                break;
            case Achievement.ACH_SCORE_TIER_5:
                platformAchID = achievement_score_400_points;
                break;
            case Achievement.ACH_SCORE_TIER_6:
                platformAchID = achievement_score_500_points;
                break;
            case Achievement.ACH_SCORE_TIER_7:
                platformAchID = achievement_score_600_points;
                break;
            case Achievement.ACH_PLAY_1_GAME:
                platformAchID = achievement_play_1_game;
                break;
            case Achievement.ACH_PLAY_80_GAMES:
                platformAchID = achievement_play_80_games;
                break;
            case Achievement.ACH_PRIZE_MACHINE:
                platformAchID = achievement_win_a_prize;
                break;
            case Achievement.ACH_PRIZE_MACHINE_5:
                platformAchID = achievement_win_5_prizes;
                break;
            case Achievement.ACH_SCOUT_ACE:
                platformAchID = achievement_scout_an_ace;
                break;
            case Achievement.ACH_ROLL_THE_DICE:
                platformAchID = achievement_roll_the_dice;
                break;
            case Achievement.ACH_SCOUT_A_DEMON:
                platformAchID = achievement_demon;
                break;
			case Achievement.ACH_PLAY_OTHER_MODE:
				platformAchID = achievement_play_new_mode;
				break;
			default:
                break;
        }
        // Progress of 100 unlocks the achievement outright; no callback is passed, so the outcome
        // is not checked.
        _pgPlatform.ReportProgress(platformAchID, 100.0, null);
    }

    override public void ShowAchievements()
    {
        Debug.Log("Showing Achievements UI Android");
        _pgPlatform.ShowAchievementsUI();
    }

    Achievement_t GetAchievementFromGpgID(string gpgID)
    {
        Achievement_t achievement = null;
        Achievement achievementID;
        // Only known IDs are looked up, and the bounds check stops an enum value past the end of
        // m_Achievements from throwing.
        if (GetAchievementIDFromGpgID(gpgID, out achievementID) == true)
        {
            if ((int)achievementID < m_Achievements.Length)
            {
                achievement = m_Achievements[(int)achievementID];
            }
        }
        return achievement;
    }

    bool GetAchievementIDFromGpgID(string platformAchievementID, out Achievement achievementID)
    {
        bool result = true;
        switch (platformAchievementID)
        {
            case achievement_clear_8_stacks:
                achievementID = Achievement.ACH_CLEAR_8_STACKS;
                break;
            case achievement_5_clears:
                achievementID = Achievement.ACH_5_VICTORIES;
                break;
            case achievement_run_the_stack:
                achievementID = Achievement.ACH_PERFECT_LAST_STACK;
                break;
            case achievement_score_50_points:
                achievementID = Achievement.ACH_SCORE_TIER_1;
                break;
            case achievement_score_100_points:
                achievementID = Achievement.ACH_SCORE_TIER_2;
                break;
            case achievement_score_200_points:
                achievementID = Achievement.ACH_SCORE_TIER_3;
                break;
            case achievement_score_300_points:
                achievementID = Achievement.ACH_SCORE_TIER_4;
                break;
            case achievement_score_400_points:
                achievementID = Achievement.ACH_SCORE_TIER_5;
                break;
            case achievement_score_500_points:
                achievementID = Achievement.ACH_SCORE_TIER_6;
                break;
            case achievement_score_600_points:
                achievementID = Achievement.ACH_SCORE_TIER_7;
                break;
            case achievement_play_1_game:
                achievementID = Achievement.ACH_PLAY_1_GAME;
                break;
            case achievement_play_80_games:
                achievementID = Achievement.ACH_PLAY_80_GAMES;
                break;
            case achievement_win_a_prize:
                achievementID = Achievement.ACH_PRIZE_MACHINE;
                break;
            case achievement_win_5_prizes:
                achievementID = Achievement.ACH_PRIZE_MACHINE_5;
                break;
            case achievement_scout_an_ace:
                achievementID = Achievement.ACH_SCOUT_ACE;
                break;
            case achievement_roll_the_dice:
                achievementID = Achievement.ACH_ROLL_THE_DICE;
                break;
            case achievement_demon:
                achievementID = Achievement.ACH_SCOUT_A_DEMON;
                break;
			case achievement_play_new_mode:
				achievementID = Achievement.ACH_PLAY_OTHER_MODE;
				break;
			default:
                // The out value must be assigned even on a miss, so it takes a placeholder enum
                // value; callers have to check the false result before using it.
                achievementID = Achievement.ACH_CLEAR_8_STACKS;
                result = false;
                break;
        }
        return result;
    }

    public override void OpenRateGame()
    {
        // Opens the store listing by URL; on Android the market scheme is handled by the store
        // app.
        Application.OpenURL("market://details?id=com.dalrefen.bravehand");
    }
}
