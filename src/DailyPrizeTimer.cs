/*
 * Counts down to the next daily prize, which falls due 24 hours after
 * playerDataU4.dailyPrizeLastDay, measured in UTC. Init either tells DailyPrizeControl that the
 * gift is ready or starts a coroutine that rewrites the hour, minute and second texts each second.
 * When the countdown reaches zero, the coroutine calls Init again, which now finds a full day has
 * passed. OnEnable runs Init and OnDisable stops the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyPrizeTimer : MonoBehaviour
{
    [SerializeField]
    private Text textH, textM, textS;        

    private DailyPrizeControl dailyPrizeControl;

    private PlayerDataU4 playerDataU4;

    private WaitForSeconds wait1s;

    private void Awake()
    {
        dailyPrizeControl = ServiceProvider.DailyPrizeControl;
        playerDataU4 = ServiceProvider.GameManager.playerDataU4;
        wait1s = new WaitForSeconds(1f);
    }

    private void OnEnable()
    {
        Init();
    }    

    private void OnDisable()
    {
        StopAllCoroutines();
    }    

    public void Init()
    {
        //per day (24h)
        DateTime current = DateTime.UtcNow;
        // This is elapsed time in fractional days: 23.5 hours gives about 0.98, so the timer
        // starts instead.
        var diff = (current - playerDataU4.dailyPrizeLastDay).TotalDays;
        if (diff >= 1f)
        {
            dailyPrizeControl.ReadyToGift();
        }
        else
        {
            StartCoroutine(Timer());
        }
    }
    
    private IEnumerator Timer()
    {
        // Seeds the loop so its body runs at least once.
        var timeLeft = TimeSpan.MaxValue;
        while (timeLeft.TotalSeconds > 0)
        {
            var prizeInterval = new TimeSpan(24, 0, 0);
            timeLeft = prizeInterval - (DateTime.UtcNow - playerDataU4.dailyPrizeLastDay);

            textH.text = CheckZero(timeLeft.Hours);
            textM.text = CheckZero(timeLeft.Minutes);
            textS.text = CheckZero(timeLeft.Seconds);

            yield return wait1s;
        }
        Init();
    }

    private string CheckZero(int value)
    {
        // Pads to two digits, so 7 becomes "07".
        return value < 10 ? string.Format("0{0}", value) : string.Format("{0}", value);
    }
}
