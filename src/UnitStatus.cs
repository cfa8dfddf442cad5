/// <summary>
/// Status effects a unit or food can put on the player.
/// </summary>
public enum UnitStatus
{
    None,
    Poison,
    Fatigue
}
