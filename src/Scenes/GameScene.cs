using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// The game scene (build index 1), built in code: the GameManager, then the "HUDCanvas" with the board
/// (8 piles, the die, 90 cards), the hand and discard piles, the HUD texts and panels. The persistent managers
/// come from the Menu.
/// </summary>
public static class GameScene
{
    public const int CardCount = 90;

    public static void Build()
    {
        CamerasAndEventSystem();
        GameObject guiCamera = new GameObject("GUI Camera", typeof(Camera), typeof(CameraShake));
        BackgroundNode();

        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("EventView");

        GameObject hudObject = Node("HUDCanvas", null, typeof(Canvas), typeof(CanvasScaler));
        hudObject.GetComponent<Canvas>().worldCamera = guiCamera.GetComponent<Camera>();
        Transform hud = hudObject.transform;

        GameArbiter board = BuildBoard(hud);
        manager.GameBoard = board;
        board.GUICameraShake = guiCamera.GetComponent<CameraShake>();

        board.Hand = PileNode("Hand", hud, new Vector2(-300, -350), "Hand");
        board.Hand.HorizontalStack = true;
        board.Hand.xOffset = 110;
        board.Discard = PileNode("Discard", hud, new Vector2(800, -350), "Untagged");

        board.InfoText = Label("InfoText", hud, "", typeof(Scaler));
        board.PointsText = Label("PointsText", hud, "", typeof(Scaler));
        board.BestPointsText = Label("BestPointsText", hud);
        board.CoinsIcon = Node("CoinsIcon", hud, new Vector2(700, 450), typeof(Image));
        board.CoinsText = Label("CoinsText", hud);
        board.ChainIcon = Node("ChainIcon", hud, typeof(Image));
        board.ChainText = Label("ChainText", hud, "", typeof(Scaler));
        board.DiceText = Label("DiceText", hud, I2.Loc.ScriptLocalization.Get("Scout Label"), typeof(Scaler));
        GameObject deckPanel = Node("DeckPanel", hud, new Vector2(-800, -350), typeof(Image));
        board.DeckCountText = Label("DeckCountText", deckPanel.transform);
        AddTooltip(deckPanel, "Cards left in the deck");

        PauseMenu pauseMenu = BuildPauseMenu(hud, manager);
        ButtonNode("PauseButton", hud, "II", pauseMenu.Show);

        board.PushAndCashInPanel = Node("PushAndStopButtons", hud, typeof(Image));
        GameObject previewCard = CardNode("FlipCardPreviewPushAndStop", board.PushAndCashInPanel.transform, null);
        previewCard.AddComponent<LayoutElement>();
        ButtonNode("PushButton", board.PushAndCashInPanel.transform, "Push", board.DoNextComparisonHandler);
        Button cashIn = ButtonNode("CashInButton", board.PushAndCashInPanel.transform, "Cash In", board.EndTurnAndCashInHandler);
        Label("PtsText", cashIn.transform, "", typeof(Scaler));

        BuildHowToPlay(hud, manager);
        BuildEndGamePanel(hud, manager, board);
        BuildTutorial(hud, manager);

        manager.HudCalloutHost = Node("CalloutHost", hud).AddComponent<CalloutHost>();
        manager.HudCalloutHost.Callout = GameAssets.CalloutPrefab;
        TooltipWindowNode(hud);
        GameObject screenFader = Node("ScreenFader", hud, typeof(Image));
        screenFader.GetComponent<Image>().color = Color.clear;
        manager.ScreenFader = screenFader.AddComponent<ScreenFader>();
    }

    private static GameArbiter BuildBoard(Transform hud)
    {
        GameObject boardObject = Node("Board", hud, new Vector2(0, 150), typeof(Image));
        GameArbiter board = boardObject.AddComponent<GameArbiter>();
        boardObject.AddComponent<SlidingPanel>().StartOpen = true;
        Skin skin = boardObject.AddComponent<Skin>();
        skin.CardBack = GameAssets.CardBack;
        skin.Cards = GameAssets.CardFaces;
        skin.Icons = GameAssets.CardIcons;
        skin.Boosts = GameAssets.BoostSprites;
        boardObject.AddComponent<DiceSkin>().DiceSides = GameAssets.DiceSides;

        Node("FlipBoard", boardObject.transform, typeof(Image));
        for (int i = 0; i < 8; i++)
        {
            Pile pile = PileNode("Pile " + i, boardObject.transform, new Vector2(-700 + 200 * i, 100), "Board");
            pile.VerticalStack = true;
            pile.yOffset = -25;
        }

        GameObject dicePile = Node("DicePile", boardObject.transform, new Vector2(900, 100));
        dicePile.tag = "Board";
        GameObject die = Node("DiceFlipCard", dicePile.transform, typeof(Image), typeof(Outline), typeof(Scaler));
        die.AddComponent<Button>().onClick.AddListener(die.AddComponent<Dice>().OnClicked);

        Transform deck = Node("Deck", boardObject.transform, new Vector2(-900, -500)).transform;
        for (int i = 0; i < CardCount; i++)
        {
            CardNode("Card " + i, deck, skin.CardBack);
        }
        return board;
    }

    private static Pile PileNode(string name, Transform parent, Vector2 position, string tag)
    {
        GameObject pileObject = Node(name, parent, position, typeof(Image));
        pileObject.tag = tag;
        GameObject bonusImage = Node("BonusImage", pileObject.transform, typeof(Image));
        Node("Icon", bonusImage.transform, typeof(Image), typeof(Scaler));
        Node("StarIcon", pileObject.transform, typeof(Image), typeof(Scaler));
        return pileObject.AddComponent<Pile>();
    }

    private static GameObject CardNode(string name, Transform parent, Sprite back)
    {
        GameObject card = Node(name, parent, typeof(Image), typeof(Outline), typeof(Scaler), typeof(Fader));
        card.GetComponent<Image>().sprite = back;
        Label("CenterText", card.transform, "", typeof(Outline));
        Label("UpperLeftText", card.transform);
        Node("Portrait", card.transform, typeof(Image));
        card.AddComponent<Button>().onClick.AddListener(card.AddComponent<FlipCard>().OnClicked);
        return card;
    }

    private static PauseMenu BuildPauseMenu(Transform hud, GameManager manager)
    {
        GameObject pauseObject = Node("PauseMenu", hud);
        GameObject background = Node("PauseMenuBackground", pauseObject.transform, typeof(Image), typeof(Fader), typeof(Scaler));
        Label("ModeLabelText", background.transform);
        PauseMenu pauseMenu = pauseObject.AddComponent<PauseMenu>();

        Transform buttons = Node("Buttons", background.transform).transform;
        ButtonNode("Resume", buttons, "Resume", pauseMenu.OnResumeClicked);
        ButtonNode("HelpButton", buttons, "Help", manager.ShowHowToPlayScreen);
        ButtonNode("Exit", buttons, "Exit", pauseMenu.OnExitClicked);
        return pauseMenu;
    }

    private static void BuildHowToPlay(Transform hud, GameManager manager)
    {
        manager.HowToPlayPanel = Node("HowToPlay", hud, typeof(Image));
        ShowHideScript showHide = manager.HowToPlayPanel.AddComponent<ShowHideScript>();
        manager.HowToPlayText = Label("HowToPlayText", manager.HowToPlayPanel.transform);
        Transform navigation = Node("NavigationPanel", manager.HowToPlayPanel.transform).transform;
        ButtonNode("Button1", navigation, "<", () => GameControl.Instance.GoToPreviousPageHowToPlay());
        ButtonNode("Button2", navigation, ">", () => GameControl.Instance.GoToNextPageHowToPlay());
        manager.HowToPlayPageText = Label("PageText", navigation);
        ButtonNode("ExitButton", manager.HowToPlayPanel.transform, "Close", showHide.Hide);
        manager.HowToPlayPanel.SetActive(false);
    }

    private static void BuildEndGamePanel(Transform hud, GameManager manager, GameArbiter board)
    {
        manager.EndGamePanel = Node("EndGamePanel", hud, typeof(Image));
        Transform panel = manager.EndGamePanel.transform;

        Transform score = Node("ScorePanel", panel).transform;
        manager.EndGameScoreText = Label("ScoreText", score);
        manager.EndGameBestText = Label("BestText", score);
        manager.EndGameBonusText = Label("BonusText", score);
        manager.EndGameCoinsText = Label("CoinsEarnedText", score);
        ButtonNode("ShareButton", score, "Share", null);

        Transform buttons = Node("ButtonPanel", panel).transform;
        ButtonNode("PlayAgainButton", buttons, "Play Again", () => board.RestartGame());
        manager.PrizeButton = ButtonNode("PrizeButton", buttons, "Prize!", board.ExitToPrizeScreen).gameObject;
        Node("Glint", manager.PrizeButton.transform, typeof(Image), typeof(Lerper), typeof(GlintScript));
        manager.PrizeButtonLabel = Label("PrizeButtonLabel", buttons, I2.Loc.ScriptLocalization.Get("Prize Ready")).gameObject;
        ButtonNode("CloseButton", buttons, "Menu", manager.ReturnToMainMenu);
        manager.VideoAdButton = ButtonNode("VideoAdButton", buttons, "Watch a Video", () => AdManager.Instance.ShowRewardedAd()).gameObject;
        manager.VideoAdButtonLabel = Label("VideoAdButtonLabel", buttons, I2.Loc.ScriptLocalization.Get("Double Coins Description")).gameObject;

        manager.BoostWarningMessagePanel = Node("BoostWarningMessagePanelEndGameVersion", panel, typeof(Image));
        Label("Text", manager.BoostWarningMessagePanel.transform, I2.Loc.ScriptLocalization.Get("No Boost Warning"));
        ButtonNode("WarningBackButton", manager.BoostWarningMessagePanel.transform, "Back",
            () => GameControl.Instance.ToggleWarningMessagePanel(manager.BoostWarningMessagePanel, false));
        ButtonNode("WarningPlayButton", manager.BoostWarningMessagePanel.transform, "Play", () => board.RestartGame(false));
        manager.BoostWarningMessagePanel.SetActive(false);
        manager.EndGamePanel.SetActive(false);
    }

    private static void BuildTutorial(Transform hud, GameManager manager)
    {
        manager.TutorialBanner = Node("TutorialBanner", hud, typeof(Image));
        manager.TutorialBannerText = Label("Text", manager.TutorialBanner.transform);
        manager.TutorialBannerButton = ButtonNode("NextButton", manager.TutorialBanner.transform, "Next", () => manager.TutorialBannerButtonHandler(true)).gameObject;
        manager.TutorialBanner.SetActive(false);

        GameObject mask = Node("ScreenMask", hud, typeof(Image));
        foreach (string piece in new[] { "HandMask", "DeckMask", "BoardPile1Mask", "BottomBorderMask" })
        {
            Node(piece, mask.transform, typeof(Image));
        }
        manager.ScreenMask = mask.AddComponent<ScreenMaskScript>();
        mask.SetActive(false);
    }
}
