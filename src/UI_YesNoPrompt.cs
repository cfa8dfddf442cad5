using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Question with two answers; each answer closes the prompt, then runs its callback if any.
/// </summary>
public class UI_YesNoPrompt : MonoBehaviour
{
    public GameObject panel;
    public Text text;
    public Text yesText;
    public Text noText;

    Action onYes;
    Action onNo;

    public void ShowPrompt(string question, Action onYes, string yes, Action onNo, string no)
    {
        text.text = question;
        yesText.text = yes;
        noText.text = no;
        this.onYes = onYes;
        this.onNo = onNo;
        panel.SetActive(true);
    }

    public void Yes()
    {
        Answer(onYes);
    }

    public void No()
    {
        Answer(onNo);
    }

    void Answer(Action answer)
    {
        panel.SetActive(false);
        onYes = null;
        onNo = null;
        if (answer != null)
        {
            answer();
        }
    }
}
