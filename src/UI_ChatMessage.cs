/*
 * One chat line that filters its text, moves to the bottom of the list, and returns itself to the
 * chat pool after a time based on its length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using Crosstales.BWF;
using Crosstales.BWF.Manager;

public class UI_ChatMessage : MonoBehaviour
{
    public UnityEngine.UI.Text text;

    Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }

    public void ChatMessage(string str)
    {
        if (Definitions.XIAOMI)
        {
            BadWordManager.isSimpleCheck = true;
            str = BadWordManager.ReplaceAll(str, "xiaomi_cn");
            BadWordManager.isSimpleCheck = false;
            str = BadWordManager.ReplaceAll(str, "xiaomi_en");
        }

        myTransform.SetAsLastSibling();
        text.text = str;

        int timeAlive = CalculateTime(str);

        MovementEffects.Timing.RunCoroutine(KillIt(timeAlive));
    }

    int CalculateTime(string str)
    {
        // Uses integer division: a 23-character line lives 10 + 4 = 14 seconds.
        return 10 + str.Length / 5;
    }

    IEnumerator<float> KillIt(int time)
    {
        yield return MovementEffects.Timing.WaitForSeconds(time);
        // Looks up the pool by id only, relying on UI_Chat having created it with the prefab.
        FastPoolManager.GetPool(10101010).FastDestroy(gameObject);
    }
}
