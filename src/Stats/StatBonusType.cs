/// <summary>
/// The kinds of StatBonus loot. LootFactory keeps one StatBonus asset per type.
/// </summary>
public enum StatBonusType : byte
{
    Points,
    Strength,
    Money,
    Lifespan,
    Damage,
    From
}
