/*
 * Defines the three achievement states and a serializable achievement record. The record holds the
 * reward, target, sprites and description style set in the inspector, plus UI references and
 * progress hidden from it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public enum AchivmentState
{
    Closed,
    Open,
    Rewarded
}

[Serializable]
public class Achivment
{
    /// <summary>
    /// Unity does not save this field, so each loaded record starts Closed until code changes it.
    /// </summary>
    [NonSerialized]
    public AchivmentState state = AchivmentState.Closed;
    public string name;
    public RewardType rewardType;
    public int reward;
    public int target;
    public Sprite imagePreview;
    public Sprite imageOpened;
    public Color descriptionFontColor = Color.white;
    public FontStyle descriptionFontStyle;

    [HideInInspector]
    public Toggle toggle;
    [HideInInspector]
    public Image stateImage;
    [HideInInspector]
    public Image checkImage;    
    [HideInInspector]
    public bool isNew;
    [HideInInspector]
    public Image isNewImage;
    [HideInInspector]
    public int curProgress;
}
