/*
 * Builds the game scene's objects in code and wires them straight into GameManager and GameArbiter
 * fields. Build makes the cameras, the manager and the HUD canvas. It then has BuildBoard create
 * the board with its skin, eight piles, the die and CardCount deck cards, and adds the hand,
 * discard, HUD labels, pause menu and push/cash-in panel. The how-to-play, end-game and tutorial
 * builders add panels that start inactive, and the callout host, tooltip window and screen fader
 * come last. The skins come from GameAssets' static fields, so GameAssets.Register has to have run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene (build index 1), built in code: the GameManager, then the "HUDCanvas" with the board
/// (8 piles, the die, 90 cards), the hand and discard piles, the HUD texts and panels. The persistent managers
/// come from the Menu.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The number of card objects created under Deck.
    /// </summary>
    public const int CardCount = 90;

    public static void Build()
    {
        SceneParts.CamerasAndEventSystem();
        // A separate camera: its Camera becomes the HUD canvas's worldCamera, and its CameraShake
        // is handed to the board.
        GameObject guiCamera = new GameObject("GUI Camera", typeof(Camera), typeof(CameraShake));
        SceneParts.BackgroundNode();

        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // EventView is created empty, with no components and no parent.
        new GameObject("EventView");

        GameObject hudObject = SceneParts.Node("HUDCanvas", null, typeof(Canvas), typeof(CanvasScaler));
        hudObject.GetComponent<Canvas>().worldCamera = guiCamera.GetComponent<Camera>();
        Transform hud = hudObject.transform;

        // The board is created before the HUD labels, so it is an earlier sibling on the canvas
        // and later HUD nodes draw over it. The labels are then assigned straight into its fields.
        GameArbiter board = BuildBoard(hud);
        manager.GameBoard = board;
        board.GUICameraShake = guiCamera.GetComponent<CameraShake>();

        // Hand is tagged Hand and stacks horizontally with an xOffset of 110. Discard gets Unity's
        // default tag, Untagged.
        board.Hand = PileNode("Hand", hud, new Vector2(-300, -350), "Hand");
        board.Hand.HorizontalStack = true;
        board.Hand.xOffset = 110;
        board.Discard = PileNode("Discard", hud, new Vector2(800, -350), "Untagged");

        board.InfoText = SceneParts.Label("InfoText", hud, "", typeof(Scaler));
        board.PointsText = SceneParts.Label("PointsText", hud, "", typeof(Scaler));
        board.BestPointsText = SceneParts.Label("BestPointsText", hud);
        board.CoinsIcon = SceneParts.Node("CoinsIcon", hud, new Vector2(700, 450), typeof(Image));
        board.CoinsText = SceneParts.Label("CoinsText", hud);
        board.ChainIcon = SceneParts.Node("ChainIcon", hud, typeof(Image));
        board.ChainText = SceneParts.Label("ChainText", hud, "", typeof(Scaler));
        // DiceText starts with a localized label, while the other labels start empty.
        board.DiceText = SceneParts.Label("DiceText", hud, I2.Loc.ScriptLocalization.Get("Scout Label"), typeof(Scaler));
        GameObject deckPanel = SceneParts.Node("DeckPanel", hud, new Vector2(-800, -350), typeof(Image));
        board.DeckCountText = SceneParts.Label("DeckCountText", deckPanel.transform);
        SceneParts.AddTooltip(deckPanel, "Cards left in the deck");

        // The pause menu is built before the pause button because the button's click is bound to
        // its Show method.
        PauseMenu pauseMenu = BuildPauseMenu(hud, manager);
        SceneParts.ButtonNode("PauseButton", hud, "II", pauseMenu.Show);

        board.PushAndCashInPanel = SceneParts.Node("PushAndStopButtons", hud, typeof(Image));
        // The preview card is a full card node with a null back sprite, sized by a LayoutElement
        // inside the push-and-stop panel.
        GameObject previewCard = CardNode("FlipCardPreviewPushAndStop", board.PushAndCashInPanel.transform, null);
        previewCard.AddComponent<LayoutElement>();
        SceneParts.ButtonNode("PushButton", board.PushAndCashInPanel.transform, "Push", board.DoNextComparisonHandler);
        Button cashIn = SceneParts.ButtonNode("CashInButton", board.PushAndCashInPanel.transform, "Cash In", board.EndTurnAndCashInHandler);
        // PtsText sits inside the cash-in button.
        SceneParts.Label("PtsText", cashIn.transform, "", typeof(Scaler));

        BuildHowToPlay(hud, manager);
        BuildEndGamePanel(hud, manager, board);
        BuildTutorial(hud, manager);

        // The callout host receives the shared CalloutPrefab from GameAssets.
        manager.HudCalloutHost = SceneParts.Node("CalloutHost", hud).AddComponent<CalloutHost>();
        manager.HudCalloutHost.Callout = GameAssets.CalloutPrefab;
        SceneParts.TooltipWindowNode(hud);
        // The fader image starts fully transparent. Created after every other HUD node, it is the
        // last child and draws over them.
        GameObject screenFader = SceneParts.Node("ScreenFader", hud, typeof(Image));
        screenFader.GetComponent<Image>().color = Color.clear;
        manager.ScreenFader = screenFader.AddComponent<ScreenFader>();
    }

    private static GameArbiter BuildBoard(Transform hud)
    {
        GameObject boardObject = SceneParts.Node("Board", hud, new Vector2(0, 150), typeof(Image));
        GameArbiter board = boardObject.AddComponent<GameArbiter>();
        // The board's SlidingPanel is set to start open.
        boardObject.AddComponent<SlidingPanel>().StartOpen = true;
        Skin skin = boardObject.AddComponent<Skin>();
        skin.CardBack = GameAssets.CardBack;
        skin.Cards = GameAssets.CardFaces;
        skin.Icons = GameAssets.CardIcons;
        skin.Boosts = GameAssets.BoostSprites;
        boardObject.AddComponent<DiceSkin>().DiceSides = GameAssets.DiceSides;

        SceneParts.Node("FlipBoard", boardObject.transform, typeof(Image));
        // The eight piles sit 200 apart starting at x = -700: pile 0 is at -700 and pile 7 at -700
        // + 200 * 7 = 700. Each stacks vertically with a yOffset of -25.
        for (int i = 0; i < 8; i++)
        {
            Pile pile = PileNode("Pile " + i, boardObject.transform, new Vector2(-700 + 200 * i, 100), "Board");
            pile.VerticalStack = true;
            pile.yOffset = -25;
        }

        // The die's pile is tagged Board like the eight piles but has no Pile component.
        GameObject dicePile = SceneParts.Node("DicePile", boardObject.transform, new Vector2(900, 100));
        dicePile.tag = "Board";
        GameObject die = SceneParts.Node("DiceFlipCard", dicePile.transform, typeof(Image), typeof(Outline), typeof(Scaler));
        // AddComponent<Dice> runs as the argument, so the Dice is added and its OnClicked becomes
        // the button's click listener in one statement.
        die.AddComponent<Button>().onClick.AddListener(die.AddComponent<Dice>().OnClicked);

        Transform deck = SceneParts.Node("Deck", boardObject.transform, new Vector2(-900, -500)).transform;
        // The deck gets CardCount (90) card nodes, each showing the skin's CardBack.
        for (int i = 0; i < CardCount; i++)
        {
            CardNode("Card " + i, deck, skin.CardBack);
        }
        return board;
    }

    private static Pile PileNode(string name, Transform parent, Vector2 position, string tag)
    {
        // Every pile, Hand and Discard included, gets a BonusImage with an Icon child and a
        // StarIcon. The Pile component is added after those children exist.
        GameObject pileObject = SceneParts.Node(name, parent, position, typeof(Image));
        pileObject.tag = tag;
        GameObject bonusImage = SceneParts.Node("BonusImage", pileObject.transform, typeof(Image));
        SceneParts.Node("Icon", bonusImage.transform, typeof(Image), typeof(Scaler));
        SceneParts.Node("StarIcon", pileObject.transform, typeof(Image), typeof(Scaler));
        return pileObject.AddComponent<Pile>();
    }

    private static GameObject CardNode(string name, Transform parent, Sprite back)
    {
        GameObject card = SceneParts.Node(name, parent, typeof(Image), typeof(Outline), typeof(Scaler), typeof(Fader));
        card.GetComponent<Image>().sprite = back;
        SceneParts.Label("CenterText", card.transform, "", typeof(Outline));
        SceneParts.Label("UpperLeftText", card.transform);
        SceneParts.Node("Portrait", card.transform, typeof(Image));
        // As with the die, the FlipCard is added inside the argument and its OnClicked is bound to
        // the card's button.
        card.AddComponent<Button>().onClick.AddListener(card.AddComponent<FlipCard>().OnClicked);
        return card;
    }

    private static PauseMenu BuildPauseMenu(Transform hud, GameManager manager)
    {
        GameObject pauseObject = SceneParts.Node("PauseMenu", hud);
        GameObject background = SceneParts.Node("PauseMenuBackground", pauseObject.transform, typeof(Image), typeof(Fader), typeof(Scaler));
        SceneParts.Label("ModeLabelText", background.transform);
        // The Resume and Exit buttons below bind to this PauseMenu's methods, so it is added
        // before them.
        PauseMenu pauseMenu = pauseObject.AddComponent<PauseMenu>();

        Transform buttons = SceneParts.Node("Buttons", background.transform).transform;
        SceneParts.ButtonNode("Resume", buttons, "Resume", pauseMenu.OnResumeClicked);
        SceneParts.ButtonNode("HelpButton", buttons, "Help", manager.ShowHowToPlayScreen);
        SceneParts.ButtonNode("Exit", buttons, "Exit", pauseMenu.OnExitClicked);
        return pauseMenu;
    }

    private static void BuildHowToPlay(Transform hud, GameManager manager)
    {
        manager.HowToPlayPanel = SceneParts.Node("HowToPlay", hud, typeof(Image));
        ShowHideScript showHide = manager.HowToPlayPanel.AddComponent<ShowHideScript>();
        manager.HowToPlayText = SceneParts.Label("HowToPlayText", manager.HowToPlayPanel.transform);
        // PageButtons gets the previous-page and next-page actions on GameControl, and its result
        // is kept as the manager's HowToPlayPageText.
        manager.HowToPlayPageText = SceneParts.PageButtons(manager.HowToPlayPanel.transform,
            () => GameControl.Instance.GoToPreviousPageHowToPlay(), () => GameControl.Instance.GoToNextPageHowToPlay());
        SceneParts.ButtonNode("ExitButton", manager.HowToPlayPanel.transform, "Close", showHide.Hide);
        // Built inactive; the Close button hides it again through ShowHideScript.
        manager.HowToPlayPanel.SetActive(false);
    }

    private static void BuildEndGamePanel(Transform hud, GameManager manager, GameArbiter board)
    {
        manager.EndGamePanel = SceneParts.Node("EndGamePanel", hud, typeof(Image));
        Transform panel = manager.EndGamePanel.transform;

        Transform score = SceneParts.Node("ScorePanel", panel).transform;
        manager.EndGameScoreText = SceneParts.Label("ScoreText", score);
        manager.EndGameBestText = SceneParts.Label("BestText", score);
        manager.EndGameBonusText = SceneParts.Label("BonusText", score);
        manager.EndGameCoinsText = SceneParts.Label("CoinsEarnedText", score);
        // The Share button is given a null action.
        SceneParts.ButtonNode("ShareButton", score, "Share", null);

        Transform buttons = SceneParts.Node("ButtonPanel", panel).transform;
        // Play Again calls RestartGame with its default argument, while the warning's Play button
        // below passes false.
        SceneParts.ButtonNode("PlayAgainButton", buttons, "Play Again", () => board.RestartGame());
        manager.PrizeButton = SceneParts.ButtonNode("PrizeButton", buttons, "Prize!", board.ExitToPrizeScreen).gameObject;
        SceneParts.Node("Glint", manager.PrizeButton.transform, typeof(Image), typeof(Lerper), typeof(GlintScript));
        manager.PrizeButtonLabel = SceneParts.Label("PrizeButtonLabel", buttons, I2.Loc.ScriptLocalization.Get("Prize Ready")).gameObject;
        SceneParts.ButtonNode("CloseButton", buttons, "Menu", manager.ReturnToMainMenu);
        // The video button and its label are stored in the manager as GameObjects rather than as
        // Button and Text.
        manager.VideoAdButton = SceneParts.ButtonNode("VideoAdButton", buttons, "Watch a Video", () => AdManager.Instance.ShowRewardedAd()).gameObject;
        manager.VideoAdButtonLabel = SceneParts.Label("VideoAdButtonLabel", buttons, I2.Loc.ScriptLocalization.Get("Double Coins Description")).gameObject;

        // The end-game copy of the boost warning: its Back button hides it through GameControl,
        // and it starts hidden like the panel around it.
        manager.BoostWarningMessagePanel = SceneParts.Node("BoostWarningMessagePanelEndGameVersion", panel, typeof(Image));
        SceneParts.Label("Text", manager.BoostWarningMessagePanel.transform, I2.Loc.ScriptLocalization.Get("No Boost Warning"));
        SceneParts.ButtonNode("WarningBackButton", manager.BoostWarningMessagePanel.transform, "Back",
            () => GameControl.Instance.ToggleWarningMessagePanel(manager.BoostWarningMessagePanel, false));
        SceneParts.ButtonNode("WarningPlayButton", manager.BoostWarningMessagePanel.transform, "Play", () => board.RestartGame(false));
        manager.BoostWarningMessagePanel.SetActive(false);
        manager.EndGamePanel.SetActive(false);
    }

    private static void BuildTutorial(Transform hud, GameManager manager)
    {
        manager.TutorialBanner = SceneParts.Node("TutorialBanner", hud, typeof(Image));
        manager.TutorialBannerText = SceneParts.Label("Text", manager.TutorialBanner.transform);
        // Next calls TutorialBannerButtonHandler(true); the banner starts hidden.
        manager.TutorialBannerButton = SceneParts.ButtonNode("NextButton", manager.TutorialBanner.transform, "Next", () => manager.TutorialBannerButtonHandler(true)).gameObject;
        manager.TutorialBanner.SetActive(false);

        GameObject mask = SceneParts.Node("ScreenMask", hud, typeof(Image));
        // The four mask pieces are created as Image children before ScreenMaskScript is added, and
        // the whole mask starts inactive.
        foreach (string piece in new[] { "HandMask", "DeckMask", "BoardPile1Mask", "BottomBorderMask" })
        {
            SceneParts.Node(piece, mask.transform, typeof(Image));
        }
        manager.ScreenMask = mask.AddComponent<ScreenMaskScript>();
        mask.SetActive(false);
    }
}
