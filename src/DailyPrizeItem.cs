/*
 * Serializable daily prize entry. The inspector sets its prize type, sprites, coin amount and
 * knife index, while the fields hidden from the inspector keep its UI images, texts, glow object
 * and animator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DailyPrizeItem
{
    public PrizeType type;
    public Sprite knifeSprite;
    public Sprite moneySprite;
    public int moneyAmount;
    public int knifeIndex;

    [HideInInspector]    
    public Image giftImage;
    [HideInInspector]
    public Image borderImage;
    [HideInInspector]
    public Image maskImage;
    [HideInInspector]
    public Image checkImage;
    [HideInInspector]
    public Image arrowImage;
    [HideInInspector]
    public Text coinsCountText;
    [HideInInspector]
    public Text statusText;
    [HideInInspector]
    public GameObject glowGo;
    [HideInInspector]
    public Animator animator;
}
