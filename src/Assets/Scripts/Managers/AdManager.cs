#pragma warning disable 0219
using UnityEngine;
#if UNITY_ADS
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;

#pragma warning restore 0219

public class AdManager : MonoBehaviour
{
    private static AdManager _instance;
    public static AdManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool AllowAds = true;

    public bool StartUpAdShown = false;
    public enum AdNetworkType : byte
    {
        UnityAds,
        IronSource,
        Custom
    }

    public AdNetworkType AdNetwork;

    public float AdWaitTime = 120f;     //2 min 
    public float GameWaitLimit = 3f;

    private float _adTimer;

    private int _gameCount;

    public int CurrencyRewardAmount = 40;

    private GameManager.GameState _preAdState;

    void Awake()
    {
        Debug.Log(SystemInfo.deviceModel + " Name: " + SystemInfo.deviceName + " Type: " + SystemInfo.deviceType + " OS: " + SystemInfo.operatingSystem + " OSFamily: " + SystemInfo.operatingSystemFamily);
        Debug.Log(SystemInfo.deviceModel.ToString().Split(new string[] { " " }, StringSplitOptions.None)[0].ToLower());

        string[] separateNameBySpace = SystemInfo.deviceModel.ToString().Split(new string[] { " " }, StringSplitOptions.None);

        if (separateNameBySpace[0].ToLower() == "amazon")
        {
            AllowAds = false;
        }


        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
            Debug.LogWarning("A redundant AdManager has been found and destroyed.");
            return;
        }

        _adTimer = AdWaitTime;

        if (AdNetwork == AdNetworkType.IronSource)
        {
            IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");
        }

        if (AdNetwork == AdNetworkType.IronSource)
        {
            IronSource.Agent.validateIntegration();
        }
    }

   

    private void IronSourceEvents_onRewardedVideoAdStartedEvent()
    {
        Debug.Log("In IronSourceEvents_onRewardedVideoAdStartedEvent");
    }

    private void IronSourceEvents_onRewardedVideoAdShowFailedEvent(IronSourceError obj)
    {
        Debug.Log("In IronSourceEvents_onRewardedVideoAdShowFailedEvent");

        Debug.Log("" + obj);
    }

    void Start()
    {
        if (AdNetwork == AdNetworkType.IronSource)
        {
            Debug.Log("Start: IronSourceEvent Handlers setup");

            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        }
    }

    void OnEnable()
    {
        if (AdNetwork == AdNetworkType.IronSource)
        {
            Debug.Log("OnEnable: IronSourceEvent IS Handlers setup");
            IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        }
    }


    private void OnApplicationPause(bool isPaused)
    {
        if (AdNetwork == AdNetworkType.IronSource)
        {
            IronSource.Agent.onApplicationPause(isPaused);
        }
    }


    void Update()
    {
        _adTimer += Time.deltaTime;
    }

    public bool MinimumAdTimeElapsed()
    {
        return (_adTimer >= AdWaitTime);
    }

    public bool MinimumGamesPlayed()
    {
        if (StatManager.Instance)
            Debug.Log("min games played data: " + _gameCount + " " + StatManager.Instance.GamesWithoutAdsCount + " wait limit: " + GameWaitLimit + " Total games completed: " + StatManager.Instance.TotalGamesCompleted);

        if (StatManager.Instance && StatManager.Instance.GamesWithoutAdsCount >= GameWaitLimit)
        {
            Debug.Log("total games completed: " + StatManager.Instance.TotalGamesCompleted);

            if (StatManager.Instance.TotalGamesCompleted < 8)
                return false;

            return true;
        }
        return false;
    }

    public void AddGamePlayed()
    {
        _gameCount++;

        if (StatManager.Instance)
            StatManager.Instance.GamesWithoutAdsCount++;
    }

    public int GetGamesPlayed()
    {
        if (StatManager.Instance)
            _gameCount = StatManager.Instance.GamesWithoutAdsCount;

        return _gameCount;
    }

    public string GetSceneLocationName()
    {
        string location = "mainMenu";

        if (GameManager.Instance)
            location = "gameOverScreen";

        return location;
    }

    public void SetShowAdPermissions(bool value)
    {
        AllowAds = value;

        if (!AllowAds && CurrencyManager.Instance)
        {
            //remove ads was purchased at some point so set mode 2 & 3 unlocked to true
            CurrencyManager.Instance.Mode2Unlocked = true;
            CurrencyManager.Instance.Mode3Unlocked = true;
        }

        ChangeShopUIVisibility();
    }

    public void ChangeShopUIVisibility()
    {
        if (!GameManager.Instance)
        {
            GameObject menu = GameObject.Find("Canvas");
            menu.GetComponent<MainMenu>().RefreshStoreUI();
        }

    }

    public bool ShowAd()
    {
        bool adShownResult = false;

        Debug.Log("Show Ad: startup: " + StartUpAdShown + " mintime: " + MinimumAdTimeElapsed() + " mingamesplayed: " + MinimumGamesPlayed() + " allowads: " + AllowAds + " tutorial: " + GameControl.Instance.TutorialCompleted);

        if (!StartUpAdShown || (MinimumAdTimeElapsed() && MinimumGamesPlayed()))
        {
            if (AllowAds && GameControl.Instance.TutorialCompleted)
            {
                _gameCount = 0;

                if (StatManager.Instance)
                    StatManager.Instance.GamesWithoutAdsCount = 0;

                _adTimer = 0;
                StartUpAdShown = true;
                adShownResult = true;
                if (AdNetwork == AdNetworkType.UnityAds)
                {
                    if (Advertisement.IsReady())
                    {
                        string analyticLabel = "showAd";
                        var analyticParams = new Dictionary<string, object>() {
                                { "location", GetSceneLocationName() },
                            };
                        Analytics.CustomEvent(analyticLabel, analyticParams);

                        Advertisement.Show("video");
                    }
                }
                else if (AdNetwork == AdNetworkType.IronSource)
                {
                    if (IronSource.Agent.isInterstitialReady())
                    {
                        string analyticLabel = "showAd";
                        var analyticParams = new Dictionary<string, object>() {
                                { "location", GetSceneLocationName() },
                            };
                        Analytics.CustomEvent(analyticLabel, analyticParams);

                        IronSource.Agent.showInterstitial();
                    }
                }
                else if (AdNetwork == AdNetworkType.Custom)
                {
                    if (!GameManager.Instance) //don't show ad on gameover screen
                    {
                    }
                }
            }
        }

        return adShownResult;
    }

    public void ShowRewardedAd()
    {
        if (AdNetwork == AdNetworkType.UnityAds)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                string analyticLabel = "showRewardedAd";
                var analyticParams = new Dictionary<string, object>() {
                                { "location", GetSceneLocationName() },
                                {"coins",CurrencyManager.Instance.Coins}
                            };
                Analytics.CustomEvent(analyticLabel, analyticParams);

                if (GameManager.Instance)
                {
                    _preAdState = GameManager.Instance.State;
                    GameManager.Instance.State = GameManager.GameState.PlayingAd;
                }

                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);

                if (GameManager.Instance)
                {
                    GameManager.Instance.VideoAdButton.SetActive(false);
                    GameManager.Instance.VideoAdButtonLabel.SetActive(false);
                }

                Debug.Log("end of rewarded ad unity show segment");
            }
        }
        else if (AdNetwork == AdNetworkType.IronSource)
        {
            Debug.Log("Trying Iron Source Rewarded Ad");

            string analyticLabel = "showRewardedAd";
            var analyticParams = new Dictionary<string, object>() {
                                { "location", GetSceneLocationName() },
                                {"coins",CurrencyManager.Instance.Coins}
                            };
            Analytics.CustomEvent(analyticLabel, analyticParams);

            if (GameManager.Instance)
            {
                _preAdState = GameManager.Instance.State;
                GameManager.Instance.State = GameManager.GameState.PlayingAd;
            }

            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                Debug.Log("IronSource Rewarded video ad is available");
                IronSource.Agent.showRewardedVideo("DefaultRewardedVideo");
            }
            else
            {
                if (GameManager.Instance)
                {
                    GameManager.Instance.State = _preAdState;
                }

                Debug.Log("IronSource Ads Not Ready At Time of button press!");
            }

            if (GameManager.Instance)
            {
                GameManager.Instance.VideoAdButton.SetActive(false);
                GameManager.Instance.VideoAdButtonLabel.SetActive(false);
            }

        }
    }

    void HandleShowResult(ShowResult result)
    {
        Debug.Log("Got to Rewarded Ad Handle Result mobile");

        if (GameManager.Instance)
        {
            GameManager.Instance.State = _preAdState;
        }

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                GiveAdReward();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                _adTimer = 0;
                _gameCount = 0;

                if (StatManager.Instance)
                    StatManager.Instance.GamesWithoutAdsCount = 0;

                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                _adTimer = 0;
                _gameCount = 0;

                if (StatManager.Instance)
                    StatManager.Instance.GamesWithoutAdsCount = 0;

                break;
        }

        if (CurrencyManager.Instance && CurrencyManager.Instance.Coins >= 100 && !CurrencyManager.Instance.AllPrizesEarned())
        {
            if (GameManager.Instance)
            {
                GameManager.Instance.PrizeButton.SetActive(true);
                GameManager.Instance.PrizeButtonLabel.SetActive(true);

                if (GameManager.Instance.PrizeButton.activeInHierarchy)
                {
                    GameManager.Instance.PrizeButton.transform.Find("Glint").GetComponent<GlintScript>().LoopGlint(-10, 15, 2);
                }
            }
        }

        Debug.Log("HandleShowResult end");
    }

    public void GiveAdReward()
    {
        if (StatManager.Instance)
            StatManager.Instance.GamesWithoutAdsCount = 0;

        if (GameManager.Instance)
        {
            CurrencyManager.Instance.Coins += GameManager.Instance.CoinsEarnedThisGame * 2;
            GameManager.Instance.CoinsEarnedThisGame += GameManager.Instance.CoinsEarnedThisGame * 2;

            GameManager.Instance.PopulateEndGameScreen();
            GameManager.Instance.GameBoard.SaveResults();
            GameManager.Instance.GameBoard.RefreshGUI();
        }
        else
        {
            HandleMainMenuVideoReward();
        }

        Debug.Log("Total Coins after ad award: " + CurrencyManager.Instance.Coins);
        _adTimer = 0;
        _gameCount = 0;
    }


    public void HandleMainMenuVideoReward()
    {
        Debug.Log("In HandleMainMenuVideoReward");

        GameObject menu = GameObject.Find("Canvas");
        if (menu)
        {
            Debug.Log("Found Canvas for reward");

            if (menu.GetComponent<MainMenu>().GetMenuState() == MainMenu.MenuState.PrizeMachine)
            {
                Debug.Log("reward on prize machine screen");
                menu.GetComponent<MainMenu>().PrizeButtonHandler(true);
            }
            else
            {
                Debug.Log("reward on main screen");
                CurrencyManager.Instance.Coins += CurrencyRewardAmount;
                SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);

                if(menu)
                {
                    menu.GetComponent<MainMenu>().RefreshUI();
                }
            }

        }
    }


    public void ShowMainMenuAd()
    {
        Debug.Log("In Show Main Menu Ad");
        GameObject menu = GameObject.Find("Canvas");
        if (menu)
        {
            Debug.Log("Found Canvas for reward");
            menu.GetComponent<MainMenu>().SwitchToMenuState(MainMenu.MenuState.CustomAd);
        }
    }

    #region IronSource Rewarded Ad Methods
    //Invoked when the RewardedVideo ad view has opened.
    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
    }
    //Invoked when the RewardedVideo ad view is about to be closed.
    //Your activity will now regain its focus.
    void RewardedVideoAdClosedEvent()
    {
        Debug.Log("RewardedVideoAdClosedEvent");

        if (GameManager.Instance)
        {
            GameManager.Instance.State = _preAdState;
        }
    }
    //Invoked when there is a change in the ad availability status.
    //@param - available - value will change to true when rewarded videos are available. 
    //You can then show the video by calling showRewardedVideo().
    //Value will change to false when no videos are available.
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        Debug.Log("rewarded ad availability changed: " + available);
        bool rewardedVideoAvailability = available;
    }
    //  Note: the events below are not available for all supported rewarded video 
    //   ad networks. Check which events are available per ad network you choose 
    //   to include in your build.
    //   We recommend only using events which register to ALL ad networks you 
    //   include in your build.
    //Invoked when the video ad starts playing.
    void RewardedVideoAdStartedEvent()
    {
        Debug.Log("RewardedVideoAdStartedEvent");
    }
    //Invoked when the video ad finishes playing.
    void RewardedVideoAdEndedEvent()
    {
        Debug.Log("RewardedVideoAdEndedEvent");
    }
    //Invoked when the user completed the video and should be rewarded. 
    //If using server-to-server callbacks you may ignore this events and wait 
    //for the callback from the ironSource server.
    //@param - placement - the Placement the user completed a video from.
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("In RewardedVideoAdRewardedEvent");

        if (GameManager.Instance)
        {
            GameManager.Instance.State = _preAdState;
        }

        GiveAdReward();
    }

    //Invoked when the Rewarded Video failed to show
    //@param error - contains information about the failure.
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        Debug.Log("Error for rewarded video");
        Debug.Log(error.ToString());

        if (GameManager.Instance)
        {
            GameManager.Instance.State = _preAdState;
        }
    }

    #endregion
    #region IronSource Interstitial Methods

    void InterstitialAdLoadFailedEvent(IronSourceError error) { }

    void InterstitialAdShowSucceededEvent() { }

    void InterstitialAdShowFailedEvent(IronSourceError error) { }

    void InterstitialAdClickedEvent() { }

    void InterstitialAdClosedEvent() { }

    void InterstitialAdReadyEvent() { }

    void InterstitialAdOpenedEvent() { }

    #endregion
}
#endif
