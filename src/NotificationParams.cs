/*
 * Plain data describing one scheduled notification; sound, vibration and light are on unless set
 * otherwise.
 */
using UnityEngine;
using System;

public class NotificationParams
{
    public int Id;
    public TimeSpan Delay;
    public string Title;
    public string Message;
    public string Ticker;
    public Color SmallIconColor;
    public string LargeIcon;

    public bool Sound = true;
    public bool Vibrate = true;
    public bool Light = true;
}
