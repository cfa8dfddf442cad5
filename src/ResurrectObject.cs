using UnityEngine;

/// <summary>
/// Shown over a player who died in a zone that allows it: another player's swing at it revives
/// him.
/// </summary>
public class ResurrectObject : Objects
{
    PlayerController player;

    protected override void Setup()
    {
        player = GetComponentInParent<PlayerController>();
    }

    public override bool TakeHit(int dmg)
    {
        player.Resurrect();
        return true;
    }
}
