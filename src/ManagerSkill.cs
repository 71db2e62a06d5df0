/// <summary>
/// A manager's skill; the value is RefManager's EffectID. Ground skills belong to Transport
/// managers, Corridor skills to Castle managers, Elevator skills to Elevator managers.
/// </summary>
public enum ManagerSkill
{
    GroundWalkingSpeedBoost = 1,
    GroundUpgradeCostReduction,
    GroundLoadingSpeedPerSecondMultiplier,
    GroundWorkerCapacityMultiplier,
    CorridorWorkerGainMultiplier,
    CorridorWorkerWalkingSpeedMultiplier,
    CorridorUpgradeCostReduction,
    ElevatorTiersPerSecondsMultiplier,
    ElevatorCapacityMultiplier,
    ElevatorLoadingSpeedPerSecondMultiplier,
    ElevatorUpgradeCostReduction,
}
