/*
 * Keeps player statistics in a singleton that persists across scenes. Every value starts at zero
 * or false in Awake, and SaveLoadManager.Load later overwrites them from the save file.
 */
using UnityEngine;

public class StatManager : MonoBehaviour {
    static StatManager _instance;
    public static StatManager Instance {
        get { return _instance; }
    }

    public int BestScore { get; set; }
    public int TotalGamesCompleted { get; set; }
    public int TotalClears { get; set; }
    public int BestScoreMode2 { get; set; }
    public int BestScoreMode3 { get; set; }
    public int DiceRolled { get; set; }

    public bool ScoutedAce { get; set; }
    public bool ScoutedDemon { get; set; }
    public int GamesWithoutAdsCount { get; set; }

    void Awake() {
        if  (_instance == null)  {
            _instance = this;
            DontDestroyOnLoad( gameObject );
        }
        else  {
            // Only this component is destroyed, not its GameObject; the reset below still runs on
            // the duplicate.
            Destroy( this );
            Debug.LogWarning( "A redundant StatManager has been found and destroyed." );
        }

        BestScore = 0;
        TotalGamesCompleted = 0;
        TotalClears = 0;
        BestScoreMode2 = 0;
        BestScoreMode3 = 0;
        DiceRolled = 0;
        ScoutedAce = false;
        ScoutedDemon = false;
        GamesWithoutAdsCount = 0;
    }
}
