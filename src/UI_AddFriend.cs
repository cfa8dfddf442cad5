/*
 * Dialog hidden by default that sends the typed name to the friends list and then hides itself.
 * Cancel clears the field and hides the dialog without sending.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class UI_AddFriend : MonoBehaviour
{
    public TMP_InputField input;

    public void Awake()
    {
        gameObject.SetActive(false);
    }

    public void AddFriend()
    {
        if (input.text.Length > 0)
        {
            GameController.instance.friends.AddFriend(input.text, string.Empty, false);
            input.text = string.Empty;
            gameObject.SetActive(false);
        }
    }

    public void Cancel()
    {
        input.text = string.Empty;
        gameObject.SetActive(false);
    }
}
