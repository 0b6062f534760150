/*
 * Runs one round of a card game in a Unity scene: it builds and shuffles a deck of numbered cards
 * for the selected mode, deals it into up to eight board piles and a seven-card hand, and drives
 * each turn through coroutines. A turn pairs a selected hand card with a pile card or the dice,
 * and wins build up held points that are banked into Points when the player cashes in, finishes a
 * pile or loses. Chain, RunLength, PointsInHolding and BonusStaticPointsInHolding are shared by
 * the compare, cash-in and GUI methods, and GetPointsPayoutIfCashedInNow combines them. Card
 * animations report back through events that keep counters such as _cardsMoving, and coroutines
 * poll CardsDoneMoving before tidying piles or starting the next turn. At victory or game over it
 * records coins, stats, the best score for the mode and an analytics event, then shows the end
 * screen.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameArbiter : MonoBehaviour
{
	/// <summary>
	/// Every card in play, in deal order after ShuffleCards; DealIndex points at the next card
	/// still in the deck.
	/// </summary>
	private FlipCard[] Cards;
	private Pile[] Piles;
	private Dice Die;
	public Pile Hand;
	public Pile Discard;
	public SlidingPanel SlidingPanel {get; private set;}
	/// <summary>
	/// Counts down once per flip in OnFlipStarted; DoAutoFlip keeps flipping while it is positive.
	/// </summary>
	private int _flipsRemaining;
	public int FlipsRemaining
	{
		get
		{
			return _flipsRemaining;
		}
		set
		{
			// The cap is applied only when the value changes, so assigning anything above 18
			// stores 18.
			if(_flipsRemaining != value)
			{
				_flipsRemaining = value;
				if(_flipsRemaining > 18){
					_flipsRemaining = 18;
				}
				
			}
		}
	}

	public UnityEngine.UI.Text InfoText;
	public UnityEngine.UI.Text PointsText;
	public UnityEngine.UI.Text BestPointsText;
	public UnityEngine.UI.Text CoinsText;
	public UnityEngine.UI.Text DiceText;
	public UnityEngine.UI.Text ChainText;
	public GameObject ChainIcon;
	public GameObject CoinsIcon;
	public UnityEngine.UI.Text DeckCountText;

	private Skin DeckSkin;
	
	private Transform _calloutTarget;
	public Transform CalloutTarget
	{
		get
		{ 
			return _calloutTarget;
		}
		set
		{
			_calloutTarget = value;
		}
	}
	/// <summary>
	/// Card flips and type reveals still animating, raised by the Started events and lowered by the
	/// Complete events.
	/// </summary>
	private int _cardsFlipping = 0;
	private int _calloutsMoving = 0;
    /// <summary>
    /// Deal and discard moves still in flight: each MoveFlipCardTo call adds one and each
    /// MoveComplete event removes one, so zero means the board is still.
    /// </summary>
    private int _cardsMoving = 0;
    public bool BlockMoney
    {
        get;
        set;
    }
	/// <summary>
	/// Non-null while DoAutoFlip runs, so OnAutoFlipClicked cannot start a second copy.
	/// </summary>
	private Coroutine _autoFlipCoroutine;
	private int _revealTypeCount = 0;
	
	/// <summary>
	/// Index into Cards of the next card to draw; everything below it has been dealt to a pile or
	/// the hand.
	/// </summary>
	private int _dealIndex = 0;
	public int DealIndex
	{
		get { return _dealIndex; }
		set { _dealIndex = value; }
	}
	/// <summary>
	/// Points-per-card multiplier; starts at 1 each game and grows by one per finished pile, plus
	/// two for a Guardian hand card.
	/// </summary>
	public int Chain = 1;

	public GameObject HandSelected;
	public GameObject PileSelected;

	public int Points;
	public int BestPoints;
	/// <summary>
	/// Points won this turn but not yet banked; zeroed on a loss and moved into Points by
	/// CashInPoints.
	/// </summary>
	public int PointsInHolding = 0;
	public int BonusStaticPointsInHolding = 0;
	/// <summary>
	/// Count of wins in the current push-or-stop streak; it multiplies the held points and sets the
	/// cash-in sound.
	/// </summary>
	public int RunLength = 0;
	public int TotalCardsCaptured = 0;
	public int BestPointsMode2;
	public int BestPointsMode3;

	/// <summary>
	/// Ranks 2 to 14 four times each plus two 15s, 54 cards; a card numbered above 14 is handled as
	/// a demon when revealed.
	/// </summary>
	private int[] StandardDeck = { 
		2,2,2,2,
		3,3,3,3,
		4,4,4,4,
		5,5,5,5,
		6,6,6,6,
		7,7,7,7,
		8,8,8,8,
		9,9,9,9,
		10,10,10,10,
		11,11,11,11,
		12,12,12,12,
		13,13,13,13,
		14,14,14,14,
		15,15
	};

	private int[] HardcoreDeck = { 
		2,2,2,2,
		3,3,3,3,
		4,4,4,4,
		5,5,5,5,
		6,6,6,6,
		7,7,7,7,
		8,8,8,8,
		9,9,9,9,
		10,10,10,10,
		11,11,11,11,
		12,12,12,12,
		13,13,13,13,
		14,14,14,14,
		15,15
	};

	/// <summary>
	/// The 54 cards of the standard deck plus 13 more pairs of 2 to 14, one more 15 and one more of
	/// 2 to 10, 90 cards in all.
	/// </summary>
	private int[] JumboDeck = { 
		2,2,2,2,
		3,3,3,3,
		4,4,4,4,
		5,5,5,5,
		6,6,6,6,
		7,7,7,7,
		8,8,8,8,
		9,9,9,9,
		10,10,10,10,
		11,11,11,11,
		12,12,12,12,
		13,13,13,13,
		14,14,14,14,
		15,15,
		2,2,
		3,3,
		4,4,
		5,5,
		6,6,
		7,7,
		8,8,
		9,9,
		10,10,
		11,11,
		12,12,
		13,13,
		14,14,
		15,2,3,4,5,6,7,8,9,10
	};
	
    public GameObject PushAndCashInPanel;
    /// <summary>
    /// Preview card on the push-or-stop panel that mirrors the hand card in play.
    /// </summary>
    private FlipCard _pushCard;
    public CameraShake GUICameraShake;
    public CalloutHost GameCalloutHost;
    private float cameraShakeIntensity = 10f;

    public GameObject EventCanvas = null;

    public int ActiveBoostCount;
    //Order is: Option 1, Option 2, Option 3
    public FlipCard.BoostType[] ActiveBoosts;
    
    
    public Camera Camera
    {
        get;
        set;
    }


	private void Awake()
	{
		Debug.Log("Awakening Game Arbiter");

        _bannerShutoffCoroutine = null;
        // Every slot starts as None so unused slots never add a boost to a card.
        ActiveBoosts = new FlipCard.BoostType[6];
        for (int i = 0; i < ActiveBoosts.Length; i++)
        {
            ActiveBoosts[i] = FlipCard.BoostType.None;
        }

        EventCanvas = GameObject.Find("EventView");
        
        GameCalloutHost = GameObject.Find("HUDCanvas").transform.Find("CalloutHost").GetComponent<CalloutHost>();
        
        // The preview card is woken by hand before its fields are set below, as its own object may
        // still be inactive.
        _pushCard = PushAndCashInPanel.transform.Find("FlipCardPreviewPushAndStop").GetComponent<FlipCard>();
        _pushCard.Awake();
		
        
		
		if (DeckCountText)
		{
			DeckCountText.transform.GetComponentInParent<Image>().color = Color.gray;
		}

        //iPadText
		if ((float)Screen.width / (float)Screen.height == 0.75f)
		{
			_pushCard.GetComponent<LayoutElement>().minWidth = 350.0f;
			_pushCard.GetComponent<LayoutElement>().preferredHeight = 400.0f;
			_pushCard.GetComponent<LayoutElement>().preferredWidth = 350.0f;
		}


        _pushCard.IsFlipped = true;
        // The panel must start hidden; EnterDecisionPhase shows it after a win.
        TogglePushAndCashInPanel(false);
        


  
        SlidingPanel = GetComponent<SlidingPanel>();
        DeckSkin = GetComponent<Skin>();

        // Piles, cards and the dice are found among this object's children, so the board must hold
        // them under it before Awake runs.
        Piles = transform.GetComponentsInChildren<Pile>();
		Cards = transform.GetComponentsInChildren<FlipCard>();
		Die = transform.GetComponentInChildren<Dice>();

		Die.FlipStarted += OnRollStarted;
		Die.FlipComplete += OnRollComplete;


		// Each card reports flips, reveals and moves back here; these handlers keep the counters
		// that the coroutines wait on.
		for(int i = 0; i < Cards.Length; i++)
		{
			Cards[i].FlipStarted += OnFlipStarted;
			Cards[i].FlipComplete += OnFlipComplete;
			Cards[i].CalloutMoveComplete += OnCalloutMoveComplete;
			Cards[i].RevealTypeStarted += OnRevealTypeStarted;
			Cards[i].RevealTypeComplete += OnRevealTypeComplete;
			Cards[i].MoveComplete += OnMoveComplete;
		}

        Camera = Camera.main;

        
    }

    //====
    // Callbacks
    //====

    #region Event Callbacks

    //====
    public void Start()
    {
        // Setup runs as a coroutine because it waits for the deal animations to finish between
        // steps.
        StartCoroutine(DoGameSetup());
    }
    
    /// <summary>
    /// Order matters: the deck is built and shuffled, input is locked, piles are dealt and their
    /// moves awaited, then the hand is dealt and awaited, so no card is clicked mid-flight. The
    /// starting reveal and unlock come last.
    /// </summary>
    private IEnumerator DoGameSetup()
    {
        GameManager.Instance.State = GameManager.GameState.Initializing;

        Debug.Log("Game Arbiter - Starting Game Setup Routine");

        // A theme card back replaces the skin's default, and PopulateDeck copies it onto every
        // card.
        if (ThemeManager.Instance.CardBack != null)
        {
            DeckSkin.CardBack = ThemeManager.Instance.CardBack;
        }

		Chain = 1;

		PopulateDeck();
        LockCardInput(true);

		// CreatePiles returns how many cards it dealt, which is also the index of the first card
		// left for the hand.
		DealIndex = CreatePiles();
        while(!CardsDoneMoving())
        {
         yield return null;
        }
        
		
		yield return new WaitForSeconds(0.3f);
        
		
		// Deals seven cards from the deck, starting after the pile cards, and returns the next
		// undealt index.
		DealIndex = CreateStartingHand(7, DealIndex);
		
        while(!CardsDoneMoving())
        {
            yield return null;
        }
        
		
		yield return new WaitForSeconds(0.3f);
		
        BlockMoney = false;
        OrganizePiles();

		if(GameManager.Instance)
		{
			BeginPlayerTurn();
		}


		// Score state is zeroed here, after BeginPlayerTurn has already run for the opening turn.
		Points = 0;
		PointsInHolding = 0;
		BonusStaticPointsInHolding = 0;
		GameManager.Instance.VictoryBonus = 0;
		RunLength = 0;
		TotalCardsCaptured = 0;
		GameManager.Instance.CoinsEarnedThisGame = 0;
        
        // In the tutorial the top card of the second pile is forced to a 2, and any 2 in the hand
        // becomes a 3, so the first comparison is a win; sprites are re-picked because they index
        // by Number - 2.
        if (GameControl.Instance.Tutorial == true)
        {
            Piles[1].GetTopCard().Number = 2;
            Piles[1].GetTopCard().SetAppearance();
            Piles[1].GetTopCard().FlippedSprite = DeckSkin.Cards[Piles[1].GetTopCard().Number - 2];
            Piles[1].GetTopCard().IconSprite = DeckSkin.Icons[Piles[1].GetTopCard().Number - 2];

            for (int i = 0; i < Hand.GetCount(); i++)
            {
                if (Hand.Cards[i].Number == 2)
                {
                    Hand.Cards[i].Number = 3;
                    Hand.Cards[i].SetAppearance();
                    Hand.Cards[i].FlippedSprite = DeckSkin.Cards[Hand.Cards[i].Number - 2];
                    Hand.Cards[i].IconSprite = DeckSkin.Icons[Hand.Cards[i].Number - 2];
                }
            }
        }

		// Four random pile tops are flipped face up at the start; the result tells whether a demon
		// card turned up, which keeps its banner from being cleared below.
		bool wasDemonRevealed = DoAllRevealType(4);

		RefreshDeckCountGUI();

        if (GameManager.Instance)
        {
            GameManager.Instance.TutorialStartCheck();
        }
        
        LockCardInput(false);

        SetCardInfoHelperText(wasDemonRevealed);
        
    }

    /// <summary>
    /// Passing true disables the dice and every card; false enables them all again.
    /// </summary>
    public void LockCardInput(bool value)
    {
        Die.Interactable = !value;

        for (int i = 0; i < Cards.Length; i++)
        {
            Cards[i].Interactable = !value;
        }
    }

    public bool CardsDoneMoving()
    {
        if (_cardsMoving == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds to the held points and redraws the score line with the payout preview.
    /// </summary>
    public void AddPointsInHolding(int value)
    {
        PointsInHolding += value;
        RefreshPointsInHoldingGUI(true);
    }

    /// <summary>
    /// Shows the payout if cashed in now in the accent colour and in brackets, ahead of the banked
    /// points.
    /// </summary>
    public void RefreshPointsInHoldingGUI(bool withFuturePts = true)
    {
        PointsText.text = "<color=#" + ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor) + ">(" + GetPointsPayoutIfCashedInNow(withFuturePts) + ")</color> " + string.Format(I2.Loc.ScriptLocalization.Get("pts"), Points);
        PointsText.GetComponent<Scaler>().Pulse();
    }

    public void AddBonusStaticPointsInHolding(int value)
    {
        BonusStaticPointsInHolding += value;

        RefreshPointsInHoldingGUI(true);
    }

	public void AddPoints(int value)
	{
		Points += value;
	}

    /// <summary>
    /// Victory means every board pile is empty; the hand and deck may still hold cards.
    /// </summary>
    public bool CheckVictory()
    {
        for (int i = 0; i < Piles.Length; i++)
        {
            if (Piles[i].GetCount() > 0)
            {
                return false;
            }
        }

        return true;
    }
    

    /// <summary>
    /// Chooses among three outcomes each turn: victory when all piles are empty, game over when the
    /// hand is empty or QuickEnd is set, and otherwise another turn for the player.
    /// </summary>
    public void BeginPlayerTurn()
    {
        if (CheckVictory())
        {
            if(AdManager.Instance)
            {
                AdManager.Instance.AddGamePlayed();
            }
            GameManager.Instance.State = GameManager.GameState.Victory;

            // Deck bonus is the number of cards never dealt, clamped at zero, plus the cards left
            // in hand. For example, 54 cards with DealIndex 50 and 3 in hand gives 4 + 3 = 7 cards
            // captured, and the reward (7 + 1) times Chain 5 adds 40 points.
            int valueReward = Cards.Length - DealIndex;
            Debug.Log("Deck Bonus: " + valueReward);

            if (valueReward < 0){valueReward = 0;}

            valueReward += Hand.GetCount();
            Debug.Log("With Hand Bonus: " + valueReward);
            TotalCardsCaptured += valueReward;
            // The extra point is added after the captured count is updated, so it scores but is
            // not counted as a captured card.
            valueReward += 1;
            Debug.Log("Final Victory Bonus: " + (valueReward * Chain));

            AddPoints(valueReward * Chain);

            ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("All Piles Cleared!"), GameManager.Instance.AllPilesClearedPts));
            AddPoints(GameManager.Instance.AllPilesClearedPts);

            // Coins earned equal the cards captured over the whole game, and the victory path adds
            // them just as the game-over path does.
            CurrencyManager.Instance.Coins += TotalCardsCaptured;
            GameManager.Instance.CoinsEarnedThisGame += TotalCardsCaptured;

            GameManager.Instance.TotalGamesCompleted++;
            
            GameManager.Instance.VictoryBonus = (valueReward * Chain);
            GameManager.Instance.TotalClears++;
            Debug.Log("Total Clears now: " + GameManager.Instance.TotalClears);

            if(StatManager.Instance)
            {
                StatManager.Instance.TotalGamesCompleted++;
                StatManager.Instance.TotalClears++;
            }

			// Analytics and saving run before the GUI refresh and end screen, so the saved best
			// score includes this game's points.
			TrackAnalyticsGameEnd(Points, Chain, TotalCardsCaptured, GameManager.Instance.CoinsEarnedThisGame);
			SaveResults();
            RefreshGUI();
            GameManager.Instance.ShowEndGameScreen();
			
		}
		else if (Hand.GetCount() <= 0 || GameControl.Instance.QuickEnd)
        {
            ChangeBannerText(string.Empty);

			if(AdManager.Instance)
			{
				AdManager.Instance.AddGamePlayed();
			}

			GameManager.Instance.State = GameManager.GameState.GameOver;

            CurrencyManager.Instance.Coins += TotalCardsCaptured;
            GameManager.Instance.CoinsEarnedThisGame += TotalCardsCaptured;

            GameManager.Instance.TotalGamesCompleted++;

            if (StatManager.Instance)
            {
                StatManager.Instance.TotalGamesCompleted++;
            }

            TrackAnalyticsGameEnd(Points, Chain, TotalCardsCaptured, GameManager.Instance.CoinsEarnedThisGame);

			SaveResults();
            RefreshGUI();
            GameManager.Instance.VictoryBonus = 0;
            GameManager.Instance.ShowEndGameScreen();
			
		}
		else
        {
            GameManager.Instance.State = GameManager.GameState.WaitingForPlayer;
			if (GameControl.Instance.Tutorial)
			{
				ChangeBannerText(I2.Loc.ScriptLocalization.Get("Choose A Card Description"));
			}

            GameManager.Instance.RefreshGUI();
        }

        if (Platform.Instance)
        {
            Platform.Instance.CheckAchievementConditions();
        }

    }

    /// <summary>
    /// Only the best score of the mode being played is raised and sent to the leaderboard; the save
    /// slot is written in every case.
    /// </summary>
    public void SaveResults()
    {
        if (GameControl.Instance.Mode == GameControl.GameMode.Hardcore)
        {
           
                if (Points > BestPoints)
                {
                    BestPoints = Points;

                    if (Platform.Instance)
                    {
                        Platform.Instance.CheckAndUpdateLeaderboardScore(BestPoints);
                    }
                }

        }
        else if (GameControl.Instance.Mode == GameControl.GameMode.JumboDeck)
        {
            if (Points > BestPointsMode2)
            {
                BestPointsMode2 = Points;

                if (Platform.Instance)
                {
                    Platform.Instance.CheckAndUpdateLeaderboardScore(BestPointsMode2);
                }
            }
        }
        else if (GameControl.Instance.Mode == GameControl.GameMode.Boost)
        {
            if (Points > BestPointsMode3)
            {
                BestPointsMode3 = Points;

                if (Platform.Instance)
                {
                    Platform.Instance.CheckAndUpdateLeaderboardScore(BestPointsMode3);
                }
            }
        }

        SaveLoadManager.Save(GameControl.Instance.SaveSlotIndex);
    }



    public void RestartGame(bool checkForNoBoostSelections = true)
    {
        // Restart works only from the end screen states; in Boost mode with no boost picked it
        // shows a warning and stays put, unless the caller turns the check off.
        if (GameManager.Instance.State == GameManager.GameState.GameOver || GameManager.Instance.State == GameManager.GameState.Victory)
        {
            if (GameControl.Instance.Mode == GameControl.GameMode.Boost && checkForNoBoostSelections && GameControl.Instance.GetBoostTypesSelectedCount() <= 0)
            {
                Debug.Log("Warning: No Boosts Selected!");
                GameControl.Instance.ToggleWarningMessagePanel(GameManager.Instance.BoostWarningMessagePanel, true);
                return;
            }

            GameManager.Instance.HideEndGameScreen();
            EventCanvas.SetActive(true);

            if (GameControl.Instance.Mode == GameControl.GameMode.Boost)
            {
                GameManager.Instance.GameBoard.SaveResults();
            }

            // Reloading the active scene rebuilds the board, so no game state needs clearing here.
            StartCoroutine(DoRestartGame());
        }
    }
    
    private IEnumerator DoRestartGame()
    {
        if (GameManager.Instance.ScreenFader)
        {
            GameManager.Instance.ScreenFader.FadeTo(Color.white, 0.25f);
        }
        // The wait is a little longer than the 0.25 s fade, so the screen is fully white before
        // the scene swaps.
        yield return new WaitForSeconds(0.28f);

        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }


    public void ExitToPrizeScreen()
    {
        if (GameManager.Instance.State == GameManager.GameState.GameOver || GameManager.Instance.State == GameManager.GameState.Victory)
        {
            EventCanvas.SetActive(true);
            StartCoroutine(DoExitToPrizeScreen());
        }
    }

    private IEnumerator DoExitToPrizeScreen()
    {
        if (GameManager.Instance.ScreenFader)
        {
            GameManager.Instance.ScreenFader.FadeTo(Color.white, 0.25f);
        }
        yield return new WaitForSeconds(0.28f);

        GameControl.Instance.MenuPrize = true;
        // Loads the scene one build index before this one, so the build order must keep that scene
        // directly ahead of the game scene.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex - 1);
    }
    //====




    public void RefreshGUI()
	{
        // Plain banked points, without the held-points preview that RefreshPointsInHoldingGUI
        // adds.
        PointsText.text = string.Format(I2.Loc.ScriptLocalization.Get("pts"), Points);
        PointsText.GetComponent<Scaler>().Pulse();

        int pointsToDisplay = 0;
		
		// The best score shown depends on the mode; a mode outside these three shows 0.
		if (GameControl.Instance.Mode == GameControl.GameMode.Hardcore)
		{
			 pointsToDisplay = BestPoints;
		}
		else if (GameControl.Instance.Mode == GameControl.GameMode.JumboDeck)
		{
			 pointsToDisplay = BestPointsMode2;
		}
		else if (GameControl.Instance.Mode == GameControl.GameMode.Boost)
		{
			 pointsToDisplay = BestPointsMode3;
		}

        BestPointsText.text = "<color=#" + ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor) + ">" + I2.Loc.ScriptLocalization.Get(("Best")) + "</color> " + string.Format(I2.Loc.ScriptLocalization.Get("pts"), pointsToDisplay);

        if (GameManager.Instance)
        {
            GameManager.Instance.RefreshGameScreenCoinsUI();
        }
		RefreshDeckCountGUI();

		// The two branches differ only in the singular or plural text key for the points-per-card
		// label.
		if (Chain > 1)
		{
            ChainIcon.SetActive(true);
            ChainText.text = string.Format(I2.Loc.ScriptLocalization.Get("pts per card" ), Chain);
		}
		else
		{
			ChainIcon.SetActive(true);
			ChainText.text = string.Format(I2.Loc.ScriptLocalization.Get("pt per card"), Chain);
		}
		ChainText.GetComponent<Scaler>().Pulse();
        


    }

	public void RefreshDeckCountGUI()
	{
		// Cards left in the deck; the clamp keeps it from showing a negative count after DealIndex
		// passes the end.
		DeckCountText.text = string.Empty + (Mathf.Clamp(Cards.Length - DealIndex, 0, 10000));
	}

	/// <summary>
	/// Chooses the deck for the mode, resizes Cards to fit, then sets each card's number, back,
	/// face and icon before shuffling. In Boost mode the standard deck is used and 0, 2, 4 or 6
	/// boost cards are appended, two per option switched on.
	/// </summary>
	public void PopulateDeck()
	{
        int[] deckValues = StandardDeck;

        switch (GameControl.Instance.Mode)
        {
            case GameControl.GameMode.Boost:

                ActiveBoostCount = 0;
                for(int i = 0; i < ActiveBoosts.Length; i++)
                { ActiveBoosts[i] = FlipCard.BoostType.None; }

                // Fills ActiveBoosts in option order, so with options 1 and 3 on, slots 0 and 1
                // hold Bomb and slots 2 and 3 hold BirdOfParadise.
                int index = 0;
                if (GameControl.Instance.boostOption1Active == true)
                {
                    ActiveBoosts[index] = FlipCard.BoostType.Bomb; index++;
                    ActiveBoosts[index] = FlipCard.BoostType.Bomb; index++;
                    ActiveBoostCount += 2;
                }

                if (GameControl.Instance.boostOption2Active == true)
                {
                    ActiveBoosts[index] = FlipCard.BoostType.Guardian; index++;
                    ActiveBoosts[index] = FlipCard.BoostType.Guardian; index++;
                    ActiveBoostCount += 2;
                }

                if (GameControl.Instance.boostOption3Active == true)
                {
                    ActiveBoosts[index] = FlipCard.BoostType.BirdOfParadise; index++;
                    ActiveBoosts[index] = FlipCard.BoostType.BirdOfParadise; index++;
                    ActiveBoostCount += 2;
                }

                deckValues = StandardDeck;

                break;

            case GameControl.GameMode.Hardcore:
                    ActiveBoostCount = 0;
                    deckValues = HardcoreDeck;
                    break;

            case GameControl.GameMode.JumboDeck:
                ActiveBoostCount = 0;
                deckValues = JumboDeck;
                break;
        }

        // Cards past the deck and boost count are destroyed, and the boost slots take their
        // BoostType from ActiveBoosts in the same order.
        if (Cards.Length != deckValues.Length)
        {
            FlipCard[] newCards = new FlipCard[deckValues.Length + ActiveBoostCount];

            for (int i = 0; i < Cards.Length; i++)
            {
                if (i < deckValues.Length)
                {
                    Cards[i].Boost = FlipCard.BoostType.None;
                    newCards[i] = Cards[i];                    
                }
                else if (i < deckValues.Length + ActiveBoostCount)
                {
                    int boostIndex = i - deckValues.Length;
                    Cards[i].Boost = ActiveBoosts[boostIndex];
                    newCards[i] = Cards[i];
                }
                else
                {
                    Destroy(Cards[i].gameObject);
                }
            }
            Cards = newCards;
        }
        

		for (int i = 0; i < Cards.Length; i++)
		{

			// Reset clears the card's previous state before the new number and sprites are
			// applied.
			Cards[i].Reset();
        
            Cards[i].Loot = CreatePointsLoot(1);
            
			

			if (i < deckValues.Length)
			{
                Cards[i].Number = deckValues[i];
                   
				Cards[i].BackSprite = DeckSkin.CardBack;
				Cards[i].SetAppearance();
				// Skin sprites are indexed by Number - 2, so number 2 uses slot 0 and number 15
				// uses slot 13.
				Cards[i].FlippedSprite = DeckSkin.Cards[Cards[i].Number - 2];
				Cards[i].IconSprite = DeckSkin.Icons[Cards[i].Number - 2];
                // Sibling order is set to the array order here and set again after the shuffle.
                Cards[i].transform.SetSiblingIndex(i);
            }
            else if (i < deckValues.Length + ActiveBoostCount)
            {
                Cards[i].BackSprite = DeckSkin.CardBack;
                Cards[i].SetAppearance();
                // Boost cards carry fixed numbers for comparison: Bomb 8, Guardian 10,
                // BirdOfParadise 14. All share face sprite Boosts[3] and differ by icon.
                switch (Cards[i].Boost)
                {
                    case FlipCard.BoostType.Bomb:
                        Cards[i].Number = 8;
                        Cards[i].FlippedSprite = DeckSkin.Boosts[3];
                        Cards[i].IconSprite = DeckSkin.Boosts[0];
                        break;
                    case FlipCard.BoostType.Guardian:
                        Cards[i].Number = 10;
                        Cards[i].FlippedSprite = DeckSkin.Boosts[3];
                        Cards[i].IconSprite = DeckSkin.Boosts[1];
                        break;
                    case FlipCard.BoostType.BirdOfParadise:
                        Cards[i].Number = 14;
                        Cards[i].FlippedSprite = DeckSkin.Boosts[3];
                        Cards[i].IconSprite = DeckSkin.Boosts[2];
                        break;
                }
                Cards[i].transform.SetSiblingIndex(i);
            }
            else
            {
                Cards[i].BackSprite = DeckSkin.CardBack;
                Cards[i].SetAppearance();
                Cards[i].FlippedSprite = DeckSkin.Cards[Cards[i].Number - 2];
                Cards[i].IconSprite = DeckSkin.Icons[Cards[i].Number - 2];
                Cards[i].transform.SetSiblingIndex(i);
            }
		}

		

		// The shuffle runs last, so the deal order is random while each card keeps the number
		// given above.
		ShuffleCards();
	}
    
	public int DeckSize()
	{
		return Cards.Length;
	}

    /// <summary>
    /// Returns the eight pile bonuses in random order; there are three StaticPointsSmall and two
    /// CoinsSmall, so repeats are expected.
    /// </summary>
    public Pile.PileBonusType[] CreateRandomPileBonuseArray()
    {
        Pile.PileBonusType[] BonusArray =
        { 
            Pile.PileBonusType.ScoreX2,
            Pile.PileBonusType.ExtraCard,
            Pile.PileBonusType.CoinsSmall,
            Pile.PileBonusType.StaticPointsSmall,
            Pile.PileBonusType.StaticPointsSmall,
            Pile.PileBonusType.StaticPointsSmall,
            Pile.PileBonusType.StaticPointsBig,
            Pile.PileBonusType.CoinsSmall
        };

        // Fisher-Yates shuffle: Random.Range with ints excludes its upper bound, so each slot
        // swaps with itself or a later slot.
        for (int i = 0; i < BonusArray.Length; ++i)
        {
            Pile.PileBonusType temp = BonusArray[i];
            int randomIndex = Random.Range(i, BonusArray.Length);
            BonusArray[i] = BonusArray[randomIndex];
            BonusArray[randomIndex] = temp;
        }

        return BonusArray;
    }

    /// <summary>
    /// Deals the shuffled deck in order onto the piles and returns how many cards were used. Boost
    /// and Hardcore give pile n (from 0) n + 1 cards, 36 in all over eight piles; JumboDeck puts 8
    /// on each, 64 in all.
    /// </summary>
    public int CreatePiles(int totalPiles = 8)
	{
        Pile.PileBonusType[] BonusArray = CreateRandomPileBonuseArray();

        // Caps the count at eight, matching the eight bonuses in the shuffled array.
        if (totalPiles >= 9)
        {
            totalPiles = 8;
        }
        
		int i = 0;
        int numCardsInPile = 0;

        for (int pileIndex = 0; pileIndex < totalPiles; pileIndex++)
        {
            Piles[pileIndex].PileBonus = BonusArray[pileIndex];

            switch (GameControl.Instance.Mode)
            {
                case GameControl.GameMode.Boost:
                    numCardsInPile = pileIndex + 1;
                    break;

                case GameControl.GameMode.Hardcore:
                    numCardsInPile = pileIndex + 1;
                    break;

                case GameControl.GameMode.JumboDeck:
                    numCardsInPile = 8;
                    break;

            }

            for (int stackIndex = 0; stackIndex < numCardsInPile; ++stackIndex)
            {
                Cards[i].transform.SetParent(Piles[pileIndex].transform, true);
                Piles[pileIndex].AddCard(Cards[i]);
                // Counted before the move starts, so CardsDoneMoving stays false until this card's
                // MoveComplete arrives.
                _cardsMoving++;
                // The target slot is the card's position in the pile after AddCard, so it lands at
                // the top.
                Cards[i].MoveFlipCardTo(Cards[i].transform.parent, Piles[pileIndex].GetCount() - 1);

                i++;
            }
        }

		Debug.Log("Total Cards Dealt: " + i);

		return i;
	}

	/// <summary>
	/// Takes the card out of its pile's list when its parent is a pile, then moves it to the top of
	/// the discard pile.
	/// </summary>
	public void DiscardCard(FlipCard fcard)
	{
		Pile p = fcard.transform.parent.GetComponent<Pile>();
		if (p != null)
		{
			p.Cards.Remove(fcard);
		}

		fcard.transform.SetParent(Discard.transform, true);
		Discard.AddCard(fcard);
        _cardsMoving++;

        fcard.MoveFlipCardTo(fcard.transform.parent, Discard.GetCount() - 1);
	}
    
    /// <summary>
    /// Draws handSize cards starting at dealIndex and returns the next undealt index; with
    /// dealIndex 36 and size 7 it draws cards 36 to 42 and returns 43.
    /// </summary>
    public int CreateStartingHand(int handSize = 7, int dealIndex = 0)
    {
        Debug.Log("Game Arbiter - Creating Starting Hand");

        for (int i = dealIndex; i < Cards.Length; ++i)
        {
            // Matches DealIndex to the loop so DrawCard takes card i.
            DealIndex = i;

			DrawCard();

			handSize--;

			if (handSize <= 0)
            {
                dealIndex = i + 1;
                break;
            }
		}

        Hand.ClearSelected();

        return dealIndex;
    }
	
	/// <summary>
	/// Moves the next deck card to the hand and flips it face up. Does nothing but log when the
	/// deck is empty, though the deck count still refreshes.
	/// </summary>
	public void DrawCard()
	{
		if (DealIndex < Cards.Length)
		{
			Cards[DealIndex].transform.SetParent(Hand.transform, true);
			Hand.AddCard(Cards[DealIndex]);
			// FlipOverride lets OnClicked flip the card at once and is cleared straight after, so
			// later clicks are handled normally.
			Cards[DealIndex].FlipOverride = true;
			Cards[DealIndex].OnClicked();
			Cards[DealIndex].FlipOverride = false;
			_cardsMoving++;

			Cards[DealIndex].MoveFlipCardTo(Cards[DealIndex].transform.parent, Hand.GetCount() - 1);

			DealIndex++;

			Hand.ClearSelected();
		}
		else
		{
			Debug.Log("Deck is Empty, Can't Draw Anymore!");
		}

		RefreshDeckCountGUI();
	}

    /// <summary>
    /// Re-lays the hand and every pile after cards have left or arrived.
    /// </summary>
    public void OrganizePiles()
    {
        Hand.OrganizeStack();

        for (int i = 0; i < Piles.Length; i++)
        {
            Piles[i].OrganizeStack();
        }
    }

    /// <summary>
    /// Clears pile and dice selection highlights but leaves PileSelected and HandSelected set.
    /// </summary>
    public void ClearAllBoardPilesSelected()
    {
        for (int i = 0; i < Piles.Length; i++)
        {
            Piles[i].ClearSelected();
        }

        Die.Selected = false;
    }

	public Pile GetPile(int index)
	{
		return Piles[index];
	}

	/// <summary>
	/// Fisher-Yates shuffle of Cards, then sibling order is matched to the new order so the card
	/// objects follow deal order.
	/// </summary>
	public void ShuffleCards()
	{
		for (int i = 0; i < Cards.Length; ++i)
		{
			FlipCard temp = Cards[i];
			int randomIndex = Random.Range(i, Cards.Length);
			Cards[i] = Cards[randomIndex];
			Cards[randomIndex] = temp;
		}

		for (int i = 0; i < Cards.Length; i++)
		{
			Cards[i].transform.SetSiblingIndex(i);
		}

	}

	public void SetCardLoot()
	{
		List<Loot> lootList = new List<Loot>(Cards.Length);
        lootList.Add(StrBonusSmall(1));

		// The reveal count is capped at 18, the same cap as FlipsRemaining.
		if (_revealTypeCount > 18)
		{
			_revealTypeCount = 18;
		}
	}

    /// <summary>
    /// Starts the comparison once both a hand card and a pile card or the dice are selected;
    /// otherwise it updates the banner and returns false. It does nothing outside WaitingForPlayer.
    /// </summary>
    public bool CompareReady()
    {
        if (GameManager.Instance.State == GameManager.GameState.WaitingForPlayer)
        {
            if (HandSelected != null && PileSelected != null)
            {
                BeginComparePhase();
                return true;
            }

            SetCardInfoHelperText();
        }

        return false;
    }

    /// <summary>
    /// The banner describes the hand card first, then the selected pile card or dice, then the
    /// tutorial prompt; with nothing selected it clears unless clearOverride is true, which keeps
    /// the demon banner set at setup.
    /// </summary>
    public void SetCardInfoHelperText(bool clearOverride = false)
    {
        if (HandSelected != null)
        {
            SetBannerToCardDescription(HandSelected.GetComponent<FlipCard>());
        }
        else if (PileSelected != null)
        {
            if (PileSelected.GetComponent<Dice>() != null)
            {
                ChangeBannerText(I2.Loc.ScriptLocalization.Get("Dice Description"));
            }
            else
            {
                SetBannerToCardDescription(PileSelected.GetComponent<FlipCard>());
            }
        }
        else if (GameControl.Instance.Tutorial)
        {
            ChangeBannerText(I2.Loc.ScriptLocalization.Get("Choose A Card Description"));
        }
        else if (clearOverride == false)
        {
            ChangeBannerText(string.Empty);
        }
    }

    /// <summary>
    /// Only face-up cards are described. Standard cards show an optional name in the accent colour;
    /// boost cards show the boost name in the special colour with their number.
    /// </summary>
    public void SetBannerToCardDescription(FlipCard fc)
    {
        if (fc.IsFlipped == true)
        {
            if (fc.Boost == FlipCard.BoostType.None)
            {
                string cardName = GameControl.Instance.GetStandardCardName(fc.Number);
                if (cardName != string.Empty)
                {
                    cardName += ": ";
                }
                
                ChangeBannerText("<color=#" + ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.UIAccentColor) + ">" + cardName + "</color>" + GameControl.Instance.GetStandardCardDescription(fc.Number));
            }
            else
            {
                ChangeBannerText("<color=#" + ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.CardSpecialColor) + ">" + GameControl.Instance.GetBoostCardName(fc.Boost) + "</color> (" + fc.Number + "): " + GameControl.Instance.GetBoostCardDescription(fc.Boost));
            }
        }
        else
        {
            ChangeBannerText(string.Empty);
        }

    }

    /// <summary>
    /// The state switches to Comparing before the coroutine starts, so CompareReady and the
    /// handlers gated on other states ignore input meanwhile.
    /// </summary>
    public void BeginComparePhase()
    {
        GameManager.Instance.State = GameManager.GameState.Comparing;
        StartCoroutine(DoComparePhase());
    }
    
    /// <summary>
    /// Runs one comparison. A card pile is flipped and compared; the dice instead reveals two piles
    /// and discards the hand card. Then one of three outcomes follows: a loss ends the turn, a win
    /// on a pile's last card finishes the pile, and any other win opens the push-or-stop choice.
    /// </summary>
    private IEnumerator DoComparePhase()
    {
        
		ChangeBannerText(string.Empty);

		bool isDicePile = false;

        //Reveal the Card
        bool isWinner = false;
        bool pileComplete = false;

        if (PileSelected)
        {
            if (PileSelected.GetComponent<FlipCard>() != null)
            {
                PileSelected.GetComponent<FlipCard>().OnClicked();
                yield return new WaitForSeconds(0.5f);

				
			}
            else if (PileSelected.GetComponent<Dice>() != null)
			{
				isDicePile = true;


            }
        }


        // A roll of n reveals the nth pile still in play, counted from 1; the pulse sweep runs
        // first to show which one.
        if (isDicePile)
        {
            GameManager.Instance.DiceRolled++;
            DiceText.text = I2.Loc.ScriptLocalization.Get("Rolling");
            DiceText.GetComponent<Scaler>().Pulse();


            PileSelected.GetComponent<Dice>().OnClicked();

            yield return new WaitForSeconds(.2f);

            RollDiceAnnounce();

            int revealIndex = PileSelected.GetComponent<Dice>().Number - 1;
            yield return new WaitForSeconds(0.28f);

            yield return StartCoroutine(DoBubbleToIndex(revealIndex));
            
            yield return new WaitForSeconds(0.2f);
            ChangeBannerText(string.Empty);

            DoRevealSpecificPileIndex(revealIndex);
            while (!CardsDoneMoving())
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

			// The dice is rolled a second time, so one dice turn reveals two piles.
			PileSelected = Die.gameObject;
			PileSelected.GetComponent<Dice>().OnClicked();

			yield return new WaitForSeconds(0.2f);
			RollDiceAnnounce();
			revealIndex = PileSelected.GetComponent<Dice>().Number - 1;
			yield return new WaitForSeconds(0.28f);
			yield return StartCoroutine(DoBubbleToIndex(revealIndex));
			yield return new WaitForSeconds(0.2f);
			ChangeBannerText(string.Empty);

			DoRevealSpecificPileIndex(revealIndex);

			yield return new WaitForSeconds(0.5f);

            // Using the dice costs the selected hand card.
            if (HandSelected && HandSelected.GetComponent<FlipCard>() != null)
            {
                DiscardCard(HandSelected.GetComponent<FlipCard>());
            }

            ClearAllBoardPilesSelected();


            DiceText.text = I2.Loc.ScriptLocalization.Get("Scout Label");
			DiceText.GetComponent<Scaler>().Pulse();

			Die.LastRoll = -1;
            
        }
        else
        {
            // The card compared is the pile's top card; a count of 1 or less means this was the
            // pile's last card.
            isWinner = CompareSelectedCardNumbers();
            if (PileSelected.transform.parent.GetComponent<Pile>().GetCount() <= 1)
            {
				pileComplete = true;
            }
        }

        

        //IF LOSS
        if (isWinner == false)
        {
            //Visual
            if (PileSelected != null)
            {
                PileSelected.gameObject.GetComponent<Image>().color = new Color(0.94f, 0.88f, 0.88f, 1);
				PileSelected.transform.parent.GetComponent<Pile>().ChangeIcon("icons/exit_icon");
                PileSelected.transform.Find("CenterText").GetComponent<Outline>().effectColor = new Color(0.94f, 0.88f, 0.88f, 1);
            }

            //Delay before hiding those Push/Stop options
            yield return new WaitForSeconds(0.65f);

            //reveal the type if it's the last card of the pile
            if (!isDicePile && PileSelected.transform.parent.GetComponent<Pile>().GetCount() <= 1)
            {
                // A missed last card still reveals the pile's bonus type, and the pile is marked
                // missed.
                PileSelected.transform.parent.GetComponent<Pile>().RevealBonusType(false);
                PileSelected.transform.parent.GetComponent<Pile>().MarkMissed();
            }

            TogglePushAndCashInPanel(false);
            
            

            //Discard the Played (Selected) Cards
            DiscardAndClear();

            // Held points are zeroed before CashInPoints, so a loss banks no points, but
            // CashInPoints still adds one card captured because RunLength is now 0.
            PointsInHolding = 0;
            BonusStaticPointsInHolding = 0;
            RunLength = 0;

            CashInPoints();
            
            while (!CardsDoneMoving())
            {
                yield return null;
            }

            // Piles are re-laid only after every discard move has ended.
            OrganizePiles();
            yield return new WaitForSeconds(.05f);

            //Begin Next Turn
            BeginPlayerTurn();
        }
        else if (pileComplete)
        {
            Debug.Log("Pile is complete!");
            // Finishing a pile earns one extra held point and raises Chain before the payout is
            // computed, so the finished pile already pays at the higher multiplier.
            PointsInHolding++;
            Chain++;

            HandleSpecialBonusPointsCheck();

            // The banner and win sound are used only when DoPileComplete returns false.
            if (PileSelected.transform.parent.GetComponent<Pile>().DoPileComplete() == false)

            {
                ChangeBannerText(I2.Loc.ScriptLocalization.Get("Pile Complete") + " " + GetPointsEarnedString(), true);

                if (RunLength >= 4)
                {
                    SoundEffectsController.Play(SoundType.Win2, 1, 1);
                }
                else
                {
                    SoundEffectsController.Play(SoundType.Win, 1, 1);
                }
            }
            
            RefreshPointsInHoldingGUI(false);
            TogglePushAndCashInPanel(false);


            DiscardAndClear();
            CashInPoints();

            while (!CardsDoneMoving())
            {
                yield return null;
            }

            OrganizePiles();

            yield return new WaitForSeconds(.5f);

            // Finishing a pile draws one replacement card into the hand before the next turn.
            DrawCard();

            while (!CardsDoneMoving())
            {
                yield return null;
            }

            OrganizePiles();

            BeginPlayerTurn();
        }
        else
		{
            SoundEffectsController.PlayRunScaleSound(RunLength);
            EnterDecisionPhase();
        }

        // Once the tutorial is done and four or fewer cards remain in hand, tip 5 is shown one
        // time and its flag saved so it is not shown again.
        if (GameControl.Instance.TutorialCompleted && GameManager.Instance.TutorialStage >= GameManager.Instance.TutorialStageMessages.Length && 
            Hand.Cards.Count <= 4 && GameControl.Instance.TipsCompleted[4] == false)
        {
            GameManager.Instance.ShowTipMessage(5);
            GameManager.Instance.SaveTipCompleted(4);
            
        }

    }

    /// <summary>
    /// A Guardian hand card adds two to Chain on top of any pile-complete increase; it is checked
    /// whenever points are cashed in after a win.
    /// </summary>
    public void HandleSpecialBonusPointsCheck()
    {
        if (HandSelected && HandSelected.GetComponent<FlipCard>().Boost == FlipCard.BoostType.Guardian)
        {
            Chain += 2;
        }
    }

    private void TogglePushAndCashInPanel(bool value)
    {
        if (value == true)
        {
            // The cash-in button text is refreshed before the panel is shown, so it lists the
            // payout including the one point CashIn will add.
            PushAndCashInPanel.transform.Find("CashInButton").Find("PtsText").GetComponent<Text>().text = string.Format(I2.Loc.ScriptLocalization.Get("pts"), GetPointsPayoutIfCashedInNow());
            PushAndCashInPanel.transform.Find("CashInButton").Find("PtsText").GetComponent<Scaler>().Pulse();
        }

        if (PushAndCashInPanel)
        {
            PushAndCashInPanel.SetActive(value);
        }
    }
    
    /// <summary>
    /// Payout = ((Chain × (future + PointsInHolding)) × RunLength + BonusStaticPointsInHolding) ×
    /// multiplier, where future is 1 when withFuturePts is true. With Chain 3, two held points,
    /// RunLength 2 and no static bonus: 18 with the future point, 12 without. A RunLength of 0
    /// removes all but the static bonus.
    /// </summary>
    public int GetPointsPayoutIfCashedInNow(bool withFuturePts = true, bool with2XMultiplier = false)
    {
        int futurePointsFactor = 1;
        int multipier = 1;

        if (withFuturePts == false)
        {
            futurePointsFactor = 0;
        }

        if (with2XMultiplier == true)
        {
            multipier = 2;
        }

        return (((Chain * (futurePointsFactor + PointsInHolding)) * RunLength) + BonusStaticPointsInHolding) * multipier;
    }
    



    /// <summary>
    /// Clears the board selection only while waiting for the player, and refreshes the banner only
    /// when a pile card or the dice had been selected.
    /// </summary>
    public void ClearBoardSelected()
    {
        if (GameManager.Instance.State == GameManager.GameState.WaitingForPlayer)
        {
            bool ischanging = false;

            if(PileSelected != null)
            {
                ischanging = true;
            }

            for (int i = 0; i < Piles.Length; i++)
            {
                Piles[i].ClearSelected();
            }

            Die.Selected = false;
            PileSelected = null;

            if (ischanging == true)
            {
               SetCardInfoHelperText(false);
            }
        }
    }


	public void SelectFirstHandCard()
	{
		// Clicking the first hand card selects it in the same way a player tap would.
		if (GameManager.Instance.State == GameManager.GameState.WaitingForPlayer && Hand.Cards[0])
		{
			Hand.Cards[0].OnClicked();
		}
	}

    /// <summary>
    /// Discards the played hand card and pile card when each is a FlipCard; the dice is never
    /// discarded. Then every selection is cleared.
    /// </summary>
    public void DiscardAndClear()
    {

        if (HandSelected && HandSelected.GetComponent<FlipCard>() != null)
        {
            DiscardCard(HandSelected.GetComponent<FlipCard>());
        }

        if (PileSelected && PileSelected.GetComponent<FlipCard>() != null)
        {
            DiscardCard(PileSelected.GetComponent<FlipCard>());
        }   

        Hand.ClearSelected();

        for (int i = 0; i < Piles.Length; i++)
        {
            Piles[i].ClearSelected();
        }

        Die.Selected = false;
        PileSelected = null;
    }

	/// <summary>
	/// Banks the held points without the future point, adds the run plus one to the cards captured,
	/// passes the run length to the platform, then zeroes all holdings. For example, RunLength 3
	/// adds 4 captured cards.
	/// </summary>
	private void CashInPoints()
	{
		TotalCardsCaptured += RunLength + 1;

        AddPoints(GetPointsPayoutIfCashedInNow(false));

		if (Platform.Instance)
		{
			Platform.Instance.RunLength = RunLength;
		}

        PointsInHolding = 0;
        BonusStaticPointsInHolding = 0;
        RunLength = 0;
	}

	/// <summary>
	/// Shows the amount CashInPoints will add, so callers raise PointsInHolding first when the
	/// extra point should count.
	/// </summary>
	public string GetPointsEarnedString(bool with2XMultiplier = false)
	{
		return "+" + string.Format(I2.Loc.ScriptLocalization.Get("pts"), GetPointsPayoutIfCashedInNow(false, with2XMultiplier));
	}

	/// <summary>
	/// Cash-in is accepted only in the PushOrStop state, so repeated taps after the state changes
	/// do nothing.
	/// </summary>
	public void EndTurnAndCashInHandler()
	{
		if (GameManager.Instance.State == GameManager.GameState.PushOrStop)
		{
			StartCoroutine(DoEndTurnAndCashIn());
		}
	}

	private IEnumerator DoEndTurnAndCashIn()
	{
		TogglePushAndCashInPanel(false);

        if (RunLength >= 4)
        {
            SoundEffectsController.Play(SoundType.Win2, 1, 1);
        }
        else
        {
            SoundEffectsController.Play(SoundType.Win, 1, 1);
        }

        // The Guardian bonus is applied before cashing in, so the added Chain multiplies this
        // payout.
        HandleSpecialBonusPointsCheck();

		DiscardAndClear();
		// This is the extra point the panel preview counts as future, so the banked amount matches
		// the cash-in button.
		PointsInHolding++;
		ChangeBannerText(GetPointsEarnedString(), true);

		CashInPoints();

		while (!CardsDoneMoving())
		{
			yield return null;
		}

		OrganizePiles();

		// After cashing in, one card is drawn to refill the hand, and the next turn starts once
		// all moves finish.
		DrawCard();

		while (!CardsDoneMoving())
		{
			yield return null;
		}

		OrganizePiles();

		BeginPlayerTurn();
	}


	/// <summary>
	/// Pushing on discards the beaten pile card, selects the next top card of the same pile and
	/// compares again with the same hand card, keeping RunLength and the held points.
	/// </summary>
	public void DoNextComparisonHandler()
	{
		if (GameManager.Instance.State == GameManager.GameState.PushOrStop)
		{
			//Discard previous pile card
			Pile p = PileSelected.transform.parent.GetComponent<Pile>();

			if (PileSelected && PileSelected.GetComponent<FlipCard>() != null)
			{
				DiscardCard(PileSelected.GetComponent<FlipCard>());
			}


			// clear card selection
			for (int i = 0; i < Piles.Length; i++)
			{
				Piles[i].ClearSelected();
			}

			Die.Selected = false;
			PileSelected = null;


			p.GetTopCard().OnSelected();

			BeginComparePhase();
		}
	}

	/// <summary>
	/// Switches to PushOrStop after a win that leaves cards in the pile, tints and pulses the
	/// beaten card, and shows the panel with a copy of the hand card in play.
	/// </summary>
	private void EnterDecisionPhase()
	{
        
		if (GameManager.Instance.StartedAsTutorialGame)
        {
            ChangeBannerText(I2.Loc.ScriptLocalization.Get("You Win! Long"));
        }
        else
        {
            ChangeBannerText(I2.Loc.ScriptLocalization.Get("You Win!"));
        }
		
		GameManager.Instance.State = GameManager.GameState.PushOrStop;

        if (PileSelected != null)
        {
            PileSelected.gameObject.GetComponent<Image>().color = new Color(0.9f, 0.94f, 0.94f, 1);
            PileSelected.transform.Find("CenterText").GetComponent<Outline>().effectColor = new Color(0.8f, 0.94f, 0.94f, 1);
            PileSelected.GetComponent<Scaler>().MaxScale = 1.06f;
            PileSelected.GetComponent<Scaler>().PulseDuration = 0.2f;
            PileSelected.GetComponent<Scaler>().Pulse();
        }
       

        TogglePushAndCashInPanel(true);

        // The preview takes its boost, number and sprites from the hand card, and its face sprite
        // is set on the Image straight away.
        if (_pushCard != null && HandSelected != null)
        {
            _pushCard.Boost = HandSelected.GetComponent<FlipCard>().Boost;
            _pushCard.Number = HandSelected.GetComponent<FlipCard>().Number;
            _pushCard.FlippedSprite = HandSelected.GetComponent<FlipCard>().FlippedSprite;
            _pushCard.gameObject.GetComponent<Image>().sprite = _pushCard.FlippedSprite;
            // The preview's rotation matches the hand card so the two look alike.
            _pushCard.IconSprite = HandSelected.GetComponent<FlipCard>().IconSprite;
            _pushCard.SetAppearance();

            _pushCard.transform.rotation = HandSelected.transform.rotation;
            _pushCard.UpdateSelectedAppearance(true);

            _pushCard.GetComponent<Scaler>().Pulse();

        }
    }
    
    private void RollDiceAnnounce()
    {
        ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("Roll Result"), PileSelected.GetComponent<Dice>().Number));
    }

    /// <summary>
    /// A win returns true after raising RunLength. A 2 against a 14 wins with a 20-point static
    /// bonus; otherwise the hand card must be strictly higher, so equal numbers lose.
    /// </summary>
    private bool CompareSelectedCardNumbers()
    {
        //check for if a 2 is scouted, if so, special reverse bonus. 
        if (HandSelected.GetComponent<FlipCard>().Number == 2 && PileSelected.GetComponent<FlipCard>().Number == 14)
        {
            RunLength++;
            GameManager.Instance.ScoutedAce = true;
            AddBonusStaticPointsInHolding(20);
            SoundEffectsController.Play(SoundType.Win, 1, 1);
            return true;
            
        }
        else if (HandSelected.GetComponent<FlipCard>().Number > PileSelected.GetComponent<FlipCard>().Number)
        {
            RunLength++;
            AddPointsInHolding(1);

            // A BirdOfParadise win turns the pile's bonus into ScoreX2 and shows it.
            if (HandSelected.GetComponent<FlipCard>().Boost == FlipCard.BoostType.BirdOfParadise)
            {
                PileSelected.transform.parent.GetComponent<Pile>().PileBonus = Pile.PileBonusType.ScoreX2;
                PileSelected.transform.parent.GetComponent<Pile>().RevealBonusType(false);
            }

			// A Bomb win reveals one pile per pile index; PileSelected is saved around the loop
			// and restored afterwards.
			if (HandSelected.GetComponent<FlipCard>().Boost == FlipCard.BoostType.Bomb)
			{
				GameObject temp = PileSelected;
				for (int i = 0; i < Piles.Length; i++)
				{
					DoRevealSpecificPileIndex(i);
				}
				PileSelected = temp;

			}


			return true;
        }
        else
        {
            // On a loss the GUI camera shakes and the lose sound plays at a slightly random pitch.
            GUICameraShake.Shake(cameraShakeIntensity, 1.0f);
            SoundEffectsController.Play(SoundType.Lose, Random.Range(0.95f, 1.05f), 1);
            ChangeBannerText(I2.Loc.ScriptLocalization.Get("You Lose"), true);
            return false;
        }     
    }

	private Coroutine _bannerShutoffCoroutine;
	/// <summary>
	/// Shows the text and pulses it; any pending clear is cancelled so an older timer cannot wipe
	/// the new text, and a fresh 5 s clear starts only when asked.
	/// </summary>
	public void ChangeBannerText(string txt, bool withDelayTurnOff = false)
    {
        InfoText.text = txt;
        InfoText.GetComponent<Scaler>().Pulse();

        if (_bannerShutoffCoroutine != null)
        {
            StopCoroutine(_bannerShutoffCoroutine);
            _bannerShutoffCoroutine = null;
        }

		if (withDelayTurnOff)
		{
			_bannerShutoffCoroutine = StartCoroutine(DoTurnOffBannerText());
		}
    }

	/// <summary>
	/// Clears the banner text after the delay, 5 s by default.
	/// </summary>
	private IEnumerator DoTurnOffBannerText(float delayTime = 5f)
	{
		yield return new WaitForSeconds(delayTime);
        InfoText.text = string.Empty;
    }


    #endregion



    /// <summary>
    /// Every card is reset each time the board is enabled, and the board background is set to
    /// white.
    /// </summary>
    private void OnEnable()
    {
        GameObject.Find("FlipBoard").transform.GetComponent<Image>().color = Color.white;

        for (int i = 0; i < Cards.Length; i++)
        {
            Cards[i].Reset();
        }

    }

    /// <summary>
    /// Money is unblocked whenever the board is disabled.
    /// </summary>
    private void OnDisable()
    {
        BlockMoney = false;
    }



    #region LootBonusCreators
    /// <summary>
    /// Each card's loot is a points loot; PopulateDeck gives every card one worth 1.
    /// </summary>
    private Loot CreatePointsLoot(int value)
	{
		return LootFactory.Create(StatBonusType.Points, value );
	}

	private Loot StrBonusSmall(int value)
    {
        int bonusValue = value;

        return LootFactory.Create(StatBonusType.Strength, bonusValue);
    }

    /// <summary>
    /// Base bonus 3, raised to 4 for a parent strength of 40 to 99 and to 5 for 100 or more.
    /// </summary>
    private Loot StrBonusMedium(int parent1Str)
    {
        int bonusValue = 3;
        if (parent1Str >= 40 && parent1Str < 100)
        { bonusValue++; }
        else if (parent1Str >= 100)
        { bonusValue += 2; }
        return LootFactory.Create(StatBonusType.Strength, bonusValue);
    }

    /// <summary>
    /// Base bonus 7, raised to 9 for a parent strength of 40 to 99 and to 11 for 100 or more.
    /// </summary>
    private Loot StrBonusLarge(int parent1Str)
    {
        int bonusValue = 7;
        if (parent1Str >= 40 && parent1Str < 100)
        { bonusValue +=2; }
        else if (parent1Str >= 100)
        { bonusValue += 4; }
        return LootFactory.Create(StatBonusType.Strength, bonusValue);
    }

    private Loot MoneyBonusSmall()
    {
        return LootFactory.Create(StatBonusType.Money, 200);
    }

    private Loot MoneyBonusMedium()
    {
        return LootFactory.Create(StatBonusType.Money, 600);
    }
    private Loot MoneyBonusLarge()
    {
        return LootFactory.Create(StatBonusType.Money, 1200);
    }

    private Loot LifeBonusSmall()
    {
        int bonusValue = 1;
        return LootFactory.Create(StatBonusType.Lifespan, bonusValue);
    }

    private Loot LifeBonusMedium()
    {
        int bonusValue = 5;
        return LootFactory.Create(StatBonusType.Lifespan, bonusValue);
    }
    private Loot LifeBonusLarge()
    {
        int bonusValue = 10;
        return LootFactory.Create(StatBonusType.Lifespan, bonusValue);
    }

    private Loot DmgBonusSmall()
    {
        return LootFactory.Create(StatBonusType.Damage, 1);
    }

    private Loot DmgBonusLarge()
    {
        return LootFactory.Create(StatBonusType.Damage, 2);
    }

    /// <summary>
    /// Always returns the small lifespan bonus.
    /// </summary>
    public Loot GetBasicCardLoot()
    {
        Loot tempLoot = null;

            tempLoot = LifeBonusSmall();

        return tempLoot;
    }

    #endregion

    /// <summary>
    /// Starts auto-flip only when none is running; DoAutoFlip clears the handle when done.
    /// </summary>
    public void OnAutoFlipClicked()
	{
		if (_autoFlipCoroutine == null)
		{
			_autoFlipCoroutine = StartCoroutine(DoAutoFlip());
		}
	}

	/// <summary>
	/// Locks every card, then flips random face-down cards one every 0.1 s. Each flip lowers
	/// FlipsRemaining through OnFlipStarted, which ends the loop when it reaches zero.
	/// </summary>
	private IEnumerator DoAutoFlip()
	{
		for (int i = 0; i < Cards.Length; i++)
		{
			Cards[i].Interactable = false;
		}

		List<FlipCard> UnflippedCards = new List<FlipCard>();
		for (int i = 0; i < Cards.Length; i++)
		{
			if (Cards[i].IsFlipped == false)
			{
				UnflippedCards.Add(Cards[i]);
			}
		}

		while (FlipsRemaining > 0)
		{
			yield return new WaitForSeconds(0.1f);
			int randomIndex = Random.Range(0, UnflippedCards.Count);
			FlipCard randomCard = UnflippedCards[randomIndex];
			// Taking the card out of the list keeps it from being picked twice.
			UnflippedCards.RemoveAt(randomIndex);
			randomCard.OnClicked();
		}

		_autoFlipCoroutine = null;

		
	}

	/// <summary>
	/// Flips the top cards of revealCount random face-down piles. A demon card (number above 14)
	/// awards DemonClearPts and does not use up a reveal, so another pile is flipped in its place.
	/// Returns whether any demon turned up.
	/// </summary>
	public bool DoAllRevealType(int revealCount = 1)
	{
		bool wasDemonRevealed = false;
		_revealTypeCount = revealCount;
		if (_revealTypeCount > 0)
		{
			int typesToReveal = _revealTypeCount;

			List<Pile> UnrevealedPiles = new List<Pile>();
			for (int i = 0; i < Piles.Length; i++)
			{
				// Piles are chosen by whether their top card is face down, so a pile already
				// revealed is skipped.
				if (Piles[i].GetTopCard().IsFlipped == false)
				{
					UnrevealedPiles.Add(Piles[i]);
				}
			}

			while (typesToReveal > 0)
			{
				int randomIndex = Random.Range(0, UnrevealedPiles.Count);
				FlipCard randomCard = UnrevealedPiles[randomIndex].GetTopCard();

				randomCard.FlipOverride = true;
				randomCard.OnClicked();
				randomCard.FlipOverride = false;

                if (randomCard.Number > 14)
                {
                    GameManager.Instance.ScoutedDemon = true;

                    AddPoints(GameManager.Instance.DemonClearPts);
                    wasDemonRevealed = true;

					GameManager.Instance.HudCalloutHost.ShowBigBonusFeedback(UnrevealedPiles[randomIndex].transform, Color.white, "icons/diablo-skull-golden");
					bool waitingPileBonusFix = false;
                    // A demon that was the pile's last card finishes the pile: Chain rises and
                    // held points are banked.
                    if (UnrevealedPiles[randomIndex].GetCount() <= 1)
                    {
                        Chain++;
						// When finishing grants the ExtraCard bonus, the demon card is left where
						// it is rather than discarded.
						waitingPileBonusFix = UnrevealedPiles[randomIndex].DoPileComplete() && UnrevealedPiles[randomIndex].PileBonus == Pile.PileBonusType.ExtraCard;

						RefreshPointsInHoldingGUI(false);
						CashInPoints();
                        
                    }

					RefreshGUI();

					if (waitingPileBonusFix == false)
					{
						DiscardCard(randomCard);
					}

                }
                else
                {
                    typesToReveal--;
                }

                // Each pile is removed after its reveal, so no pile is flipped twice in one call.
                UnrevealedPiles.RemoveAt(randomIndex);
				
			}
			
			ClearAllBoardPilesSelected();
			
		}

		if(wasDemonRevealed == true)
		{
            GameManager.Instance.GameBoard.ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("Demon Scouted"), ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.CoinColor), GameManager.Instance.DemonClearPts));
        }

		return wasDemonRevealed;
		
	}

    /// <summary>
    /// Pulses the top cards of the piles still in play before the target index, one every 0.04 s,
    /// as a sweep toward the pile the dice picked. The index is clamped to the last pile still in
    /// play, and an index of 0 pulses nothing.
    /// </summary>
    private IEnumerator DoBubbleToIndex(int index)
    {
        List<Pile> AllPiles = new List<Pile>();
        for (int i = 0; i < Piles.Length; i++)
        {
            if (Piles[i].IsPileComplete() == false)
            {
                AllPiles.Add(Piles[i]);
            }
        }

        if (index >= AllPiles.Count)
        {
            index = AllPiles.Count - 1;
        }

        if (index > 0)
        {

			for (int i = 0; i < index; i++)
            {
				if (AllPiles[i] != null)
                {
                    FlipCard randomCard = AllPiles[i].GetTopCard();

                    if (randomCard)
                    {
                        randomCard.GetComponent<Scaler>().Pulse();
                    }

					yield return new WaitForSeconds(0.04f);
				}
			}

		}
	}

    /// <summary>
    /// Reveals the bonus type and top card of the pile at index among the piles not yet complete. A
    /// demon top card does not end the loop: that pile is removed and the next pile to shift into
    /// the same index is revealed. The index is clamped to the last pile, and if none remain the
    /// loop ends.
    /// </summary>
    public void DoRevealSpecificPileIndex(int index)
	{
		_revealTypeCount = 1;
		if (_revealTypeCount > 0)
		{
			int typesToReveal = _revealTypeCount;

			List<Pile> UnrevealedPiles = new List<Pile>();
			for (int i = 0; i < Piles.Length; i++)
			{
				if (Piles[i].IsPileComplete() == false)
				{
					UnrevealedPiles.Add(Piles[i]);
				}
			}

			while (typesToReveal > 0)
			{
			    // With three piles left and index 5, index becomes 2, the last pile.
			    if (index >= UnrevealedPiles.Count)
				{
					index = UnrevealedPiles.Count - 1;
				}
                if (index >= 0 && UnrevealedPiles[index] != null)
                {
					UnrevealedPiles[index].RevealBonusType(false);
					FlipCard targetCard = UnrevealedPiles[index].GetTopCard();

					targetCard.FlipOverride = true;
					targetCard.OnClicked();
					targetCard.FlipOverride = false;
                    

					if (targetCard.Number > 14)
					{
						GameManager.Instance.ScoutedDemon = true;

                        AddPoints(GameManager.Instance.DemonClearPts);

                        GameManager.Instance.HudCalloutHost.ShowBigBonusFeedback(UnrevealedPiles[index].transform, Color.white, "icons/diablo-skull-golden");
                        GameManager.Instance.GameBoard.ChangeBannerText(string.Format(I2.Loc.ScriptLocalization.Get("Demon Scouted"), ColorUtility.ToHtmlStringRGBA(ThemeManager.Instance.CoinColor), GameManager.Instance.DemonClearPts));

						bool waitingPileBonusFix = false;
                       
						// A demon that was the last card in its pile finishes the pile: Chain
						// rises and held points are banked; with an ExtraCard bonus the demon card
						// is not discarded.
						if (UnrevealedPiles[index].GetCount() <= 1)
						{
							Chain++;
							if (UnrevealedPiles[index].DoPileComplete() && UnrevealedPiles[index].PileBonus == Pile.PileBonusType.ExtraCard)
							{
								waitingPileBonusFix = true;

							}

							RefreshPointsInHoldingGUI(false);
							CashInPoints();
						}

						if (waitingPileBonusFix == false)
						{
							DiscardCard(targetCard);
						}


					}
                    else
                    {
						typesToReveal--;
					}
                    
                    UnrevealedPiles.RemoveAt(index);
				}
				else
				{
					typesToReveal--;
				}
			}
		}
	}


    /// <summary>
    /// Each flip uses one flip; when none remain, every card is made non-interactive.
    /// </summary>
    void OnFlipStarted(FlipCard card)
    {
        FlipsRemaining--;
        _cardsFlipping++;

        if (FlipsRemaining == 0)
        {
            for (int i = 0; i < Cards.Length; i++)
            {
                Cards[i].Interactable = false;
            }
        }
    }

    void OnFlipComplete(FlipCard card)
    {
        _cardsFlipping--;
    }

    void OnRollStarted(Dice d)
    {

    }

    void OnRollComplete(Dice d)
    {

    }

    /// <summary>
    /// A type reveal counts as a card in motion until its Complete event arrives; the reveal
    /// coroutine is run by this component.
    /// </summary>
    void OnRevealTypeStarted(FlipCard card)
    {
        _cardsFlipping++;
        StartCoroutine(card.DoRevealType());

    }

    void OnRevealTypeComplete(FlipCard card)
    {
        _cardsFlipping--;
    }

    /// <summary>
    /// When the last callout move ends, the game pauses for a short beat.
    /// </summary>
    void OnCalloutMoveComplete(FlipCard card)
    {
        _calloutsMoving--;
        if (_calloutsMoving == 0)
        {
			StartCoroutine(DeliverPendingTraits());
        }
    }

    void OnMoveComplete(FlipCard card)
    {
        _cardsMoving--;
    }


    /// <summary>
    /// Stops game time for one real second, which WaitForSecondsRealtime still counts while
    /// timeScale is 0, then restores it and closes the sliding panel.
    /// </summary>
    private IEnumerator DeliverPendingTraits()
    {
        Time.timeScale = 0.0f;

		yield return new WaitForSecondsRealtime(1.0f);

		Time.timeScale = 1.0f;
		this.SlidingPanel.Open = false;
	}

	/// <summary>
	/// Sends one gameComplete event with the mode, score, cards captured, coins and end state; the
	/// pileBonusPoints field carries the Chain value, and totalGamesPlayed is read after the caller
	/// has already raised it.
	/// </summary>
	public void TrackAnalyticsGameEnd(int pts, int chain, int cardsCaptured, int coinsEarnedThisGame)
	{

		var eventName = "gameComplete";
		var eventData = new Dictionary<string, object>();


		//MODE
		eventData.Add("mode", GameControl.Instance.Mode.ToString());

		 //SCORE
		eventData.Add("score", pts);
        
		 //CARDS CAPTURED
		eventData.Add("capturedCards", cardsCaptured);
        
		 //COINS EARNED
		eventData.Add("coinsEarned", coinsEarnedThisGame);
        
		 //PILE BONUS POINTS                                       
		eventData.Add("pileBonusPoints", chain);

		 //HOW DID THE GAME END VIA GAME MANAGER.STATE
		eventData.Add("endType", GameManager.Instance.State.ToString());

		//TOTAL GAMES PLAYED
		eventData.Add("totalGamesPlayed", GameManager.Instance.TotalGamesCompleted);


		UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);

	}

}
