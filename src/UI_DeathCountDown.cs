using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Online death timer: while others live, the dead player waits to be revived; when the time runs
/// out, or on the button, he comes back in town.
/// </summary>
public class UI_DeathCountDown : MonoBehaviour
{
    public GameObject panel;
    public Text timeText;
    public int seconds = 30;

    public void StartCountDown()
    {
        panel.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(_CountDown());
    }

    public void EndCountDown()
    {
        StopAllCoroutines();
        panel.SetActive(false);
    }

    public void ResurrectAtTown()
    {
        EndCountDown();
        GameController.instance.player.ResurrectAtTown();
    }

    IEnumerator _CountDown()
    {
        for (int left = seconds; left > 0; left--)
        {
            timeText.text = left.ToString();
            yield return new WaitForSeconds(1f);
        }
        ResurrectAtTown();
    }
}
