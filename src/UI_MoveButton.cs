using UnityEngine;

/// <summary>
/// Hold-to-move button: the player walks left or right while it is held down.
/// </summary>
public class UI_MoveButton : MonoBehaviour
{
    public bool left;

    public void Down()
    {
        SetMove(1);
    }

    public void Up()
    {
        SetMove(0);
    }

    void SetMove(int down)
    {
        if (GameController.instance.player != null)
        {
            if (left)
            {
                GameController.instance.player.m_Left = down;
            }
            else
            {
                GameController.instance.player.m_Right = down;
            }
        }
    }
}
