using UnityEngine;

/// <summary>
/// Anything entering this trigger on the player layer or the kBlockTrap layer is hit for 999.
/// </summary>
public class InstaFuc : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.layer == Definitions.kPlayerLayer)
        {
            PlayerController player = col.GetComponent<PlayerController>();
            player.TakeDamage(999);
        }
        else if (col.gameObject.layer == Definitions.kBlockTrap)
        {
            Trap trap = col.GetComponent<Trap>();
            if (trap != null)
            {
                trap.TakeHit(999);
            }
        }
    }
}
