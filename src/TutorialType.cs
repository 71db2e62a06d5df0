/// <summary>
/// Tutorial steps. TutorialMgr saves the step as its int, counting from 1, so the numbers follow
/// the step order.
/// </summary>
public enum TutorialType
{
    Null = 0,
    UnlockCastle,
    StartTraining,
    CastleLvUp,
    HireManager,
    BuyBoost,
    UseBoost,
    WatchRv,
    Expedition
}
