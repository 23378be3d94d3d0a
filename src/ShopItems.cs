/*
 * Keeps the shop's item list and its UI colours in an asset, and answers queries over the items by
 * toggle, selection state, purchase id, sale flag, lock and price type. Each query scans the list
 * in order and returns the first match or a filtered array. Item state, imageClosed and isNew are
 * not serialized, so they start from their defaults when the asset loads and are set at runtime,
 * for instance by Reset.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ShopItems", menuName = "Shop/ShopItems")]
public class ShopItems : ScriptableObject
{
    public Color32 availableColor;
    public Color32 nonAvailableColor;
    public Color32 availableColorAds;
    public Color32 availableColorUSD;
    public Color32 saleColor;
    public Color32 bgCloseColor;
    public Color32 bgOpenColor;
    public Color32 freeColor;

    [SerializeField] private ShopItem[] list;

    public ShopItem this[int index]
    {
        get { return list[index]; }
        set { list[index] = value; }
    }

    public int Length => list.Length;

    public ShopItem GetShopItem(Toggle toggle)
    {
        return list.Where(x => x.toggle == toggle)
            .Select(x => x)
            .FirstOrDefault();
    }

    /// <summary>
    /// If several items are Selected, the first in list order wins; null comes back when none is.
    /// </summary>
    public ShopItem GetSelected()
    {
        return list.Where(x => x.state == ItemState.Selected)
            .Select(x => x)
            .FirstOrDefault();
    }

    public ShopItem GetByPurchaseId(Purchase id)
    {
        return list.Where(x => x.purchaseId == id).Select(x => x).FirstOrDefault();
    }

    public ShopItem GetNowSale()
    {
        return list.Where(x => x.isNowSale == true).Select(x => x).FirstOrDefault();
    }

    public ShopItem[] GetClosedInGame()
    {
        return list.Where(x => x.state == ItemState.Closed && x.priceType == PriceType.Coins && !x.locked && x.itemType == ItemType.Selling).Select(x => x).ToArray();
    }

    /// <summary>
    /// Counts every Ads-priced item, whatever its state, lock or item type.
    /// </summary>
    public int GetAllVideoCostWeaponsCount()
    {
        return list.Where(x => x.priceType == PriceType.Ads).Select(x => x).ToArray().Length;
    }

    /// <summary>
    /// Matches by reference; when the item is absent the loop runs out and the result is
    /// list.Length, not -1, so for a five-item list a missing item gives 5.
    /// </summary>
    public int GetShopItemIndex(ShopItem targetItem)
    {
        var index = 0;
        foreach (var shopItem in list)
        {
            if (shopItem == targetItem) break;
            index++;
        }
        return index;
    }

    public ShopItem[] GetAllClosedNonDonateWeapons()
    {
        // Unlike GetClosedInGame, this also takes Ads-priced items, so both coin and video items
        // appear.
        return list.Where(x => (x.priceType == PriceType.Ads || x.priceType == PriceType.Coins) && !x.locked && x.itemType == ItemType.Selling && x.state == ItemState.Closed).Select(x => x).ToArray();
    }

    /// <summary>
    /// Leaves the first item Selected and closes all the others; an empty list is left untouched.
    /// </summary>
    public void Reset()
    {
        for (var i = 0; i < list.Length; i++) if (i == 0) list[i].state = ItemState.Selected; else list[i].state = ItemState.Closed;
    }
}

[Serializable]
public class ShopItem
{
    public string name;
    [HideInInspector]
    public Toggle toggle;
    [HideInInspector]
    public Image stateImage;
    [HideInInspector]
    public Text priceText;
    public float price;
    public PriceType priceType;
    public Sprite imageOpened;
    [NonSerialized]
    public Sprite imageClosed;
    [NonSerialized]
    public ItemState state = ItemState.Closed;
    [NonSerialized]
    public bool isNew;
    [HideInInspector]
    public Image isNewImage;
    [HideInInspector]
    public Image isVideoCostImage;
	[HideInInspector]
	public Image isUSDCostImage;
	[HideInInspector]
	public Image saleImage;
    public Weight weight;
    public CoinsRatio coinsRatio;
    [HideInInspector]
    public bool isNowSale;
    [HideInInspector]
    public Text numberText;
    [HideInInspector]
    public int number;
    public Purchase purchaseId = Purchase.None;
    public Sprite logo;
    public string site;

    public bool locked;
    public ItemType itemType;
}
