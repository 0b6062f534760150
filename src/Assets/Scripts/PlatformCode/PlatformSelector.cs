using UnityEngine;

/// <summary>
/// platform selector:
/// all known platforms are staged in the level,
/// and the one matching this build is activated
/// </summary>

public class PlatformSelector : MonoBehaviour {

    public GameObject _steamPlatform;
    public GameObject _iosPlatform;
    public GameObject _androidPlatform;

    /// <summary>
    /// GameControl.Instance must already exist here. Only the first selector activates a platform;
    /// selectors in scenes loaded later switch all their platforms off, so the persistent instance
    /// from the first load stays the only one. This build always chooses Android.
    /// </summary>
    void Awake()
    {
        Debug.Log("PlatformSelector Awakened");
        if (!GameControl.Instance.PlatformActivated)
        {
            Debug.Log("Selecting Platform");
            Debug.Log("PLATFORM: ANDROID");
            _steamPlatform.SetActive(false);
            _iosPlatform.SetActive(false);
            _androidPlatform.SetActive(true);
            GameControl.Instance.PlatformActivated = true;
        }
        else
        {
            Debug.Log("Platform Already Selected, deactivating duplicates");
            _steamPlatform.SetActive(false);
            _iosPlatform.SetActive(false);
            _androidPlatform.SetActive(false);
        }

    }

    // temp methods for buttons on the menu
    public void ShowLeaderboardUI()
    {
        // Platform.Instance may be null or destroyed. Unity's bool conversion covers both cases,
        // so the button does nothing instead of throwing.
        if (Platform.Instance)
        {
            Platform.Instance.ShowLeaderboards();
        }
    }

    public void ShowAchievementsUI()
    {
        if(Platform.Instance)
        {
            Platform.Instance.ShowAchievements();
        }
    }

    public void OpenRateGame()
    {
        if (Platform.Instance)
        {
            Platform.Instance.OpenRateGame();
        }
    }
}
