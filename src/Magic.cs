/// <summary>
/// Effects a weapon casts; like DeathEffect, the value is the FastPool id of the effect's pool
/// and 0 casts nothing.
/// </summary>
public enum Magic
{
    None = 0,
    Fireball = 20001
}
