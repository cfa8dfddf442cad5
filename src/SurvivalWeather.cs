using UnityEngine;

/// <summary>
/// Tells whoever listens (EventController's decorations) when the player comes into town and when
/// the player leaves it for a zone.
/// </summary>
public class SurvivalWeather : MonoBehaviour
{
    public delegate void OnInTown();
    public delegate void OnOutTown();

    public event OnInTown onInTown;
    public event OnOutTown onOutTown;

    public void InTown()
    {
        if (onInTown != null)
        {
            onInTown();
        }
    }

    public void OutTown()
    {
        if (onOutTown != null)
        {
            onOutTown();
        }
    }
}
