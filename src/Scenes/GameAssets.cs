/*
 * Creates, in memory and inside one Engine.AssetScope, the assets the scripts expect. These are
 * 1x1 blank sprites and textures registered with Resources under fixed paths, sprite sets for the
 * card faces, icons, boosts and dice, one silent clip per SoundType, a StatBonus loot asset for
 * each of five bonus types, the Callout and LootHost objects, and sixteen Customizer themes. The
 * scene builders read these static fields, so Register has to have run before they do. The four
 * theme tables are parallel arrays read at the theme's ItemID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The project's assets, built in code: the art (blank placeholders, registered under the paths the scripts load),
/// the deck skin, one AudioClip per SoundType, the Loot assets, the Callout and LootHost prefabs and the themes.
/// </summary>
public static class GameAssets
{
    /// <summary>
    /// Null until Register runs.
    /// </summary>
    public static Sprite CardBack;
    public static Sprite[] CardFaces;
    public static Sprite[] CardIcons;
    public static Sprite[] BoostSprites;
    public static Sprite[] DiceSides;
    public static AudioClip[] SoundClips;
    public static GameObject CalloutPrefab;
    /// <summary>
    /// One Customizer per ThemeNames entry; a theme's list index equals its ItemID.
    /// </summary>
    public static List<Customizer> Themes;

    /// <summary>
    /// Each path gets its own blank sprite named after the path, so a Resources load of that path
    /// finds it.
    /// </summary>
    private static readonly string[] ArtPaths =
    {
        "icons/diablo-skull-golden", "icons/2X_icon_512", "icons/extra_point_512", "icons/coin_icon_512",
        "icons/extra_card_512", "icons/bonus_small_icon_512", "icons/bonus_big_icon_512", "icons/Question_Mark",
        "icons/menu_rate", "icons/exit_icon", "boardgamePack_v2/PNG/Chips/chipWhite",
        "Portraits/Thumbnails/Locked_Door_Thumb", "Cross9SliceSilver"
    };

    // Name key, special effect and the two colours of each theme, in ItemID order. Theme 0 is the one a new player has.
    private static readonly string[] ThemeNames =
    {
        "Giant Tree", "Starry Night", "Sunlit Glade", "Autumn Path", "Ember Forge", "Misty Moor", "Morning Haze", "Toxic Swamp",
        "Witch Bog", "Lantern Hall", "Destiny", "Moonlit Mist", "Deep Sea", "Coral Reef", "Arcane Library", "Shining Lake"
    };
    /// <summary>
    /// ThemeEffects, ThemeColors1 and ThemeColors2 are read at the same index as ThemeNames. All
    /// four arrays need the same length, or Register throws an IndexOutOfRangeException.
    /// </summary>
    private static readonly EffectType[] ThemeEffects =
    {
        EffectType.Leaf, EffectType.Stars, EffectType.SunRays, EffectType.SunPlusLeaf, EffectType.FireEmbers, EffectType.Fog,
        EffectType.SunPlusFog, EffectType.ToxicBubbles, EffectType.ToxicPlusFog, EffectType.Lantern, EffectType.Destiny,
        EffectType.StarsPlusFog, EffectType.WaterBubbles, EffectType.SunPlusWaterBubbles, EffectType.Magic, EffectType.SunPlusWaterGlint
    };
    private static readonly Color[] ThemeColors1 =
    {
        Color.cyan, new Color(0.6f, 0.7f, 1f), new Color(1f, 0.85f, 0.3f), new Color(1f, 0.55f, 0.2f),
        new Color(1f, 0.35f, 0.1f), new Color(0.75f, 0.8f, 0.85f), new Color(1f, 0.8f, 0.6f), new Color(0.5f, 1f, 0.2f),
        new Color(0.7f, 0.4f, 1f), new Color(1f, 0.75f, 0.35f), new Color(1f, 0.9f, 0.5f), new Color(0.8f, 0.85f, 1f),
        new Color(0.2f, 0.8f, 1f), new Color(1f, 0.5f, 0.5f), new Color(0.9f, 0.5f, 1f), new Color(0.6f, 1f, 1f)
    };
    private static readonly Color[] ThemeColors2 =
    {
        new Color(0.05f, 0.15f, 0.6f), new Color(0.05f, 0.05f, 0.25f), new Color(0.2f, 0.45f, 0.1f), new Color(0.4f, 0.2f, 0.05f),
        new Color(0.3f, 0.05f, 0.05f), new Color(0.2f, 0.25f, 0.3f), new Color(0.45f, 0.35f, 0.3f), new Color(0.1f, 0.25f, 0.05f),
        new Color(0.15f, 0.2f, 0.1f), new Color(0.25f, 0.15f, 0.05f), new Color(0.3f, 0.1f, 0.35f), new Color(0.1f, 0.1f, 0.3f),
        new Color(0.0f, 0.1f, 0.3f), new Color(0.05f, 0.3f, 0.4f), new Color(0.2f, 0.05f, 0.3f), new Color(0.1f, 0.3f, 0.5f)
    };

    public static void Register()
    {
        // Every object below, prefabs included, is created inside this using block and so within
        // the scope Engine.AssetScope opens.
        using (Engine.AssetScope())
        {
            foreach (string path in ArtPaths)
            {
                Resources.Register(path, Blank(path));
            }
            // The tree portrait is a plain texture registered under a Portraits path. It is reused
            // as theme 0's PortraitTexture, so both refer to the same object.
            Texture treePortrait = new Texture2D(1, 1) { name = "Giant_Tree_BG_flat" };
            Resources.Register("Portraits/Giant_Tree_BG_flat", treePortrait);

            CardBack = Blank("Card Back");
            // Fourteen faces and fourteen icons, four boosts and six dice sides, each named with
            // an index suffix, e.g. Card 0 to Card 13.
            CardFaces = Blanks("Card", 14);
            CardIcons = Blanks("Card Icon", 14);
            BoostSprites = Blanks("Boost", 4);
            DiceSides = Blanks("Dice Side", 6);

            // Each clip is stored at its enum's integer value, so SoundType's values have to run 0
            // to Length-1 without gaps, or the store throws. Each clip has one sample and one
            // channel at 44100 Hz and is not streamed.
            Array soundTypes = Enum.GetValues(typeof(SoundType));
            SoundClips = new AudioClip[soundTypes.Length];
            foreach (SoundType sound in soundTypes)
            {
                SoundClips[(int)sound] = AudioClip.Create(sound.ToString(), 1, 1, 44100, false);
            }

            // Each StatBonus is named after its type and registered under Loot/ plus that name,
            // e.g. Loot/Money.
            foreach (StatBonusType type in new[] { StatBonusType.Points, StatBonusType.Strength, StatBonusType.Money, StatBonusType.Lifespan, StatBonusType.Damage })
            {
                StatBonus bonus = ScriptableObject.CreateInstance<StatBonus>();
                bonus.name = type.ToString();
                bonus.Type = type;
                bonus._calloutIcon = Blank(type + " Icon");
                // _worldIcons is private, so reflection sets it to a one-element array holding the
                // callout icon. If the field is renamed, GetField returns null and this line
                // throws.
                typeof(StatBonus).GetField("_worldIcons", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bonus, new[] { bonus._calloutIcon });
                Resources.Register("Loot/" + type, bonus);
            }

            // The Callout object gets a Text child and is kept in CalloutPrefab without a
            // Resources registration, unlike LootHost below.
            CalloutPrefab = new GameObject("Callout", typeof(RectTransform), typeof(Image), typeof(Outline), typeof(Scaler), typeof(Fader), typeof(Callout));
            GameObject calloutText = new GameObject("Text", typeof(RectTransform), typeof(Text), typeof(Shadow));
            calloutText.transform.SetParent(CalloutPrefab.transform, false);

            GameObject lootHost = new GameObject("LootHost", typeof(SpriteRenderer), typeof(Scaler), typeof(LootHost));
            Resources.Register("LootHost", lootHost);

            Themes = new List<Customizer>();
            for (int i = 0; i < ThemeNames.Length; i++)
            {
                Customizer theme = ScriptableObject.CreateInstance<Customizer>();
                theme.name = ThemeNames[i];
                theme.Type = CustomizeType.Pattern;
                theme.NameKey = ThemeNames[i];
                // ItemID is the loop index, so it matches the theme's position in Themes and in
                // the tables above.
                theme.ItemID = i;
                theme.CardBack = Blank(theme.name + " Card Back");
                theme.BackgroundTexture = new Texture2D(1, 1) { name = theme.name + " Pattern" };
                theme.BackgroundIcon = Blank(theme.name + " Icon");
                theme.ColorValue1 = ThemeColors1[i];
                theme.ColorValue2 = ThemeColors2[i];
                // Only theme 0 reuses the registered tree portrait; every other theme gets its own
                // named 1x1 texture.
                theme.PortraitTexture = i == 0 ? treePortrait : new Texture2D(1, 1) { name = theme.name + " Portrait" };
                theme.PortraitThumbnail = Blank(theme.name + " Thumbnail");
                theme.SpecialEffect = ThemeEffects[i];
                Themes.Add(theme);
            }
        }
    }

    public static Sprite Blank(string name)
    {
        // Each call makes a new 1x1 texture. The sprite covers the whole texture, with its pivot
        // at the lower-left corner (Vector2.zero).
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    private static Sprite[] Blanks(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            // Names get a space and the index: Blanks("Boost", 4) gives Boost 0 through Boost 3.
            sprites[i] = Blank(name + " " + i);
        }
        return sprites;
    }
}
