/*
 * On enable, compares the time since the last gacha spin with the span read once from GachaControl
 * in Awake. If the span has passed, the popup closes through the action chosen by autoHide.
 * Otherwise a coroutine shows the remaining time each second and runs the check again when it
 * ends, and disabling stops it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopUpGacha : MonoBehaviour
{
    GachaControl gacha;
    GameManager gameManager;
    WaitForSeconds wait1s = new WaitForSeconds(1f);
    TimeSpan gachaSpan;

    [SerializeField] Text gachaSpanTextH;
    [SerializeField] Text gachaSpanTextM;
    [SerializeField] AutoHide autoHide;

    enum AutoHide
    {
        Remind,
        Skip
    }

    void Awake()
    {
        gacha = ServiceProvider.GachaControl;
        gameManager = ServiceProvider.GameManager;
        gachaSpan = gacha.GetGachaSpan();
    }

    void OnEnable()
    {
        Init();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Init()
    {
        DateTime curTime = DateTime.UtcNow;
        TimeSpan diffTime = curTime - gameManager.playerData.lastGachaSpinDate;

        if (diffTime >= gachaSpan)
        {
            switch (autoHide)
            {
                case AutoHide.Remind:
                    gacha.ButtonNo();
                    break;
                case AutoHide.Skip:
                    gacha.ButtonSkipNo();
                    break;
                default:
                    break;
            }
        }
        else
            StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        TimeSpan countDownTime = TimeSpan.MaxValue;
        // The loop ends once the Seconds component of the remaining time is no longer positive,
        // then Init decides again whether to close or restart the countdown.
        while (countDownTime.Seconds > 0)
        {
            countDownTime = gachaSpan - (DateTime.UtcNow - gameManager.playerData.lastGachaSpinDate);

            // Under an hour the two fields show minutes and seconds, so 0:05:09 gives "05" and
            // "09"; otherwise they show hours and minutes, so 2:30:00 gives "02" and "30".
            if (countDownTime.Hours == 0)
            {
                gachaSpanTextH.text = CheckZero(countDownTime.Minutes);
                gachaSpanTextM.text = CheckZero(countDownTime.Seconds);
            }
            else
            {
                gachaSpanTextH.text = CheckZero(countDownTime.Hours);
                gachaSpanTextM.text = CheckZero(countDownTime.Minutes);
            }
            yield return wait1s;
        }
        Init();
    }

    string CheckZero(int value)
    {
        // Pads to two digits: 7 becomes "07", 12 stays "12".
        return (value < 10) ? string.Format("0{0}", value) : string.Format("{0}", value);
    }
}
