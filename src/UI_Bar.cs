/*
 * Shows a slider's value as text in the form current/max.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text;

public class UI_Bar : MonoBehaviour
{
    public TextMeshProUGUI text;
    public Slider slider;

    StringBuilder sb = new StringBuilder();

    public void UpdateText()
    {
        sb.Remove(0, sb.Length);
        sb.Append(slider.value);
        sb.Append("/");
        sb.Append(slider.maxValue);
        text.text = sb.ToString();
    }

    public void UpdateValues(int cur, int max = -1)
    {
        // The default -1 keeps the current maximum. Max is set before the value, so a value of 80
        // over an old maximum of 50 is not clamped by the slider.
        if (max >= 0)
        {
            slider.maxValue = max;
        }

        slider.value = cur;

        UpdateText();
    }
}
