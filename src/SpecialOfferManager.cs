/*
 * Shows a limited-time offer panel set up through Firebase Remote Config. On the first enable,
 * Init caches services and parses the offer JSON. After that, every enable runs SetPromo, which
 * shows or hides the panel. While the panel is visible, a per-second Timer counts down to the end
 * of the offer and then hides the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferManager : MonoBehaviour
{
  [SerializeField]
  private SpecialOfferData specialOfferData;
  [SerializeField]
  private GameObject specialOfferGroupGo;
  [SerializeField]
  private Image offerImage;
  [SerializeField]
  private Text priceText;
  [SerializeField]
  private Text timerText;

  /// <summary>
  /// Never null after Init, because a default instance is stored before the JSON is parsed.
  /// </summary>
  private SpecialOfferManager.LimitedTimeOfferData limitedTimeOfferData;
  private DateTime offerStartTime;
  private readonly WaitForSeconds wait1s = new WaitForSeconds(1f);
  private GoldenShopControl goldenShopControl;
  private IAPManager iAPManager;
  private GameManager gameManager;
  /// <summary>
  /// Keeps Init from running more than once, so Remote Config is read only on the first enable.
  /// </summary>
  private bool inited;

  private void OnEnable()
  {
    this.Init();
    this.SetPromo();
  }

  private void OnDisable()
  {
    this.StopAllCoroutines();
  }

  private void Init()
  {
    if (this.inited)
      return;
    this.goldenShopControl = ServiceProvider.GoldenShopControl;
    this.iAPManager = ServiceProvider.IAPManager;
    this.gameManager = ServiceProvider.GameManager;
    this.UpdateLimitedTimeOfferData();
    this.inited = true;
  }

  private void UpdateLimitedTimeOfferData()
  {
    string json = FirebaseRemoteConfig.GetValue("LimitedTimeOfferData").StringValue;
    // This default has packIndex 0, which SetPromo treats as "no offer".
    this.limitedTimeOfferData = new SpecialOfferManager.LimitedTimeOfferData();
    SpecialOfferManager.LimitedTimeOfferData timeOfferData = JsonUtility.FromJson<SpecialOfferManager.LimitedTimeOfferData>(json);
    if (timeOfferData == null)
      return;
    this.limitedTimeOfferData = timeOfferData;
    // An unparsable startTime turns the offer off by setting packIndex to 0.
    if (!DateTime.TryParse(this.limitedTimeOfferData.startTime, out this.offerStartTime))
    {
      this.limitedTimeOfferData.packIndex = 0;
    }
    else
    {
      // The offer window opens 6 hours after the configured start, so a parsed midnight becomes
      // 06:00.
      this.offerStartTime = this.offerStartTime.AddHours(6.0);
    }
  }

  public void ButtonGetWeaponsPack()
  {
    this.goldenShopControl.ButtonGetWeaponsPack(this.limitedTimeOfferData.packIndex);
  }

  public void SetPromo()
  {
    if (this.limitedTimeOfferData == null)
      return;
    // The panel is hidden unless every check passes. packIndex must be from 1 to Length, and fewer
    // than daysCount whole days may have passed since the start. The start must not lie in the
    // future, and the pack must not be bought yet. For example, with daysCount 3, the panel is
    // hidden once 3 full days have elapsed.
    if (this.limitedTimeOfferData.packIndex <= 0 || this.limitedTimeOfferData.packIndex > this.specialOfferData.Length || (DateTime.Now - this.offerStartTime).Days >= this.limitedTimeOfferData.daysCount || DateTime.Now < this.offerStartTime || this.CheckWeaponPackPurchased(this.limitedTimeOfferData.packIndex))
    {
      this.specialOfferGroupGo.SetActive(false);
    }
    else
    {
      // packIndex counts from 1, so it is lowered by one to index the array.
      OfferPackData offerPackData = this.specialOfferData[this.limitedTimeOfferData.packIndex - 1];
      this.offerImage.sprite = offerPackData.sprite;
      this.priceText.text = this.iAPManager.GetLocalizedPrice(offerPackData.purchase, true);
      this.specialOfferGroupGo.SetActive(true);
      // The countdown only starts if the panel actually appears in the active hierarchy.
      if (!this.specialOfferGroupGo.activeInHierarchy)
        return;
      this.StartCoroutine(this.Timer());
    }
  }

  private IEnumerator Timer()
  {
    TimeSpan timeSpan = TimeSpan.MaxValue;
    // The offer ends daysCount days after the shifted start time.
    DateTime timeOfferEnd = this.offerStartTime.AddDays(this.limitedTimeOfferData.daysCount);
    // The localized unit labels are fetched once, before the loop.
    string daysStr = LocalizationManager.Instance.GetTextByKey("u_days");
    string hoursStr = LocalizationManager.Instance.GetTextByKey("u_hours");
    string minutesStr = LocalizationManager.Instance.GetTextByKey("u_minutes");
    string secondsStr = LocalizationManager.Instance.GetTextByKey("u_seconds");
    do
    {
      timeSpan = timeOfferEnd - DateTime.Now;
      if (timeSpan.Days > 0)
      {
        // For 1 day, 2 hours, 3 minutes and 4 seconds, this shows 1, 2 and 3 with their unit
        // labels, and 04 with the seconds label. Only the seconds are zero-padded.
        this.timerText.text = string.Format("{0}{1}:{2}{3}:{4}{5}:{6}{7}", timeSpan.Days, daysStr, timeSpan.Hours, hoursStr, timeSpan.Minutes, minutesStr, this.CheckZero(timeSpan.Seconds), secondsStr);
      }
      else
      {
        this.timerText.text = string.Format("{0}{1}:{2}{3}:{4}{5}", timeSpan.Hours, hoursStr, timeSpan.Minutes, minutesStr, this.CheckZero(timeSpan.Seconds), secondsStr);
      }
      yield return this.wait1s;
    }
    while (timeSpan.TotalSeconds > 0);

    // The panel is hidden once the countdown reaches zero.
    this.specialOfferGroupGo.SetActive(false);
  }

  private string CheckZero(int value)
  {
    return value < 10 ? $"0{value}" : $"{value}";
  }

  /// <summary>
  /// Maps a pack number to its purchase flag, which is spread across several player data objects.
  /// Numbers not listed, including 13, give false by themselves.
  /// </summary>
  private bool CheckWeaponPackPurchased(int index)
  {
    bool result = false;
    switch (index)
    {
      case 1:
        result = gameManager.playerData.weaponsPack1;
        break;
      case 2:
        result = gameManager.playerData.weaponsPack2;
        break;
      case 3:
        result = gameManager.playerData.weaponsPack3;
        break;
      case 4:
        result = gameManager.playerData.weaponsPack4;
        break;
      case 5:
        result = gameManager.playerData.weaponsPack5;
        break;
      case 6:
        result = gameManager.playerData.weaponsPack6;
        break;
      case 7:
        result = gameManager.playerDataU1.weaponsPack7;
        break;
      case 8:
        result = gameManager.playerDataU3.weaponsPack8;
        break;
      case 9:
        result = gameManager.playerDataU4.weaponsPack9;
        break;
      case 10:
        result = gameManager.playerDataU1.weaponsPack10;
        break;
      case 11:
        result = gameManager.playerDataU1.weaponsPack11;
        break;
      case 12:
        result = gameManager.playerDataU1.weaponsPack12;
        break;
      case 14:
        result = gameManager.playerDataU5.weaponsPack14;
        break;
      case 15:
        result = gameManager.playerDataU5.weaponsPack15;
        break;
      case 16:
        result = gameManager.playerDataU10.weaponsPack16;
        break;
    }
    // Once weaponsPack13 is set, any index counts as purchased.
    return result || gameManager.playerDataU1.weaponsPack13;
  }

  [Serializable]
  private class LimitedTimeOfferData
  {
    public int packIndex;
    public int daysCount;
    public string startTime;
  }
}
