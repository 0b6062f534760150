/*
 * Builds the Menu scene in code. It adds the shared cameras, event system and background through
 * SceneParts, then the manager objects, then the "Canvas" with its panels. BuildManagers creates
 * the persistent managers and returns the PlatformSelector, so it must run before BuildCanvas,
 * which wires the leaderboard, achievements and rating buttons to that selector. BuildCanvas adds
 * MainMenu to the Canvas and fills its fields with the labels, buttons and panels it creates. Most
 * button handlers are lambdas that look up MainMenu states, GameControl.Instance,
 * AdManager.Instance or ThemeManager.Instance only when clicked, so the order in which the
 * managers wake does not matter for them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Menu scene (build index 0, "MainMenu"), built in code: the persistent managers, then the "Canvas" with
/// MainMenu and its panels. It holds the objects that the scripts find, get or keep in their fields.
/// </summary>
public static class MenuScene
{
    public static void Build()
    {
        SceneParts.CamerasAndEventSystem();
        SceneParts.BackgroundNode();
        BuildCanvas(BuildManagers());
    }

    /// <summary>
    /// Creates one object per manager and returns the selector, whose three platform children all
    /// start inactive.
    /// </summary>
    private static PlatformSelector BuildManagers()
    {
        GameObject themeObject = new GameObject("ThemeManager");
        // The particle and lantern objects become children before the ThemeManager component is
        // added, so they already sit under its object when that component wakes.
        foreach (string effect in new[] { "LeafParticles", "SunRayParticles", "FireEmbersParticles", "FogParticles", "ToxicBubbleParticles",
            "StarParticles", "WaterBubbleParticles", "MagicParticles", "WaterGlintParticles" })
        {
            // Passing false to SetParent keeps each child's local position, rotation and scale
            // instead of its world placement.
            new GameObject(effect, typeof(ParticleSystem)).transform.SetParent(themeObject.transform, false);
        }
        new GameObject("LanternLight", typeof(Light), typeof(LanternScript)).transform.SetParent(themeObject.transform, false);

        ThemeManager theme = themeObject.AddComponent<ThemeManager>();
        theme.CardTextColor = new Color(0.15f, 0.15f, 0.2f);
        theme.CardSpecialColor = new Color(0.85f, 0.2f, 0.25f);
        theme.UIAccentColor = Color.cyan;
        theme.DisabledColor = new Color(0.05f, 0.15f, 0.6f);
        theme.CoinColor = new Color(1f, 0.8f, 0.2f);
        theme.OutlineColor = Color.cyan;
        theme.CardIconBasicColor = new Color(0.3f, 0.3f, 0.35f);
        // Both arrays hold only empty slots; no button is stored in them here.
        theme.MainMenuButtons = new Button[33];
        theme.GameSceneButtons = new Button[13];

        new GameObject("GameControl", typeof(GameControl));
        // There is one unlockable per theme, so the count follows GameAssets.Themes as themes are
        // added or removed.
        new GameObject("CurrencyManager").AddComponent<CurrencyManager>().TotalUnlockables = GameAssets.Themes.Count;
        new GameObject("StatManager", typeof(StatManager));
        // The clip list goes straight to the controller, which indexes it by SoundType, so its
        // order must match that enum.
        new GameObject("SoundEffectsController", typeof(AudioSource)).AddComponent<SoundEffectsController>().SfxClips = GameAssets.SoundClips;
        new GameObject("MusicManager", typeof(AudioSource), typeof(MusicManager));
        new GameObject("AdManager", typeof(AdManager));

        PlatformSelector selector = new GameObject("PlatformSelector").AddComponent<PlatformSelector>();
        // SteamPlatform gets no component because no type is passed; iOS and Android each get
        // their own platform component.
        selector._steamPlatform = PlatformObject("SteamPlatform", selector.transform);
        selector._iosPlatform = PlatformObject("iOSPlatform", selector.transform, typeof(iOSPlatform));
        selector._androidPlatform = PlatformObject("AndroidPlatform", selector.transform, typeof(AndroidPlatform));
        return selector;
    }

    /// <summary>
    /// Makes a named, inactive child and adds each given component; an empty type list leaves a
    /// bare object.
    /// </summary>
    private static GameObject PlatformObject(string name, Transform parent, params System.Type[] platform)
    {
        GameObject platformObject = new GameObject(name);
        // Deactivating before AddComponent keeps the added platform component from waking until
        // something activates this object.
        platformObject.SetActive(false);
        platformObject.transform.SetParent(parent, false);
        foreach (System.Type type in platform)
        {
            platformObject.AddComponent(type);
        }
        return platformObject;
    }

    private static void BuildCanvas(PlatformSelector platforms)
    {
        // A null parent makes the Canvas a root object, so its path is plain "Canvas".
        GameObject canvasObject = SceneParts.Node("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
        Transform canvas = canvasObject.transform;
        // Every menu field filled below belongs to this one MainMenu on the Canvas.
        MainMenu menu = canvasObject.AddComponent<MainMenu>();

        SceneParts.Node("TitleBackPanel", canvas, typeof(Image));

        GameObject coinsPanel = SceneParts.Node("CoinsPanel", canvas, typeof(Image));
        // The coins label starts empty; its text is not set here.
        menu.CoinsText = SceneParts.Label("Text", coinsPanel.transform, "", typeof(Fader));
        SceneParts.AddTooltip(coinsPanel, "Coins: win them in games, spend them on the prize machine.");

        // Main
        GameObject main = SceneParts.Node("BottomPanelBack", canvas, typeof(Image));
        SceneParts.ButtonNode("PlayButton", main.transform, "Play", () => menu.SwitchToMenuState(MainMenu.MenuState.GameModes));
        Transform row2 = SceneParts.Node("Row2Buttons", main.transform).transform;
        SceneParts.ButtonNode("Collection", row2, "Collection", () => menu.SwitchToMenuState(MainMenu.MenuState.Collection));
        // The Shop button switches to the CustomAd state, whose panel is built further down.
        menu.ShopButton = SceneParts.ButtonNode("Shop", row2, "Shop", () => menu.SwitchToMenuState(MainMenu.MenuState.CustomAd)).gameObject;
        Transform row3 = SceneParts.Node("Row3Buttons", main.transform).transform;
        SceneParts.ButtonNode("TutorialButton", row3, "Tutorial", menu.PlayTutorial);
        SceneParts.ButtonNode("Options", row3, "Options", () => menu.SwitchToMenuState(MainMenu.MenuState.Settings));
        SceneParts.ButtonNode("Leaderboards", row3, "Leaderboards", platforms.ShowLeaderboardUI);
        SceneParts.ButtonNode("MoreButton", row3, "How To Play", () => menu.SwitchToMenuState(MainMenu.MenuState.HowToPlay));
        menu.GiftButton = SceneParts.ButtonNode("GiftButton", main.transform, "Free Coins!", menu.GiftButtonHandler).gameObject;
        menu.GiftTimeText = SceneParts.Label("GiftTimeText", main.transform);

        menu.BackPanel = SceneParts.Node("BackPanel", canvas);
        SceneParts.ButtonNode("BackButton", menu.BackPanel.transform, "Back", () => menu.SwitchToMenuState(MainMenu.MenuState.Main));

        // Modes
        GameObject modes = SceneParts.Node("GameModesPanel", canvas, typeof(Image));
        menu.BoostModeButton = SceneParts.ButtonNode("PlayButton_Boost", modes.transform, "Boost", () => menu.SwitchToMenuState(MainMenu.MenuState.BoostSelect));
        SceneParts.ButtonNode("PlayButton_Hardcore", modes.transform, "Brave", menu.PlayBrave);
        menu.JumboModeButton = SceneParts.ButtonNode("PlayButton_Jumbo", modes.transform, "Jumbo Deck", menu.PlayJumbo);

        GameObject boost = SceneParts.Node("BoostSelectPanel", canvas, typeof(Image));
        menu.BoostDescriptionText = SceneParts.Label("DescriptionText", boost.transform, I2.Loc.ScriptLocalization.Get("Boost Selection Descriptions"));
        // There are three boost slots; slot numbers passed to GameControl run from 1 to 3 while
        // the array index runs from 0 to 2.
        menu.BoostButtons = new GameObject[3];
        string[] prices = { "10", "20", "10" };
        for (int i = 0; i < 3; i++)
        {
            // The copy is needed because a for loop shares one i across iterations; a lambda
            // capturing i would see its final value 3, not 0, 1 or 2. With slot, BoostButton2
            // passes 2.
            int slot = i + 1;
            Button boostButton = SceneParts.ButtonNode("BoostButton" + slot, boost.transform, "", () =>
            {
                // The toggle receives the whole button array and the description label, then the
                // menu redraws.
                GameControl.Instance.ToggleBoostOptionActiveState(slot, menu.BoostButtons, menu.BoostDescriptionText);
                menu.RefreshUI();
            });
            SceneParts.Node("Image", boostButton.transform, typeof(Image), typeof(Fader));
            GameObject price = SceneParts.Node("PricePanel", boostButton.transform, typeof(Image));
            // The price label sits under the coin icon inside PricePanel; prices[i] gives "10",
            // "20", "10" for slots 1 to 3.
            SceneParts.Label("PriceText", SceneParts.Node("CoinIconBoost", price.transform, typeof(Image), typeof(Scaler)).transform, prices[i]);
            menu.BoostButtons[i] = boostButton.gameObject;
        }
        SceneParts.ButtonNode("StartBoostModeButton", boost.transform, "Play", menu.PlayBoost);
        menu.BoostWarningMessagePanel = SceneParts.Node("BoostWarningMessagePanel", boost.transform, typeof(Image));
        SceneParts.Label("Text", menu.BoostWarningMessagePanel.transform, I2.Loc.ScriptLocalization.Get("No Boost Warning"));
        SceneParts.ButtonNode("WarningBackButton", menu.BoostWarningMessagePanel.transform, "Back", () => GameControl.Instance.ToggleWarningMessagePanel(menu.BoostWarningMessagePanel, false));
        // The warning panel starts hidden; its Back button hides it again through GameControl.
        menu.BoostWarningMessagePanel.SetActive(false);

        // Collection and prize machine
        GameObject collection = SceneParts.Node("CollectionPanel", canvas, typeof(Image));
        menu.CollectionInfoText = SceneParts.Label("CollectionInfoText", collection.transform);
        Transform list = SceneParts.Node("ScrollList_Pattern", collection.transform).transform;
        // There is one CustomizeButton per theme, in the same order as GameAssets.Themes, so index
        // i on both refers to the same theme.
        menu.CustomizeButtons = new CustomizeButton[GameAssets.Themes.Count];
        for (int i = 0; i < GameAssets.Themes.Count; i++)
        {
            menu.CustomizeButtons[i] = ThemeButton(GameAssets.Themes[i], list);
        }
        SceneParts.ButtonNode("PrizeMachineButton", collection.transform, "Prize Machine", () => menu.SwitchToMenuState(MainMenu.MenuState.PrizeMachine));

        GameObject prizeMachine = SceneParts.Node("PrizeMachinePanel", canvas, typeof(Image));
        SceneParts.ButtonNode("PrizeButton", prizeMachine.transform, "Win a Page (100 coins)", () => menu.PrizeButtonHandler(false));
        SceneParts.ButtonNode("VideoPrizeButton", prizeMachine.transform, "Watch a Video for a Free Page", () => AdManager.Instance.ShowRewardedAd());
        menu.PrizeResultText = SceneParts.Label("PrizeResultText", prizeMachine.transform);

        // Settings
        GameObject settingsObject = SceneParts.Node("SettingsMenu", canvas, typeof(Image));
        // Settings must be assigned before the sliders and toggle below register listeners,
        // because each method group reads menu.Settings at that moment.
        menu.Settings = settingsObject.AddComponent<SettingsMenu>();
        Transform settingsButtons = SceneParts.Node("SettingsButtonPanel", settingsObject.transform).transform;
        SceneParts.ButtonNode("SoundButton", settingsButtons, "Sound", null);
        SceneParts.ButtonNode("AchievementsButton", settingsButtons, "Achievements", platforms.ShowAchievementsUI);
        SceneParts.ButtonNode("Languages", settingsButtons, "Languages", null);
        SceneParts.ButtonNode("Credits", settingsButtons, "Credits", () => menu.SwitchToMenuState(MainMenu.MenuState.Credits));
        SceneParts.ButtonNode("MessyPilesButton", settingsButtons, "Messy Piles", menu.ToggleMessyPiles);
        SceneParts.ButtonNode("BackgroundAnimationButton", settingsButtons, "Background Animation", () => ThemeManager.Instance.ToggleBackgroundAnimation());
        SceneParts.ButtonNode("ResetTutorialButton", settingsButtons, "Reset Tutorial", menu.ResetTutorial);
        SceneParts.ButtonNode("RestorePurchasesButton", settingsButtons, "Restore Purchases", null);
        SceneParts.ButtonNode("RateButton", settingsButtons, "Rate", platforms.OpenRateGame);
        menu.SfxVolumeSlider = SceneParts.Node("SfxSlider", settingsObject.transform).AddComponent<Slider>();
        menu.SfxVolumeSlider.onValueChanged.AddListener(menu.Settings.OnSfxVolumeChanged);
        menu.MusicVolumeSlider = SceneParts.Node("MusicSlider", settingsObject.transform).AddComponent<Slider>();
        menu.MusicVolumeSlider.onValueChanged.AddListener(menu.Settings.OnMusicVolumeChanged);
        // The Toggle is created with no graphic or label children.
        Toggle cameraEffects = SceneParts.Node("CameraEffectsToggle", settingsObject.transform).AddComponent<Toggle>();
        // isOn is set before the listener is added, so loading the saved value does not call
        // OnCameraEffectsToggleChanged.
        cameraEffects.isOn = SettingsMenu.UseCameraEffects;
        cameraEffects.onValueChanged.AddListener(menu.Settings.OnCameraEffectsToggleChanged);

        GameObject languages = SceneParts.Node("LanguagesMenu", canvas, typeof(Image));
        Transform languageButtons = SceneParts.Node("LanguagesButtonPanel", languages.transform).transform;
        SceneParts.ButtonNode("Language", languageButtons, "English", null);
        // Together with "Language" this gives nine buttons, named "Language (1)" to "Language (8)"
        // after the first, with no label and no handler.
        for (int i = 1; i <= 8; i++)
        {
            SceneParts.ButtonNode("Language (" + i + ")", languageButtons, "", null);
        }
        // The languages menu starts hidden and is not in Panels.
        languages.SetActive(false);

        // Pages
        GameObject howToPlay = SceneParts.Node("HowToPlay", canvas, typeof(Image));
        menu.HowToPlayText = SceneParts.Label("HowToPlayText", howToPlay.transform);
        // Each arrow moves GameControl's page first and then redraws, so RefreshPages shows the
        // new page; what PageButtons returns is kept as the page label.
        menu.HowToPlayPageText = SceneParts.PageButtons(howToPlay.transform, () => { GameControl.Instance.GoToPreviousPageHowToPlay(); menu.RefreshPages(); },
            () => { GameControl.Instance.GoToNextPageHowToPlay(); menu.RefreshPages(); });

        GameObject credits = SceneParts.Node("CreditsPanel", canvas, typeof(Image));
        menu.CreditsText = SceneParts.Label("CreditsText", credits.transform);
        menu.CreditsPageText = SceneParts.PageButtons(credits.transform, () => { GameControl.Instance.GoToPreviousPageCredits(); menu.RefreshPages(); },
            () => { GameControl.Instance.GoToNextPageCredits(); menu.RefreshPages(); });

        GameObject customAd = SceneParts.Node("CustomAdPanel", canvas, typeof(Image));
        SceneParts.Label("Text", customAd.transform, I2.Loc.ScriptLocalization.Get("Watch Video Description"));
        SceneParts.ButtonNode("WatchVideoButton", customAd.transform, "Watch a Video", () => AdManager.Instance.ShowRewardedAd());

        // Panels lists nine objects; BackPanel and LanguagesMenu are left out.
        menu.Panels = new[] { main, modes, boost, collection, prizeMachine, settingsObject, howToPlay, credits, customAd };

        // Built last, the tooltip window is the Canvas's last child, so the UI draws it over the
        // panels.
        SceneParts.TooltipWindowNode(canvas);
    }

    /// <summary>
    /// Builds one collection entry named after the theme asset, with its images, cost and name
    /// labels, then a CustomizeButton holding the asset.
    /// </summary>
    private static CustomizeButton ThemeButton(Customizer theme, Transform list)
    {
        GameObject buttonObject = SceneParts.Node(theme.name, list, typeof(Image));
        SceneParts.Node("BackgroundImage", buttonObject.transform, typeof(Image));
        SceneParts.Node("BackgroundImage_2", buttonObject.transform, typeof(Image));
        SceneParts.Node("CardBack", buttonObject.transform, typeof(Image), typeof(Outline), typeof(Scaler));
        GameObject namePanel = SceneParts.Node("NamePanel", buttonObject.transform, typeof(Image), typeof(Outline));
        SceneParts.Label("CostText", SceneParts.Node("CostIcon", namePanel.transform, typeof(Image)).transform);
        SceneParts.Label("NameText", namePanel.transform);
        SceneParts.Node("Portrait", buttonObject.transform, typeof(Image));

        CustomizeButton customizeButton = buttonObject.AddComponent<CustomizeButton>();
        customizeButton.CustomizerAsset = theme;
        // The Button sits on the entry's root object, so clicking the entry's path calls
        // HandleCustomize on the same object.
        buttonObject.AddComponent<Button>().onClick.AddListener(customizeButton.HandleCustomize);
        return customizeButton;
    }
}
