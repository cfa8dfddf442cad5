/// <summary>
/// Tier of a combo book; a book shows the combine recipes of its own tier.
/// </summary>
public enum CombineTier
{
    None,
    Basic,
    Advanced,
    Master
}
