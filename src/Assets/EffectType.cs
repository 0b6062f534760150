/// <summary>
/// The special background effect that comes with a theme (see ThemeManager.SetSpecialEffects).
/// </summary>
public enum EffectType
{
    None,
    Leaf,
    Stars,
    SunRays,
    SunPlusLeaf,
    FireEmbers,
    Fog,
    SunPlusFog,
    ToxicBubbles,
    ToxicPlusFog,
    Lantern,
    Destiny,
    StarsPlusFog,
    WaterBubbles,
    SunPlusWaterBubbles,
    Magic,
    SunPlusWaterGlint
}
