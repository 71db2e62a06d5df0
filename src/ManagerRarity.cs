/// <summary>
/// Manager rarity; the value is RefManager's RarityID (also the border sprite number).
/// </summary>
public enum ManagerRarity
{
    Junior = 1,
    Senior,
    Executive,
}
