using UnityEngine;

/// <summary>
/// Hold-to-attack button: the player attacks while it is held down.
/// </summary>
public class UI_AttackButton : MonoBehaviour
{
    public void Down()
    {
        SetAttack(true);
    }

    public void Up()
    {
        SetAttack(false);
    }

    void SetAttack(bool down)
    {
        if (GameController.instance.player != null)
        {
            GameController.instance.player.m_AttackDown = down;
        }
    }
}
