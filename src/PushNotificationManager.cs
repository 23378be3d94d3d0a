/*
 * Schedules one local gacha reminder. Each scheduling call first cancels every pending
 * notification through NotificationManager. It then picks a random localization key from
 * gachaTexts and resolves it to the message text. It sends the notification after the given delay
 * with light but no sound or vibration. Awake fetches the game manager from ServiceProvider.
 */
using UnityEngine;
using System;
using Scripts.Utilities;

public class PushNotificationManager : MonoBehaviour
{
    private PushNotificationSettings m_list;
    [SerializeField]
    private string[] gachaTexts;
    private GameManager gameManager;
    private string title = "Flippy Knife";
    private TimeSpan gachaRepeatSpan = new TimeSpan(6, 0, 0);
    private int gachaRepeatDayCount = 4;

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
    }

    public void GachaShedule(TimeSpan gachaSpan)
    {
        // Cancelling first leaves a single reminder pending, though CancelAll removes every other
        // notification too.
        ClearGachaShedule();

        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1;
        // an empty array throws.
        string message = LocalizationManager.Instance.GetTextByKey(gachaTexts[UnityEngine.Random.Range(0, gachaTexts.Length)]);

        NotificationParams param = new NotificationParams()
        {
            Id = 0,
            Delay = gachaSpan,
            Title = title,
            Message = message,
            Ticker = string.Empty,
            Sound = false,
            Vibrate = false,
            Light = true,
            SmallIconColor = Color.grey,
            LargeIcon = "app_icon"
        };

        NotificationManager.SendCustom(param);
    }

    public void ClearGachaShedule()
    {
        NotificationManager.CancelAll();
    }

    private void OnApplicationFocus(bool focus)
    {
        if(!focus)
        {
            
        }
    }
}
