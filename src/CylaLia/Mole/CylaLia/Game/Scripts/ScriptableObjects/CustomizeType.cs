/// <summary>
/// What a Customizer asset customizes.
/// </summary>
public enum CustomizeType
{
    /// <summary>
    /// The only value, so every Customizer asset customizes a pattern.
    /// </summary>
    Pattern
}
