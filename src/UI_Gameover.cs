using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game-over screen with the screenshot of the death and where it happened (or the days survived).
/// </summary>
public class UI_Gameover : MonoBehaviour
{
    public GameObject panel;
    public Image screenshotImage;
    public Text info;

    public void Show(int zoneId, bool survival)
    {
        LanguageController lang = GameController.instance.lang;
        if (survival)
        {
            info.text = lang.Translate("Days survived") + ": " + GameController.instance.time.day;
        }
        else if (zoneId >= 0)
        {
            info.text = lang.Translate(GameController.instance.map.Zone(zoneId).zoneAsset.zoneTitle);
        }
        else
        {
            info.text = string.Empty;
        }
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }
}
