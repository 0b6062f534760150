/// <summary>
/// The category of a Loot asset.
/// </summary>
public enum LootCategory
{
    None
}
