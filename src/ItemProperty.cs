/// <summary>
/// Special properties of rings.
/// </summary>
public enum ItemProperty
{
    None,
    CriticalChance,
    HPRegen,
    MPRegen,
    PoisonImmune,
    FatigueImmue
}
