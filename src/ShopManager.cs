/*
 * Runs the weapon shop screen. It loads the shop item asset, merges the player's saved per-weapon
 * state, novelty, sale flags and ad prices into it, and binds each item to its UI tile. It then
 * repaints the tiles and the detail panel when the selection, coins or ownership change. Awake
 * subscribes to the toggle group and Start paints the shop, so LoadShopData must have filled
 * shopData before InitShop or any method that indexes it. Purchases, rewards and grants change
 * item states, copy them back into the player data lists through SaveShopData, and usually repaint
 * through InitShop. Code that selects an item first demotes the previous selection to Open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utilities;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Its OnChange event is hooked in Awake and routes every tile tap to TglGroupOnChange.
    /// </summary>
    [SerializeField]
    BetterToggleGroup toggleGroup;
    /// <summary>
    /// Tile containers. InitGroup walks their children in the order fixed in LoadShopData, so the
    /// child order from groupL through groupL3 must match the item order in the shop asset.
    /// </summary>
    [SerializeField]
    Transform groupL;
    [SerializeField]
    Transform groupL2;
    [SerializeField]
    Transform groupM;
    [SerializeField]
    Transform groupH;
    [SerializeField]
    Transform groupM2;
    [SerializeField]
    Transform groupM3;
    [SerializeField]
    Transform groupM4;
    [SerializeField]
    Transform groupM5;
    [SerializeField]
    Transform groupM6;
    [SerializeField]
    Transform groupM7;
    [SerializeField]
    Transform groupL3;
    [SerializeField]
    Transform buyButton;
    [SerializeField]
    Transform getCoinsButton;
    [SerializeField]
    Transform watchAdsButton;
    [SerializeField]
    Transform buyButtonUSD;
    [SerializeField]
    Transform playButton;
    [SerializeField]
    Transform siteButton;
    [SerializeField]
    Transform lockedButton;
    [SerializeField]
    Transform dailyPrizeButton;
    [SerializeField]
    Transform achievementButton;
    [SerializeField]
    Text weaponName;
    [SerializeField]
    Image openL;
    [SerializeField]
    Image openM;
    [SerializeField]
    Image openH;
    [SerializeField]
    Image closeM;
    [SerializeField]
    Image closeH;
    [SerializeField]
    Image openX1;
    [SerializeField]
    Image openX2;
    [SerializeField]
    Image openX3;
    [SerializeField]
    Image closeX2;
    [SerializeField]
    Image closeX3;
    [SerializeField]
    Image logo;
    [SerializeField]
    AutoScroller autoScroller;
    /// <summary>
    /// Fraction taken off a sale price, applied as (int)(price - saleRatio * price). With 0.3, a
    /// 100-coin weapon sells for 70.
    /// </summary>
    [SerializeField]
    float saleRatio;
    [SerializeField]
    ParticleSystem buyParticles;
    [SerializeField]
    GameObject loadingGo;
    [SerializeField]
	GameObject weaponNameGo;
	[SerializeField]
	GameObject crossPromoNameGo;
    [SerializeField]
    GameObject getGameButtonGo;
    [SerializeField]
    GameObject promoEffectGo;
    [SerializeField]
    GameObject loginTextGo;

    /// <summary>
    /// Minimum age of the last sale before SetNewSale picks a new one.
    /// </summary>
    TimeSpan saleSpan = new TimeSpan(24, 0, 0);
    /// <summary>
    /// Null until LoadShopData runs; most methods index it without checking.
    /// </summary>
    ShopItems shopData = null;
    /// <summary>
    /// Item shown in the detail panel, which the buy, ad and site buttons act on. TglGroupOnChange,
    /// InitShop (for the selected item) and FinishBuyUSD set it.
    /// </summary>
    ShopItem curItem;
    GameManager gameManager;
    GuiManager guiManager;
    ParticlesManager particlesManager;
    IAPManager iapManager;
    /// <summary>
    /// Running index into shopData while InitGroup binds tiles. It is reset before binding so the
    /// first tile of groupL maps to item 0.
    /// </summary>
    int initIndex = 0;
    /// <summary>
    /// Price of the cheapest closed coin item the player cannot afford, found during InitShop;
    /// RecalcAvailable compares coins against it.
    /// </summary>
    float minCost;
    /// <summary>
    /// Lets LoadShopData skip reloading unless forced; groupsInited keeps tiles from being bound
    /// twice.
    /// </summary>
    bool shopDataLoaded = false;
    bool groupsInited = false;

    /// <summary>
    /// Caches services and subscribes to the toggle group. Taps pass sound true so the tap sound
    /// plays, unlike the call InitShop makes while repainting.
    /// </summary>
    void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        guiManager = ServiceProvider.GuiManager;
        iapManager = ServiceProvider.IAPManager;
        particlesManager = ServiceProvider.ParticlesManager;
        toggleGroup.OnChange += newActive =>
        {
			TglGroupOnChange(newActive, true);
        };
    }

    /// <summary>
    /// InitShop indexes shopData without a check, so this relies on the data already being loaded;
    /// the achievement check runs later as a coroutine.
    /// </summary>
    void Start()
    {
        InitShop(true);
        StartCoroutine(CheckWeaponsAchievmentsSaved());
    }

	/// <summary>
	/// Loads the shop asset and overlays the saved progress onto its items. force repeats the load
	/// and overlay even after a load, while tile binding still happens only once per component.
	/// </summary>
	public void LoadShopData(bool force)
    {
        if(shopDataLoaded && !force)
            return;

        // The asset must exist at Resources/Shop/ShopItems and be a ShopItems; otherwise the cast
        // gives null and the indexing below throws.
        shopData = Resources.Load("Shop/ShopItems") as ShopItems;
        
        // Covers a call that comes before Awake has cached the game manager.
        if(gameManager == null)
            gameManager = ServiceProvider.GameManager;

        List<ItemState> states = gameManager.playerData.weaponStates;
        List<bool> novelty = gameManager.playerData.weaponsNovelty;
        List<bool> sales = gameManager.playerData.weaponsSale;
        List<float> adsPrice = gameManager.playerData.weaponsAdsPrice;

        // Pads the saved lists until they are at least as long as the item array, so this loop and
        // SaveShopData can index every item.
        ShopVersionAdaptation(states, novelty, sales, adsPrice);

        // Saved values match items by position, so items must only be appended to the asset;
        // reordering would shift states onto the wrong weapons.
        for (int i = 0; i < states.Count; i++)
        {
            shopData[i].state = states[i];
            shopData[i].isNew = novelty[i];
            shopData[i].isNowSale = sales[i];
        }

        if(adsPrice.Count == 0)
            return;

        // Ad prices are stored only for Ads-priced items, in item order: the k-th Ads item takes
        // adsPrice[k]. If items 4 and 9 are the only Ads items, they read adsPrice[0] and
        // adsPrice[1].
        int _watchAdsCount = 0;
        for (int i = 0; i < shopData.Length; i++)
        {
            if (shopData[i].priceType == PriceType.Ads)
            {
                shopData[i].price = adsPrice[_watchAdsCount];
                _watchAdsCount++;
            }
        }

        initIndex = 0;

        // The groups are bound in this order, and the order sets which item index each tile maps
        // to.
        if (!groupsInited)
        {
            InitGroup(groupL);
            InitGroup(groupL2);
            InitGroup(groupM);
            InitGroup(groupH);
            InitGroup(groupM2);
            InitGroup(groupM3);
            InitGroup(groupM4);
            InitGroup(groupM5);
            InitGroup(groupM6);
            InitGroup(groupM7);
            InitGroup(groupL3);
            groupsInited = true;
        }

        shopDataLoaded = true;
    }

    /// <summary>
    /// Copies the runtime item state back into the player data lists, then saves locally and to the
    /// cloud if asked. TglGroupOnChange passes false so only the in-memory lists change.
    /// </summary>
    void SaveShopData(bool savePlayerData = true, bool saveInCloud = false)
    {
        List<ItemState> states = gameManager.playerData.weaponStates;
        List<bool> novelty = gameManager.playerData.weaponsNovelty;
        List<bool> sales = gameManager.playerData.weaponsSale;
        List<float> adsPrice = gameManager.playerData.weaponsAdsPrice;
        int _watchAdsCount = 0;

        // A list with zero or one entry is treated as unfilled and rebuilt with one entry per
        // item. Otherwise entries are overwritten in place, which relies on LoadShopData having
        // padded the list to the item count.
        if (states.Count > 1)
        {
            for (int i = 0; i < shopData.Length; i++)
            {
                states[i] = shopData[i].state;
                novelty[i] = shopData[i].isNew;
                sales[i] = shopData[i].isNowSale;
            }
        }
        else
        {
            states.Clear();
            novelty.Clear();
            sales.Clear();
            for (int i = 0; i < shopData.Length; i++)
            {
                states.Add(shopData[i].state);
                novelty.Add(shopData[i].isNew);
                sales.Add(shopData[i].isNowSale);
            }
        }

        // Same positional mapping as in LoadShopData: the k-th Ads item writes slot k.
        if (adsPrice.Count > 0)
        {
            for (int i = 0; i < shopData.Length; i++)
            {
                if (shopData[i].priceType == PriceType.Ads)
                {
                    adsPrice[_watchAdsCount] = shopData[i].price;
                    _watchAdsCount++;
                }
            }
        }
        else
        {
            adsPrice.Clear();
            for (int i = 0; i < shopData.Length; i++)
            {
                if (shopData[i].priceType == PriceType.Ads)
                {
                    adsPrice.Add(shopData[i].price);
                    _watchAdsCount++;
                }
            }
        }

        if(savePlayerData)
            gameManager.SavePlayerData();

        if(saveInCloud)
            gameManager.SaveInCloud();
    }

    /// <summary>
    /// Binds each child tile of group, in hierarchy order, to the next item and caches its UI
    /// parts. Every tile needs children named Background, Price, New, Video, USD, Sale and Number,
    /// or Find returns null and GetComponent throws.
    /// </summary>
    void InitGroup(Transform group)
    {
        foreach (Transform t in group)
        {
            ShopItem item = shopData[initIndex];
            item.stateImage = t.Find("Background").GetComponent<Image>();
            // The tile's starting sprite becomes the closed look, and InitShop switches between it
            // and imageOpened.
            item.imageClosed = item.stateImage.sprite;
            item.toggle = t.GetComponent<Toggle>();
            item.priceText = t.Find("Price").GetComponent<Text>();
            item.priceText.text = item.price.ToString();
            item.isNewImage = t.Find("New").GetComponent<Image>();
            item.isVideoCostImage = t.Find("Video").GetComponent<Image>();
            item.isUSDCostImage = t.Find("USD").GetComponent<Image>();
            item.saleImage = t.Find("Sale").GetComponent<Image>();
            item.numberText = t.Find("Number").GetComponent<Text>();
            // Convert.ToInt32 throws a FormatException unless the Number text is an integer.
            // Elsewhere number - 1 is used as the weapon index for the preview and weapon change
            // calls.
            item.number = Convert.ToInt32(item.numberText.text);
            initIndex++;
        }
    }

    /// <summary>
    /// Rotates the sale among the items the asset reports as closed in game, and picks a new one
    /// once saleSpan has passed since the last pick.
    /// </summary>
    void SetNewSale()
    {
        ShopItem[] closedInGame = shopData.GetClosedInGame();
        ShopItem nowSale = shopData.GetNowSale();
        // A sale item the player has since obtained loses its sale flag.
        if (nowSale != null && nowSale.state != ItemState.Closed)
            nowSale.isNowSale = false;
        // If nothing is closed in game, no new sale starts.
        if (closedInGame.Length == 0)
            return;

        DateTime now = DateTime.UtcNow;
        DateTime lastSaleDT = gameManager.playerData.lastNewSale;
        bool noSaleNow = nowSale == null;
        bool timePassed = now - lastSaleDT > saleSpan;
        if(timePassed)
            timePassed = DateTime.UtcNow - lastSaleDT > saleSpan;

        // A random item is picked when there is no sale or the span has passed, and the time is
        // stored so the next rotation waits a full span. With a 24-hour span, a sale picked 25
        // hours ago is replaced and one picked 23 hours ago stays.
        if (noSaleNow | timePassed)
        {
            int r = UnityEngine.Random.Range(0, closedInGame.Length);
            if (nowSale != null)
            {
                nowSale.isNowSale = false;
                // Restores the full price text on the old sale tile, because InitShop rewrites the
                // text only for items now on sale.
                nowSale.priceText.text = nowSale.price.ToString();
            }
            closedInGame[r].isNowSale = true;
            gameManager.playerData.lastNewSale = now;
        }
    }

	/// <summary>
	/// Repaints only while the weapons screen is showing and the swipe tutorial is off; otherwise
	/// it does nothing.
	/// </summary>
	public void NeedInitShop (bool isOnSelected = true)
    {
        if (guiManager.GetCurrentGuiState() != GuiState.Weapons || gameManager.playerData.swipeTutor)
            return;

		InitShop (isOnSelected);
	}

    /// <summary>
    /// Repaints every tile from its state, price type, coin balance and sale flag, and recomputes
    /// minCost. isOnSelected turns on the selected tile's toggle, refreshes the detail panel and
    /// scrolls to that tile.
    /// </summary>
    public void InitShop(bool isOnSelected)
    {
        // Starts at the largest int so the first closed coin item the player can't afford sets it.
        minCost = int.MaxValue;
        // The sale rotates first so the loop below paints the current sale.
        SetNewSale();
        // Hidden here and shown again only if the loop finds a closed cross-promo item.
        promoEffectGo.SetActive(false);
        int coins;

		for (int i = 0; i < shopData.Length; i++)
        {
            ShopItem item = shopData[i];
            item.toggle.interactable = true;

            switch(item.state)
            {
                case ItemState.Open:
                    item.stateImage.sprite = item.imageOpened;
                    item.stateImage.color = shopData.bgOpenColor;
                    item.priceText.enabled = false;
                    item.isVideoCostImage.enabled = false;
                    item.isUSDCostImage.enabled = false;
                    break;
                case ItemState.Closed:
                    item.stateImage.sprite = item.imageClosed;
                    item.stateImage.color = shopData.bgCloseColor;
                    // Closed items never show the new badge.
                    item.isNew = false;
                    item.toggle.isOn = false;

                    switch(item.priceType)
                    {
                        case PriceType.Ads:
                            item.priceText.enabled = true;
                            item.priceText.color = shopData.availableColorAds;
                            item.isVideoCostImage.enabled = true;
                            IncreaseText(ref item.priceText);
                            break;
                        case PriceType.Coins:
                            // The coin price shows only for unlocked items sold for coins. The
                            // grey color is replaced below if the item is affordable or on sale.
                            if (!item.locked && item.itemType == ItemType.Selling)
                            {
                                item.priceText.enabled = true;
                            }
                            item.priceText.color = shopData.nonAvailableColor;
                            break;
                        case PriceType.USD:
                            item.priceText.enabled = true;
                            item.priceText.color = shopData.availableColorUSD;
                            // USD tiles show the store's localized price string instead of the
                            // numeric price.
                            item.priceText.text = iapManager.GetLocalizedPrice(item.purchaseId, true);
                            break;
                    }

                    break;
                case ItemState.Selected:
                    curItem = item;
                    item.stateImage.sprite = item.imageOpened;
                    item.stateImage.color = shopData.bgOpenColor;
                    item.priceText.enabled = false;
                    item.isVideoCostImage.enabled = false;
                    item.isUSDCostImage.enabled = false;
                    if (isOnSelected)
                    {
                        item.toggle.isOn = true;
						// Passing sound false keeps repainting silent. The call also makes the
						// selected item curItem and refreshes the detail panel.
						TglGroupOnChange (item.toggle, false);
                        autoScroller.SetScrolState(i + 1);
                    }
                    break;
            }

            item.isNewImage.enabled = item.isNew;
            coins = gameManager.Coins;
            // Coin coloring, minCost and sale text apply to every item priced in coins, whatever
            // its state.
            if (item.priceType != PriceType.Ads && item.priceType != PriceType.USD)
            {
                if (item.price <= coins)
                {
                    item.priceText.color = shopData.availableColor;
                }
                else if ((item.price < minCost && item.state == ItemState.Closed) || minCost == 0)
                {
                    minCost = item.price;
                    RecalcAvailable(gameManager.Coins);
                }

                if (item.isNowSale)
                {
                    item.priceText.color = shopData.saleColor;
                    // Shows the truncated sale price: price 150 with saleRatio 0.25 gives
                    // (int)112.5 = 112.
                    item.priceText.text = string.Format("{0}",
                        (int)(item.price - saleRatio * item.price));
                    item.saleImage.enabled = true;
                }
                else
                {
                    item.saleImage.enabled = false;
                }

                // A closed cross-promo item shows no price and no sale badge, and finding one
                // turns the promo effect on.
                if (Singleton<CrossPromoControl>.Instance.IsCrossPromoKnife(i))
                {
                    if(item.state == ItemState.Closed)
                    {
                        item.saleImage.enabled = false;
                        item.priceText.color = shopData.freeColor;
                        item.priceText.text = string.Empty;
                        promoEffectGo.SetActive(true);
                    }
                }
            }
        }

        // Makes sure something is selected by falling back to item 0. This runs after painting, so
        // that tile's look updates on the next InitShop.
        if (shopData.GetSelected() == null)
            shopData[0].state = ItemState.Selected;
    }

    /// <summary>
    /// Charges the sale or full price of curItem, makes it the selected weapon, plays the feedback,
    /// repaints and saves locally and to the cloud. FinishBuyUSD calls it with the price set to 0,
    /// and GetPriceReward calls it when the ad count reaches zero, so no coins are spent in either
    /// case.
    /// </summary>
    public void BuyButton()
    {
        // Uses the same truncated sale formula as the tile text, so the charge matches the price
        // shown.
        float price = curItem.isNowSale ? (int)(curItem.price - saleRatio * curItem.price) : curItem.price;
        curItem.isNowSale = false;

        gameManager.SpendMoney((int)price);

        // The previous selection is demoted before curItem is selected, so only one item stays
        // selected.
        ShopItem _selected = shopData.GetSelected();
        if (_selected != null)
            _selected.state = ItemState.Open;

        curItem.state = ItemState.Selected;
        particlesManager.EmitCoins(buyParticles);
        SoundManager.Play("guiBuyKnife");
        Singleton<AchivmentsControl>.Instance.CheckWeapon(curItem.number);
        InitShop(true);
        SaveShopData(true, true);
        Singleton<DailyQuestsControl>.Instance.ShopBuy();
    }

    /// <summary>
    /// Grants item without spending coins, repainting or saving; the callers do those. The new
    /// badge is held back during the swipe tutorial, and setSelected moves the selection to the
    /// item.
    /// </summary>
    void GetWeapon(ShopItem item, bool setSelected = false, bool isNew = false)
    {
        item.state = ItemState.Open;
        item.isNowSale = false;
        item.isNew = isNew && !gameManager.playerData.swipeTutor;

        if (setSelected)
        {
            ShopItem _selected = shopData.GetSelected();
            if (_selected != null)
                _selected.state = ItemState.Open;

            item.state = ItemState.Selected;
        }

        Singleton<AchivmentsControl>.Instance.CheckWeapon(item.number);
    }

    /// <summary>
    /// Grants the listed item indexes, skipping locked or already owned ones. It also removes each
    /// index from the subscription and premium grant lists, so locking those grants later won't
    /// take these items back.
    /// </summary>
    public void GetWeaponsPack(int[] indexes)
    {
        if (shopData == null)
            LoadShopData(false);

        ShopItem _selected = shopData.GetSelected();
        foreach (int i in indexes)
        {
            if (shopData[i].state == ItemState.Closed && !shopData[i].locked)
                GetWeapon(shopData[i], false, true);

            if (gameManager.playerDataU5.subscriptionWeapons.Contains(i))
                gameManager.playerDataU5.subscriptionWeapons.Remove(i);

            if (gameManager.playerDataU8.premiumWeapons.Contains(i))
                gameManager.playerDataU8.premiumWeapons.Remove(i);
        }

        // Restores the selection captured before the loop.
        _selected.state = ItemState.Selected;
        SaveShopData(true, true);
    }

    /// <summary>
    /// Grants every item except index 3, without new badges. It then empties the subscription and
    /// premium grant lists, so the lock methods will not close these items later.
    /// </summary>
    public void GetAllWeapons()
    {
        ShopItem _selected = shopData.GetSelected();

        for (int i = 0; i < shopData.Length; i++)
        {
            if(i == 3)
                continue;
            
            GetWeapon(shopData[i]);
        }

        // GetWeapon set every granted item to Open, including the selected one, so its selection
        // is restored here.
        _selected.state = ItemState.Selected;
        gameManager.playerDataU5.subscriptionWeapons.Clear();
        gameManager.playerDataU8.premiumWeapons.Clear();
        SaveShopData(true, true);
    }

    /// <summary>
    /// Fixed indexes into shopData, passed to GetWeaponsPack.
    /// </summary>
    public void GetDailyPrizePack()
    {   
        int[] indexes = {
            65,
            64,
            63,
            62,
            61,
            60
        };

        GetWeaponsPack(indexes);
    }

    public void GetAchievementPack()
    {
        int[] indexes = {
            102,
            103,
            104,
            105,
            106,
            107,
            108,
            109,
            110,
            111,
            112,
            113
        };

        GetWeaponsPack(indexes);
    }

    /// <summary>
    /// Closes every DailyGift item, and selects item 0 if one of them was selected. Nothing is
    /// saved or repainted here.
    /// </summary>
    public void LockDailyPrizePack()
    {
        ShopItem _selected = shopData.GetSelected();

        for (int i = 0; i < shopData.Length; i++)
        {
            if (shopData[i].itemType == ItemType.DailyGift)
            {
                if(shopData[i] == _selected)
                    shopData[0].state = ItemState.Selected;

                shopData[i].state = ItemState.Closed;
            }
        }
    }

    /// <summary>
    /// Resets the shop so only item 0 is owned and selected. Like LockDailyPrizePack, it neither
    /// saves nor repaints.
    /// </summary>
    public void LockAllWeapons()
    {
        shopData[0].state = ItemState.Selected;
        for (int i = 1; i < shopData.Length; i++)
        {
            shopData[i].state = ItemState.Closed;
        }
    }

    /// <summary>
    /// Shows a rewarded video, and its completion callback lowers the ad count of curItem through
    /// GetPriceReward.
    /// </summary>
    public void WatchAdsButton()
    {
        Debug.LogError("T_T");
        SoundManager.Play("guiTap");

        gameManager.ShowRewardedVideo(() =>
        {
            GetPriceReward();
        }, "WeaponsVideo");
    }

    /// <summary>
    /// For ad-priced items, price counts the videos still needed, and each reward takes one off. At
    /// zero the item is bought through BuyButton, which charges (int)0 coins. With price 3 the item
    /// needs three rewards; after the second the tile reads 1 and the count is saved locally only.
    /// </summary>
    void GetPriceReward()
    {
        // The reward applies only if curItem is still a closed, unlocked ad item when the callback
        // runs.
        if (curItem.priceType != PriceType.Ads || curItem.state != ItemState.Closed || curItem.locked)
            return;

        curItem.price--;
        if (curItem.price == 0f)
        {
            BuyButton();
        }
        else
        {
            curItem.priceText.text = curItem.price.ToString();
            IncreaseText(ref curItem.priceText);
            SaveShopData(true, false);
        }

        // The analytics event is sent for every reward that passes the guard, including the one
        // that completes the purchase.
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponAdsEvent(curItem.name);
    }

    /// <summary>
    /// Grants every closed, unlocked ad-priced item and saves locally; no repaint follows.
    /// </summary>
    public void GetVideoCostWeapons()
    {
        for (int i = 0; i < shopData.Length; i++)
        {
            if (shopData[i].priceType == PriceType.Ads && shopData[i].state == ItemState.Closed && !shopData[i].locked)
                GetWeapon(shopData[i]);
        }
        SaveShopData();
    }

    public void GetUSDCostWeapons()
    {
        for (int i = 0; i < shopData.Length; i++)
        {
            if (shopData[i].priceType == PriceType.USD && shopData[i].state == ItemState.Closed && !shopData[i].locked)
                GetWeapon(shopData[i]);
        }
        SaveShopData();
    }

    /// <summary>
    /// Grants closed, unlocked USD and ad items and records each index in the subscription list, so
    /// LockProfessionalClubWeapons can later close exactly those. The repaint goes through
    /// NeedInitShop with isOnSelected false.
    /// </summary>
    public void GetProfessionalClubWeapons()
    {
        for (int i = 0; i < shopData.Length; i++)
        {
            if ((shopData[i].priceType == PriceType.USD || shopData[i].priceType == PriceType.Ads) && shopData[i].state == ItemState.Closed && !shopData[i].locked)
            {
                GetWeapon(shopData[i]);
                // The Contains check keeps the indexes unique across repeated grants.
                if(!gameManager.playerDataU5.subscriptionWeapons.Contains(i))
                    gameManager.playerDataU5.subscriptionWeapons.Add(i);
            }
        }
        NeedInitShop(false);
    }

    /// <summary>
    /// Closes every item recorded in the subscription list, moving the selection to item 0 if it
    /// was one of them, then clears the list and repaints. Items granted any other way stay owned,
    /// since only recorded indexes are closed.
    /// </summary>
    public void LockProfessionalClubWeapons()
    {
        ShopItem _selected = shopData.GetSelected();

        List<int> indexes = gameManager.playerDataU5.subscriptionWeapons;
        int _indexesCount = indexes.Count;
        for (int i = 0; i < _indexesCount; i++)
        {
            if(shopData[indexes[i]] == _selected)
                shopData[0].state = ItemState.Selected;

            shopData[indexes[i]].state = ItemState.Closed;
        }

        gameManager.playerDataU5.subscriptionWeapons.Clear();
        NeedInitShop();
    }

    /// <summary>
    /// Same pattern as the subscription grant, but uses IsPremiumWeapon and the premium list.
    /// </summary>
    public void GetPremiumWeapons()
    {
        for (int i = 0; i < shopData.Length; i++)
        {
            if (IsPremiumWeapon(i) && shopData[i].state == ItemState.Closed && !shopData[i].locked)
            {
                GetWeapon(shopData[i]);
                if(!gameManager.playerDataU8.premiumWeapons.Contains(i))
                    gameManager.playerDataU8.premiumWeapons.Add(i);
            }
        }
        NeedInitShop(false);
    }

    /// <summary>
    /// Mirrors LockProfessionalClubWeapons, using the premium list.
    /// </summary>
    public void LockPremiumWeapons()
    {
        ShopItem _selected = shopData.GetSelected();

        List<int> indexes = gameManager.playerDataU8.premiumWeapons;
        int _indexesCount = indexes.Count;
        for (int i = 0; i < _indexesCount; i++)
        {
            if(shopData[indexes[i]] == _selected)
                shopData[0].state = ItemState.Selected;
                
            shopData[indexes[i]].state = ItemState.Closed;
        }

        gameManager.playerDataU8.premiumWeapons.Clear();
        NeedInitShop();
    }

    /// <summary>
    /// Starts a store purchase; the completed purchase comes back through FinishBuyUSD.
    /// </summary>
    public void BuyButtonUSD()
    {
        iapManager.PurchaseWeapon(curItem.purchaseId);
    }

    /// <summary>
    /// Completes a store purchase. Away from the weapons screen or during the swipe tutorial, the
    /// item is only granted, with no repaint or save. Otherwise it becomes curItem and goes through
    /// BuyButton with price 0, so it costs nothing and ends up selected, repainted and saved.
    /// </summary>
    public void FinishBuyUSD(Purchase item)
    {
        if (guiManager.GetCurrentGuiState() != GuiState.Weapons || gameManager.playerData.swipeTutor)
        {
            ShopItem _item = shopData.GetByPurchaseId(item);
            GetWeapon(_item);
            return;
        }

        curItem = shopData.GetByPurchaseId(item);
        curItem.price = 0f;
        BuyButton();
    }

    /// <summary>
    /// Grants the item at index if it is closed. During the swipe tutorial it only becomes Open;
    /// otherwise it becomes the selected weapon with the new badge and the game is told to switch
    /// weapons. In both cases it is saved locally and to the cloud.
    /// </summary>
    public void SetNew(int index)
    {
        ShopItem item = shopData[index];
        if(item == null)
            return;
        
        if(item.state == ItemState.Closed)
        {
            if (gameManager.playerData.swipeTutor)
            {
                item.state = ItemState.Open;
            }
            else
            {
                item.isNew = true;
                ShopItem _selected = shopData.GetSelected();
                if(_selected != null)
                    _selected.state = ItemState.Open;

                item.state = ItemState.Selected;
                // The weapon change event takes number - 1 as the weapon index.
                EventManager.ChangeWeapon(item.number - 1, item.coinsRatio, item.weight);
            }

            Singleton<AchivmentsControl>.Instance.CheckWeapon(shopData[index].number);
            item.isNowSale = false;
            SaveShopData(true, true);
        }
    }

    /// <summary>
    /// True when the item is Open or Selected.
    /// </summary>
    public bool Exists(int index)
    {
        return shopData[index].state != ItemState.Closed;
    }

    /// <summary>
    /// Handles a tile becoming active. An owned tile becomes the selected weapon and the game is
    /// notified; a closed tile only shows its details. The detail panel is refreshed for the new
    /// item, its new badge is cleared, and the lists are updated without saving.
    /// </summary>
    void TglGroupOnChange(Toggle newActive, bool sound = true)
    {
        ShopItem item = shopData.GetShopItem(newActive);
        // When moving from the selected item to another owned one, the old item is demoted here,
        // so the GetSelected call below finds nothing left to demote.
        if (curItem.state == ItemState.Selected && item.state == ItemState.Open)
            curItem.state = ItemState.Open;
        else if (curItem.state == ItemState.Closed && item.state == ItemState.Closed)
            curItem.state = ItemState.Closed;

        curItem = item;
        // A closed tile leaves the current selection as it is, so previewing an unowned weapon
        // doesn't unequip the owned one.
        if(curItem.state == ItemState.Open)
        {
            ShopItem _selected = shopData.GetSelected();
            if(_selected != null)
                _selected.state = ItemState.Open;
                
            curItem.state = ItemState.Selected;
        }

        if (curItem.state == ItemState.Selected)
            EventManager.ChangeWeapon(curItem.number - 1, curItem.coinsRatio, item.weight);

        SetWeightSpecs(curItem.weight);
        SetCoinsRatioSpecs(curItem.coinsRatio);
        SetStateSpecs(curItem.state);

        if (curItem.isNew)
            curItem.isNew = false;
        
		if (sound)
			SoundManager.Play ("guiTap");

        // Only the in-memory lists change; no save is triggered.
        SaveShopData(false);
        gameManager.NextTutor(false);
    }

    /// <summary>
    /// Fills a three-step weight display: L lights one open image, M two and H three. closeM and
    /// closeH show exactly when openM and openH are hidden. Any other value leaves the images
    /// unchanged.
    /// </summary>
    void SetWeightSpecs(Weight weight)
    {
        switch (weight)
        {
            case Weight.L:
                openL.enabled = true;
                openM.enabled = false;
                openH.enabled = false;
                closeM.enabled = true;
                closeH.enabled = true;
                break;
            case Weight.M:
                openL.enabled = true;
                openM.enabled = true;
                openH.enabled = false;
                closeM.enabled = false;
                closeH.enabled = true;
                break;
            case Weight.H:
                openL.enabled = true;
                openM.enabled = true;
                openH.enabled = true;
                closeM.enabled = false;
                closeH.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Same three-step pattern for the coins ratio: x1 lights one open image, x2 two and x3 three,
    /// and each close image shows when its open image is hidden.
    /// </summary>
    void SetCoinsRatioSpecs(CoinsRatio ratio)
    {
        switch (ratio)
        {
            case CoinsRatio.x1:
                openX1.enabled = true;
                openX2.enabled = false;
                openX3.enabled = false;
                closeX2.enabled = true;
                closeX3.enabled = true;
                break;
            case CoinsRatio.x2:
                openX1.enabled = true;
                openX2.enabled = true;
                openX3.enabled = false;
                closeX2.enabled = false;
                closeX3.enabled = true;
                break;
            case CoinsRatio.x3:
                openX1.enabled = true;
                openX2.enabled = true;
                openX3.enabled = true;
                closeX2.enabled = false;
                closeX3.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Rebuilds the detail panel for curItem. It resets all controls, then shows the single action
    /// that fits the item's state, lock, item type, price type and affordability, and gives the 3D
    /// preview the open or closed look.
    /// </summary>
    void SetStateSpecs(ItemState state)
    {
        int coins = gameManager.Coins;

        weaponName.text = string.Format("{0}", curItem.name);
        // The weapon name shows unless the cross-promo branch swaps it for its own; every action
        // control is hidden first so each state below enables only its own.
        weaponNameGo.SetActive(true);
        crossPromoNameGo.SetActive(false);
        logo.gameObject.SetActive(false);
        siteButton.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(false);
        getCoinsButton.gameObject.SetActive(false);
        watchAdsButton.gameObject.SetActive(false);
        buyButtonUSD.gameObject.SetActive(false);
        playButton.gameObject.SetActive(false);
        lockedButton.gameObject.SetActive(false);
        dailyPrizeButton.gameObject.SetActive(false);
        achievementButton.gameObject.SetActive(false);
        loadingGo.SetActive(false);
        getGameButtonGo.SetActive(false);
        loginTextGo.SetActive(false);

        // The cross-promo lookup uses number - 1 as the item index.
        bool isCrossPromoKnife = Singleton<CrossPromoControl>.Instance.IsCrossPromoKnife(curItem.number-1);
        Singleton<CrossPromoControl>.Instance.ActivateHeroes(isCrossPromoKnife);
        
        switch (state)
        {
            case ItemState.Open :
            case ItemState.Selected :
                playButton.gameObject.SetActive(true);
                Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Open, curItem.state);
                break;
            case ItemState.Closed :
                if(isCrossPromoKnife)
                {
                    Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Open, curItem.state);
                    weaponNameGo.SetActive(false);
                    crossPromoNameGo.SetActive(true);

                    // The get-game button shows when the user is signed in or has never pressed
                    // it; otherwise the login text shows in its place.
                    bool needShowGetGameButton = gameManager.IsFirebaseUserSigned || !Singleton<CrossPromoControl>.Instance.AlreadyPushButtonGetGame;
                    getGameButtonGo.SetActive(needShowGetGameButton);
                    loginTextGo.SetActive(!needShowGetGameButton);
                    break;
                }
                
                // The cases are checked in priority order: locked, daily gift, achievement,
                // affordable for coins, then a fallback by price type.
                if (curItem.locked)
                {
                    Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Closed, curItem.state);
                    lockedButton.gameObject.SetActive(true);
                }
                else if (curItem.state == ItemState.Closed && curItem.itemType == ItemType.DailyGift)
                {
                    Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Closed, curItem.state);
                    dailyPrizeButton.gameObject.SetActive(true);
                }
                else if (curItem.state == ItemState.Closed && curItem.itemType == ItemType.Achievement)
                {
                    Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Closed, curItem.state);
                    achievementButton.gameObject.SetActive(true);
                }
                else if ((curItem.price <= coins || (curItem.isNowSale && (int)(curItem.price - saleRatio * curItem.price) <= coins))
                    && curItem.priceType != PriceType.Ads && curItem.priceType != PriceType.USD)
                {
                    // Reached when coins cover the full price or the truncated sale price. With
                    // 100 coins, a 120-coin item at saleRatio 0.25 costs 90 and gets the buy
                    // button.
                    buyButton.gameObject.SetActive(true);
                    // The button copies the tile's price text, which InitShop set to the sale
                    // price when the item is on sale.
                    buyButton.GetChild(0).GetComponent<Text>().text = curItem.priceText.text;
                    Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Open, curItem.state);
                }
                else
                {
                    if (curItem.priceType != PriceType.Ads && curItem.priceType != PriceType.USD)
                    {
                        getCoinsButton.gameObject.SetActive(true);
                        Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Closed, curItem.state);
                    }
                    else if (curItem.priceType == PriceType.Ads)
                    {
                        // Without a loaded video the loading indicator replaces the button;
                        // SetWatchAdsButtonActive swaps them when availability changes.
                        if (gameManager.IsRewardedVideoLoaded())
                            watchAdsButton.gameObject.SetActive(true);
                        else
                        {
                            loadingGo.SetActive(true);
                            watchAdsButton.gameObject.SetActive(false);
                        }

                        Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Open, curItem.state);
                    }
                    else if (curItem.priceType == PriceType.USD)
                    {
                        // A null localized price hides the buy button, which leaves no action
                        // shown.
                        string price = iapManager.GetLocalizedPrice(curItem.purchaseId, false);
                        if (price != null)
                        {
                            buyButtonUSD.gameObject.SetActive(true);
                            buyButtonUSD.GetChild(0).GetComponent<Text>().text = price;
                        }
                        else buyButtonUSD.gameObject.SetActive(false);
                        Singleton<WeaponPreview3D>.Instance.SetWeapon(curItem.number - 1, ItemState.Open, curItem.state);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Called when rewarded video availability changes. It acts only while the panel shows a
    /// closed, unlocked ad item, so the ad button never appears for other items.
    /// </summary>
    public void SetWatchAdsButtonActive(bool available)
    {
        if (curItem.priceType == PriceType.Ads && curItem.state == ItemState.Closed && !curItem.locked)
        {
            loadingGo.SetActive(!available);
            watchAdsButton.gameObject.SetActive(available);
        }
    }

    public void VisitWeaponSite()
    {
        Debug.LogError("HHHHHHH");
        // Opens the current item's site URL with the platform's default handler.
        Application.OpenURL(curItem.site);
    }

    /// <summary>
    /// Notifies only when minCost is nonzero and the coins reach it. With minCost 60, 75 coins
    /// triggers the weapons button animation and 59 coins does nothing.
    /// </summary>
    public void RecalcAvailable(int coins)
    {
        if (coins >= minCost && minCost != 0f)
        {
            WeaponsShopButtonNotify();
        }
    }

    public int AllWeaponsCount()
    {
        return shopData.Length;
    }

    /// <summary>
    /// Animates the weapons button at once; the coroutine shows the sign one second later.
    /// </summary>
    public void WeaponsShopButtonNotify()
    {
        guiManager.WeaponsButtonAnim(true);
        StartCoroutine(SignWeaponsWithPause());
    }

    IEnumerator SignWeaponsWithPause()
    {
        yield return new WaitForSeconds(1);
        guiManager.SignWeapons(true);
    }

    public bool IsAvailableRewardWeapons()
    {
        return shopData.GetAllClosedNonDonateWeapons().Length > 0;
    }

    /// <summary>
    /// Picks a random closed non-donate item and returns its shopData index. The int overload of
    /// Random.Range excludes the upper bound, so every candidate can be picked. Callers should
    /// check IsAvailableRewardWeapons first, since an empty array makes the indexing throw.
    /// </summary>
    public int TakeFightRewardIndex()
    {
        ShopItem[] _checkedItems = shopData.GetAllClosedNonDonateWeapons();

        int _randIndex = UnityEngine.Random.Range(0, _checkedItems.Length);

        return shopData.GetShopItemIndex(_checkedItems[_randIndex]);
    }

    /// <summary>
    /// Trims the text and, if it is longer than one character, appends two spaces; a
    /// single-character text is not written back. "12" becomes "12  " and "5" stays as it is.
    /// </summary>
    void IncreaseText(ref Text text)
    {
        string _newText = text.text.Trim();
        if (_newText.Length > 1)
        {
            _newText += "  ";
            text.text = _newText;
        }
    }

    /// <summary>
    /// Five seconds after start, awards achievement 14 if the first 12 items are owned, then 19 if
    /// every item is owned. The first closed item found ends the check, and it needs at least 12
    /// items.
    /// </summary>
    IEnumerator CheckWeaponsAchievmentsSaved()
    {
        yield return new WaitForSeconds(5f);
        {
            for (int i = 0; i < 12; i++)
            {
                if(shopData[i].state == ItemState.Closed)
                    yield break;
            }

            Singleton<AchivmentsControl>.Instance.SetAchievment(14);

            for (int i = 12; i < shopData.Length; i++)
            {
                if(shopData[i].state == ItemState.Closed)
                    yield break;
            }

            Singleton<AchivmentsControl>.Instance.SetAchievment(19);
        }
    }

    /// <summary>
    /// Pads the saved lists when the asset has more items than the saved data: new entries start
    /// Closed, not new and not on sale. A longer saved list gives a negative count, so nothing is
    /// added or removed.
    /// </summary>
    void ShopVersionAdaptation(List<ItemState> states, List<bool> novelty, List<bool> sales, List<float> adsPrice)
    {
        if(states.Count != shopData.Length)
        {
            int _lostsCount = shopData.Length - states.Count;
            for (int i = 0; i < _lostsCount; i++)
            {
                states.Add(ItemState.Closed);
                novelty.Add(false);
                sales.Add(false);
            }
        }

        // Appends asset prices for the Ads items beyond the saved count. If the saved adsPrice has
        // 2 entries and the asset has 4 Ads items, the third and fourth append their prices.
        if (adsPrice.Count != shopData.GetAllVideoCostWeaponsCount())
        {
            int _watchAdsCount = 0;
            for (int i = 0; i < shopData.Length; i++)
            {
                if (shopData[i].priceType == PriceType.Ads)
                {
                    _watchAdsCount++;
                    if(_watchAdsCount > adsPrice.Count)
                        adsPrice.Add(shopData[i].price);
                }
            }
        }
    }

    /// <summary>
    /// Tests i + 1, not i, against fifteen fixed values, so the case 7 entry matches item index 6.
    /// </summary>
    bool IsPremiumWeapon(int i)
    {
        switch (i + 1)
        {
            case 37:
            case 38:
            case 42:
            case 43:
            case 45:
            case 48:
            case 23:
            case 26:
            case 57:
            case 60:
            case 7:
            case 18:
            case 30:
            case 73:
            case 94:
                return true;
            default:
                return false;
        }
    }
}
