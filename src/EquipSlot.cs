/// <summary>
/// Equipment slots whose extra stats PlayerStats keeps apart.
/// </summary>
public enum EquipSlot
{
    Weapon,
    Head,
    Body,
    Shield,
    Ring1,
    Ring2
}
