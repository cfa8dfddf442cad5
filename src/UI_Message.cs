using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banner that shows one message for a few seconds; a new message replaces the current one.
/// </summary>
public class UI_Message : MonoBehaviour
{
    public GameObject panel;
    public Text text;
    public float duration = 3f;

    public void Show(string message, bool translate)
    {
        text.text = translate ? GameController.instance.lang.Translate(message) : message;
        panel.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(_Hide());
    }

    IEnumerator _Hide()
    {
        yield return new WaitForSeconds(duration);
        panel.SetActive(false);
    }
}
