/// <summary>
/// Counters kept in LocalSave under the value's name and announced by TaskValueChange.
/// </summary>
public enum TaskType
{
    GameTimes,
    BestScore,
}
