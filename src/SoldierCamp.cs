/// <summary>
/// Friendly must be 0: FightCtrl picks the material by (int)camp == 0.
/// </summary>
public enum SoldierCamp
{
    Friendly = 0,
    Enemy
}
