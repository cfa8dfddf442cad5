/// <summary>
/// Effects shown when something dies or opens; a value over 10000 is the FastPool id of the
/// effect's pool, anything lower shows nothing.
/// </summary>
public enum DeathEffect
{
    None = 0,
    Smoke = 10001,
    Blood = 10002
}
