/*
 * Panel that shows the current hero's nickname, race title and a cached UID line.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_CharacterInfo : MonoBehaviour
{
    [SerializeField]
    GameObject mainContainer;

    public Text nick;
    public TextMeshProUGUI race;
    public TextMeshProUGUI uid;

    public TextMeshProUGUI hp;
    public TextMeshProUGUI mp;
    public TextMeshProUGUI stamina;
    public TextMeshProUGUI str;
    public TextMeshProUGUI intl;
    public TextMeshProUGUI dex;

    string uidStr;

    void Start()
    {
        SetUID();
    }

    /// <summary>
    /// Builds the UID line once. Show reuses it, so a later change of GameController.instance.uid
    /// appears only after SetUID runs again.
    /// </summary>
    public void SetUID()
    {
        uidStr = "UID: " + GameController.instance.uid;
    }

    public void Show()
    {
        mainContainer.SetActive(true);
        nick.text = GameController.instance.hero.nickname;
        uid.text = uidStr;
        // The race title comes from the character creation screen's asset for the hero's race
        // index.
        race.text = GameController.instance.hud.characterCreate.RaceAssetAtIndex(GameController.instance.hero.race).Title;
    }

    public void Hide()
    {
        mainContainer.SetActive(false);
    }

}
