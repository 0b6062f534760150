/*
 * Holds the game's achievement counters in a single persistent platform object and turns them into
 * achievement unlocks. It also offers virtual hooks for leaderboards, the achievement UI and a
 * rate-game link. Game code writes the counters through the public properties, then calls
 * CheckAchievementConditions. That method walks m_Achievements and calls UnlockAchievement for
 * each entry not yet marked achieved whose threshold is met. Subclasses override the empty virtual
 * methods, and Awake keeps the first instance alive across scenes in the static Instance while
 * destroying later copies.
 */
using UnityEngine;

public abstract class Platform : MonoBehaviour {

    /// <summary>
    /// Backing fields for the public properties; they start at zero and no setter clamps or checks
    /// them, so any int or bool written is stored as is and read back by
    /// CheckAchievementConditions.
    /// </summary>
    protected int _clears;
    protected int _score;
    protected int _runLength;
    protected int _gamesPlayed;
    protected int _prizesWon;
    protected bool _scoutedAce;
    protected int _diceRolled;
    protected bool _scoutedDemon;
    protected int _modesPlayed;

    // enum: just go from 0 to whatever order of the below
    public enum Achievement
    {
        /// <summary>
        /// Each value's int is also an index into m_Achievements and into the iOS
        /// GameCenterAchievementIDs array, so new values belong at the end, added in the same
        /// position in every such table.
        /// </summary>
        ACH_CLEAR_8_STACKS,
        ACH_5_VICTORIES,
        ACH_PERFECT_LAST_STACK,
        ACH_SCORE_TIER_1,
        ACH_SCORE_TIER_2,
        ACH_SCORE_TIER_3,
        ACH_SCORE_TIER_4,
        ACH_SCORE_TIER_5,
        ACH_SCORE_TIER_6,
        ACH_SCORE_TIER_7,
        ACH_PLAY_1_GAME,
        ACH_PLAY_80_GAMES,
        ACH_PRIZE_MACHINE,
        ACH_PRIZE_MACHINE_5,
        ACH_SCOUT_ACE,
        ACH_ROLL_THE_DICE,
        ACH_SCOUT_A_DEMON,
        ACH_PLAY_OTHER_MODE
    };

    /// <summary>
    /// Mutable per-achievement record; CheckAchievementConditions reads only the ID and
    /// m_bAchieved, which starts false, while name and description are for display and may be
    /// overwritten by a subclass.
    /// </summary>
    protected class Achievement_t {
        public Achievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;

        /// <summary>
        /// Creates an achievement
        /// </summary>
        /// <param name="achievementID">Achievement I.</param>
        public Achievement_t(Achievement achievementID, string name, string desc)
        {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }
    
    /// <summary>
    /// Entries are listed in enum order so that m_Achievements[(int)id] is the record for id;
    /// reordering, skipping or duplicating one would make index lookups hit the wrong record.
    /// </summary>
    protected Achievement_t[] m_Achievements = {
            new Achievement_t(Achievement.ACH_CLEAR_8_STACKS, "Title", "Description"),
            new Achievement_t(Achievement.ACH_5_VICTORIES, "Title", "Description"),
            new Achievement_t(Achievement.ACH_PERFECT_LAST_STACK, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCORE_TIER_1, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCORE_TIER_2, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCORE_TIER_3, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCORE_TIER_4, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCORE_TIER_5, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCORE_TIER_6, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCORE_TIER_7, "Title", "Description"),
            new Achievement_t(Achievement.ACH_PLAY_1_GAME, "Title", "Description"),
            new Achievement_t(Achievement.ACH_PLAY_80_GAMES, "Title", "Description"),
            new Achievement_t(Achievement.ACH_PRIZE_MACHINE, "Title", "Description"),
            new Achievement_t(Achievement.ACH_PRIZE_MACHINE_5, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCOUT_ACE, "Title", "Description"),
            new Achievement_t(Achievement.ACH_ROLL_THE_DICE, "Title", "Description"),
            new Achievement_t(Achievement.ACH_SCOUT_A_DEMON, "Title", "Description"),
            new Achievement_t(Achievement.ACH_PLAY_OTHER_MODE, "Title", "Description")
    };
    
    /// <summary>
    /// Assigned by Awake to the first platform object that wakes and null before that, so callers
    /// test it before use.
    /// </summary>
    public static Platform Instance { get; set; }
    
    public int Clears
    {
        get
        {
            return _clears;
        }
        set
        {
            _clears = value;
        }
    }
    
    public int Score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
        }
    }
    
    public int RunLength
    {
        get
        {
            return _runLength;
        }
        set
        {
            _runLength = value;
        }
    }
    
    public int GamesPlayed
    {
        get
        {
            return _gamesPlayed;
        }
        set
        {
            _gamesPlayed = value;
        }
    }
    
    public int PrizesWon
    {
        get
        {
            return _prizesWon;
        }
        set
        {
            _prizesWon = value;
        }
    }
    
    public bool ScoutedAce
    {
        get
        {
            return _scoutedAce;
        }
        set
        {
            _scoutedAce = value;
        }
    }
    
    public int DiceRolled
    {
        get
        {
            return _diceRolled;
        }
        set
        {
            _diceRolled = value;
        }
    }
    public bool ScoutedDemon
    {
        get
        {
            return _scoutedDemon;
        }
        set
        {
            _scoutedDemon = value;
        }
    }

    public int ModesPlayed
    {
        get
        {
            return _modesPlayed;
        }
        set
        {
            _modesPlayed = value;
        }
    }

    /// <summary>
    /// The kept instance is detached from its parent because DontDestroyOnLoad only applies to root
    /// GameObjects; without that it would be destroyed on the next scene load.
    /// </summary>
    protected virtual void Awake()
    {
        // First we check if there are any other instances conflicting
        if (Instance == null)
        {
            Instance = this;
            transform.SetParent(null);
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // Destroying the whole GameObject also removes any other components on that duplicate,
            // not just this script.
            if (Instance != this)
            {
                // Destroy this, it breaks our singleton pattern and serves no purpose. 
                Destroy(this.gameObject);
            }
        }
    }

    protected virtual void Start()
    {

    }

    protected virtual void OnEnable()
    {

    }

    /// <summary>
    /// Empty here and does not set m_bAchieved, so unless an override marks the record, every later
    /// CheckAchievementConditions call will call this again for the same met condition.
    /// </summary>
    protected virtual void UnlockAchievement(Achievement ach)
    {
        
    }
    
    /// <summary>
    /// Each call re-tests every not-yet-achieved entry against the current counters; for example,
    /// with Score = 250, tiers 1 to 3 (50, 100, 200) unlock and tiers 4 to 7 stay locked until
    /// Score reaches 300, 400, 500 and 600.
    /// </summary>
    public virtual void CheckAchievementConditions()
    {
        foreach (Achievement_t achievement in m_Achievements)
        {
            // Skipping achieved entries is what stops repeated unlock reports once a subclass sets
            // m_bAchieved.
            if (achievement.m_bAchieved)
            {
                continue;
            }
            switch (achievement.m_eAchievementID)
            {
            // Unlocks as soon as Clears reaches 1; ACH_5_VICTORIES reads the same counter and
            // needs 5.
            case Achievement.ACH_CLEAR_8_STACKS:
                if (Clears >= 1)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_5_VICTORIES:
                if (Clears >= 5)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            // Reads RunLength, not Clears, and unlocks at 8 or more.
            case Achievement.ACH_PERFECT_LAST_STACK:
                if (RunLength >= 8)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCORE_TIER_1:
                if (Score >= 50)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCORE_TIER_2: 
                if (Score >= 100)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCORE_TIER_3:
                if (Score >= 200)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCORE_TIER_4:
                if (Score >= 300)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCORE_TIER_5:
                if (Score >= 400)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCORE_TIER_6:
                if (Score >= 500)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCORE_TIER_7:
                if (Score >= 600)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;

            // Both game-count achievements share GamesPlayed, so a value of 80 unlocks both in one
            // pass if neither was achieved.
            case Achievement.ACH_PLAY_1_GAME:
                if (GamesPlayed >= 1)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;

            case Achievement.ACH_PLAY_80_GAMES:
                if (GamesPlayed >= 80)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;

            case Achievement.ACH_PRIZE_MACHINE:
                // Both prize achievements need CurrencyManager.Instance to exist; if it does not,
                // they stay locked this pass and are tested again on the next call.
                if (CurrencyManager.Instance && CurrencyManager.Instance.CalculateUnlockedThemes() >= 1)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;

            case Achievement.ACH_PRIZE_MACHINE_5:
                if (CurrencyManager.Instance && CurrencyManager.Instance.CalculateUnlockedThemes() >= 5)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;

            case Achievement.ACH_SCOUT_ACE:
                if (ScoutedAce)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;

            case Achievement.ACH_ROLL_THE_DICE:
                if (DiceRolled >= 1)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_SCOUT_A_DEMON:
                if (ScoutedDemon)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            case Achievement.ACH_PLAY_OTHER_MODE:
                // Unlocks only when ModesPlayed is 2 or more; a value of 1 leaves it locked.
                if (ModesPlayed >= 2)
                {
                    UnlockAchievement(achievement.m_eAchievementID);
                }
                break;
            }

        }
    }
    
    /// <summary>
    /// Default ignores newScore entirely; overrides decide whether to keep it in Score and upload
    /// it.
    /// </summary>
    public virtual void CheckAndUpdateLeaderboardScore(int newScore)
    {
        
    }
    
    /// <summary>
    /// Default loads nothing and always returns true.
    /// </summary>
    public virtual bool GetLeaderboard(string lbname)
    {
        return true;
    }

    
    public virtual void ShowLeaderboards()
    {
        
    }
        
	public virtual void ShowAchievements()
	{
		
	}
    
	protected virtual void SetStats()
	{
		
	}

    public virtual void OpenRateGame()
    {
    }
}
