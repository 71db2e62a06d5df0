/// <summary>
/// Kind of an expedition reward; the names are RefExpeditionReward's ExpeditionRewardType cells.
/// </summary>
public enum ExpeditionRewardType
{
    SuperCash,
    Cash,
    Boost,
    Chest,
}
