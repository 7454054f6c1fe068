/// <summary>
/// The sounds that SoundManager maps to clips.
/// </summary>
public enum SoundEventType
{
    BabyCatAppear,
    CatDrop,
    CatMergeAppear,
    CatMergeGrow,
    CatMergeFinal,
    CatPickup,
    CoinGet,
    DiamondGet,
    MergePoof,
    MoundAppear,
    MoundOpen,
    StageDown,
    StageUp,
    Vomits,
    Music
}
