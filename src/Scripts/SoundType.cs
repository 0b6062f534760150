/// <summary>
/// Every sound effect the game plays. SoundEffectsController.SfxClips is indexed by this value.
/// </summary>
public enum SoundType
{
    ButtonClick,
    ButtonClick2,
    CardFlip1,
    CardFlip2,
    Coins1,
    DiceRoll,
    DiceSelect,
    Joker,
    Lose,
    OpenWindow,
    PileBonus,
    RunScale1,
    RunScale2,
    RunScale3,
    RunScale4,
    RunScale5,
    RunScale6,
    RunScale7,
    RunScale8,
    Swipe,
    TurnPage,
    Win,
    Win2
}
