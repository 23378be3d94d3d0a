/*
 * Connects the game to Unity IAP: it registers every sellable product, receives the store
 * callbacks, grants content and reports revenue. Awake builds the catalogue and starts
 * asynchronous initialization, and OnInitialized stores the controller and works out the two
 * subscription tiers from receipts already on the device. Each public Purchase method checks its
 * own in-progress flag, marks the purchase as user-initiated, locks pausing and calls
 * InitiatePurchase. The store then calls ProcessPurchase, which validates the receipt, passes the
 * product to GetProduct to grant it, and sends analytics only for user-initiated purchases.
 * OnPurchaseFailed clears the purchase flags, and CheckNeedSubscriptionTrack counts subscription
 * revenue from the billing data kept in the game manager.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Scripts.Utilities;
using Random = UnityEngine.Random;

/// <summary>
/// Because the store listener is this component, the cached controller, the flags and the stored
/// callback below are shared by all of its store callbacks and public purchase methods.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set only in OnInitialized and null until then, which is why every method that reads products
    /// or calls InitiatePurchase first checks initialized.
    /// </summary>
    private IStoreController controller;
    /// <summary>
    /// Kept so RestoreIAP can fetch the Apple extension after initialization.
    /// </summary>
    private IExtensionProvider extensions;

    /// <summary>
    /// Store product identifiers. Each string is used to register the product in Awake, to request
    /// it, to find its price and to match it in GetProduct, so a changed value must also match the
    /// product set up in the store.
    /// </summary>
    private const string finalWeaponProductId = "com.velsazo.flippyknife.finalweapon";
    private const string darkWeaponProductId = "com.velsazo.flippyknife.darkweapon";
    private const string americanKnifeProductId = "com.velsazo.flippyknife.americanknife";
    private const string rocketKnifeProductId = "com.velsazo.flippyknife.rocketknife";
    private const string glassKnifeProductId = "com.velsazo.flippyknife.glassknife";
    private const string destinyKnifeProductId = "com.velsazo.flippyknife.destinyknife";
    private const string privoraKnifeProductId = "com.velsazo.flippyknife.privoraknife";

    /// <summary>
    /// Sixteen pack identifiers, reached by index 1 to 16 in PurchaseWeaponsPack and by the
    /// WeaponsPack enum values in GetLocalizedPrice.
    /// </summary>
    private const string weaponsPack1ProductId = "com.velsazo.flippyknife.weaponspack1";
    private const string weaponsPack2ProductId = "com.velsazo.flippyknife.weaponspack2";
    private const string weaponsPack3ProductId = "com.velsazo.flippyknife.weaponspack3";
    private const string weaponsPack4ProductId = "com.velsazo.flippyknife.weaponspack4";
    private const string weaponsPack5ProductId = "com.velsazo.flippyknife.weaponspack5";
    private const string weaponsPack6ProductId = "com.velsazo.flippyknife.weaponspack6";
    private const string weaponsPack7ProductId = "com.velsazo.flippyknife.weaponspack7";
    private const string weaponsPack8ProductId = "com.velsazo.flippyknife.weaponspack8";
    private const string weaponsPack9ProductId = "com.velsazo.flippyknife.weaponspack9";
    private const string weaponsPack10ProductId = "com.velsazo.flippyknife.weaponspack10";
    private const string weaponsPack11ProductId = "com.velsazo.flippyknife.weaponspack11";
    private const string weaponsPack12ProductId = "com.velsazo.flippyknife.weaponspack12";
    private const string weaponsPack13ProductId = "com.velsazo.flippyknife.weaponspack13";
    private const string weaponsPack14ProductId = "com.velsazo.flippyknife.weaponspack14";
    private const string weaponsPack15ProductId = "com.velsazo.flippyknife.weaponspack15";
    private const string weaponsPack16ProductId = "com.velsazo.flippyknife.weaponspack16";

    /// <summary>
    /// Coin packs are registered as consumable, so the same pack can be bought again, and
    /// GetProduct grants each one through its own goldenShopControl setter.
    /// </summary>
    private const string coinsPack1ProductId = "com.velsazo.flippyknife.coinspack1";
    private const string coinsPack2ProductId = "com.velsazo.flippyknife.coinspack2";
    private const string coinsPack3ProductId = "com.velsazo.flippyknife.coinspack3";
    private const string coinsPack4ProductId = "com.velsazo.flippyknife.coinspack4";

    /// <summary>
    /// Both are consumable one-off products whose reward is delivered through the callback stored
    /// in needInvokeAction.
    /// </summary>
    private const string scissorsProductId = "com.velsazo.flippyknife.scissors";
    private const string boomRocketsProductId = "com.velsazo.flippyknife.boomrockets";

    /// <summary>
    /// Three durations for the professional club tier; OnInitialized and GetProduct treat any one
    /// of them as enabling gameManager.ProfessionalClub.
    /// </summary>
    private const string professionalClubWeekProductId = "com.velsazo.flippyknife.subscriptionweek";
    private const string professionalClubMonthProductId = "com.velsazo.flippyknife.subscriptionmonth";
    private const string professionalClubHalfYearProductId = "com.velsazo.flippyknife.subscriptionhalfyear";

    /// <summary>
    /// Premium durations; a match on any of them enables gameManager.Premium, and its receipt is
    /// stored under the premium PlayerPrefs key.
    /// </summary>
    private const string premiumWeekProductId = "com.velsazo.flippyknife.premiumweek";
    private const string premiumMonthProductId = "com.velsazo.flippyknife.premiummonth";
    private const string premiumYearProductId = "com.velsazo.flippyknife.premiumyear";

    /// <summary>
    /// Non-consumable; PurchaseNoAds refuses to start a purchase once gameManager reports this
    /// product owned.
    /// </summary>
    private const string noAdsProductId = "com.velsazo.flippyknife.noads";

    /// <summary>
    /// Registered as non-consumable, unlike the rockets product. Granting it sets attemptsPower on
    /// player data before the stored callback runs.
    /// </summary>
    private const string boomAttemptsProductId = "com.velsazo.flippyknife.boomattempts1";

    /// <summary>
    /// Fetched in OnInitialized. CheckNeedSubscriptionTrack reads it when it is called without
    /// SubscriptionInfo, so that path needs initialization to have finished.
    /// </summary>
    private IAppleExtensions m_AppleExtensions;

    /// <summary>
    /// Callback for the scissors, boom attempts and boom rockets purchases. Each of those three
    /// Purchase methods overwrites it, so GetProduct runs the callback from the most recent request
    /// when any of these products is granted.
    /// </summary>
    private System.Action needInvokeAction;

    private GameManager gameManager;
    private ShopManager shopManager;
    private GuiManager guiManager;
    private GoldenShopControl goldenShopControl;

    /// <summary>
    /// One in-progress flag per purchase family. While its flag is set, a Purchase method returns
    /// early, so repeated taps can't start a second store request. GetProduct clears the weapon,
    /// coin, pack, subscription and one-off flags when it grants those products, and
    /// OnPurchaseFailed clears all of them.
    /// </summary>
    private bool purchaseWeaponClicked;
    private bool purchaseNoAdsClicked;
    private bool purchaseCoinsClicked;
    private bool purchaseWeaponsPackClicked;
    private bool purchaseScissorsClicked;
    private bool purchaseBoomAttemptsClicked;
    private bool purchaseSubscriptionClicked;
    private bool purchaseBoomRocketsClicked;
    /// <summary>
    /// Kept apart from the purchase flags: OnPurchaseFailed doesn't touch it, and only a failed
    /// restore clears it.
    /// </summary>
    private bool restoreClicked;

    /// <summary>
    /// Set by every Purchase method and cleared by ProcessPurchase and OnPurchaseFailed.
    /// ProcessPurchase sends analytics only while it is true, so deliveries the store makes without
    /// a request from this class, such as restores, are granted but not tracked.
    /// </summary>
    private bool purchaseInitializedByUser;
    public bool PurchaseInitializedByUser => purchaseInitializedByUser;

    /// <summary>
    /// Becomes true in OnInitialized; IsPriceAvailable exposes it, and every purchase and restore
    /// entry point checks it.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Runs before the store exists: caches the managers, registers the whole catalogue, then
    /// starts initialization, whose result arrives later through OnInitialized or
    /// OnInitializeFailed.
    /// </summary>
    private void Awake()
    {
        // The managers are read once from ServiceProvider, and every later callback uses these
        // cached references.
        gameManager = ServiceProvider.GameManager;
        shopManager = ServiceProvider.ShopManager;
        guiManager = ServiceProvider.GuiManager;
        goldenShopControl = ServiceProvider.GoldenShopControl;

        // StandardPurchasingModule selects the store implementation for the platform the game runs
        // on.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The product type sets how the store treats a repeat purchase: NonConsumable and
        // Subscription items are owned and restorable, while Consumable ones can be bought again.
        builder.AddProduct(noAdsProductId, ProductType.NonConsumable);
        builder.AddProduct(finalWeaponProductId, ProductType.NonConsumable);
        builder.AddProduct(darkWeaponProductId, ProductType.NonConsumable);
        builder.AddProduct(americanKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(rocketKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(glassKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(destinyKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(privoraKnifeProductId, ProductType.NonConsumable);

        builder.AddProduct(weaponsPack1ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack2ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack3ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack4ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack5ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack6ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack7ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack8ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack9ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack10ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack11ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack12ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack13ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack14ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack15ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack16ProductId, ProductType.NonConsumable);

        builder.AddProduct(coinsPack1ProductId, ProductType.Consumable);
        builder.AddProduct(coinsPack2ProductId, ProductType.Consumable);
        builder.AddProduct(coinsPack3ProductId, ProductType.Consumable);
        builder.AddProduct(coinsPack4ProductId, ProductType.Consumable);

        // Subscriptions carry receipts that SubscriptionManager can parse for active, expired and
        // trial state, which OnInitialized and CheckNeedSubscriptionTrack rely on.
        builder.AddProduct(professionalClubWeekProductId, ProductType.Subscription);
        builder.AddProduct(professionalClubMonthProductId, ProductType.Subscription);
        builder.AddProduct(professionalClubHalfYearProductId, ProductType.Subscription);

        builder.AddProduct(premiumWeekProductId, ProductType.Subscription);
        builder.AddProduct(premiumMonthProductId, ProductType.Subscription);
        builder.AddProduct(premiumYearProductId, ProductType.Subscription);

        builder.AddProduct(scissorsProductId, ProductType.Consumable);

        builder.AddProduct(boomAttemptsProductId, ProductType.NonConsumable);
        builder.AddProduct(boomRocketsProductId, ProductType.Consumable);

        // Initialization is asynchronous: nothing can be sold until OnInitialized sets
        // initialized, and a purchase method called before that just returns.
        UnityPurchasing.Initialize(this, builder);

        // All flags start cleared, so the first request of each kind goes through.
        purchaseWeaponClicked = false;
        purchaseNoAdsClicked = false;
        purchaseScissorsClicked = false;
        purchaseBoomAttemptsClicked = false;
        purchaseCoinsClicked = false;
        purchaseWeaponsPackClicked = false;
        purchaseSubscriptionClicked = false;
        purchaseBoomRocketsClicked = false;
        restoreClicked = false;

        purchaseInitializedByUser = false;
    }

    /// <summary>
    /// Called once the store is ready. Besides storing the controller, it rebuilds membership state
    /// from receipts already present, so a tier bought or renewed earlier is switched on at startup
    /// without a new purchase.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        // Set first; from here on GetLocalizedPrice and the Purchase methods stop returning early.
        initialized = true;

        var isProfessionalClubActivated = false;
        var isPremiumMemberShipActivated = false;

        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        var introductory_info_dict = m_AppleExtensions.GetIntroductoryPriceDictionary();

        // Every subscription with a receipt is checked, so both tiers can end up active when
        // receipts for both are present.
        foreach (Product p in controller.products.all)
        {
            // Products without a receipt are skipped and cannot switch a tier on.
            if (p.availableToPurchase && p.receipt != null)
            {
                if (p.definition.type == ProductType.Subscription)
                {
                    var intro_json = (introductory_info_dict == null || !introductory_info_dict.ContainsKey(p.definition.storeSpecificId))
                        ? null : introductory_info_dict[p.definition.storeSpecificId];
                    // SubscriptionManager parses the product's receipt into SubscriptionInfo; the
                    // null argument gives it no introductory price data.
                    var subscriptionManager = new SubscriptionManager(p, null);
                    var info = subscriptionManager.getSubscriptionInfo();

                    string productId = info.getProductId();

                    // Passing info skips the free-trial event in CheckNeedSubscriptionTrack, so a
                    // startup never reports a trial. A renewal whose expiry date differs from the
                    // stored billing time is still reported as revenue from here.
                    CheckNeedSubscriptionTrack(p, info);

                    // Only Result.True activates a tier; Result.False and Result.Unsupported both
                    // leave it off.
                    if (info.isSubscribed() == Result.True) {
                        // Ordinal comparison of the ID read from the receipt with the registered
                        // identifiers, so the receipt's ID must equal one of them exactly for a
                        // tier to activate.
                        if (string.Equals(productId, premiumWeekProductId, StringComparison.Ordinal) 
                            || string.Equals(productId, premiumMonthProductId, StringComparison.Ordinal)
                            || string.Equals(productId, premiumYearProductId, StringComparison.Ordinal)) {
                            isPremiumMemberShipActivated = true;
                            Debug.Log("Premium Activated");
                        }
                        else if (string.Equals(productId, professionalClubWeekProductId, StringComparison.Ordinal)
                            || string.Equals(productId, professionalClubMonthProductId, StringComparison.Ordinal)
                            || string.Equals(productId, professionalClubHalfYearProductId, StringComparison.Ordinal)) {
                            isProfessionalClubActivated = true;
                            Debug.Log("ProfessionalClub Activated");
                        }
                    }
                }
            }
        }

        // Both calls always run, so a tier with no active receipt is switched off. For example, if
        // the only subscribed receipt is a premium month, the calls are ProfessionalClub(false)
        // and Premium(true).
        gameManager.ProfessionalClub(isProfessionalClubActivated);
        gameManager.Premium(isPremiumMemberShipActivated);
    }

    /// <summary>
    /// Initialization failure is rethrown as an exception. initialized stays false, so every
    /// purchase method keeps returning early and GetLocalizedPrice returns null.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        throw new Exception("failed InitializationFailureReason: " + error.ToString());
    }

    /// <summary>
    /// Store callback for each delivered transaction, whether it was just requested, restored, or
    /// left unfinished earlier. Validation comes first, so content is granted only for a receipt
    /// that passes IsReceiptValid.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool validPurchase = CheckReceipt(e);

        if (!validPurchase)
        {
            // Returning Complete finishes the transaction with Unity IAP, and this path grants
            // nothing.
            return PurchaseProcessingResult.Complete;
        }

        Debug.Log("ProcessPurchase complete");

        // Grants the content and clears the matching in-progress flag.
        GetProduct(e.purchasedProduct);

        // Every subscription delivery, whether new or restored, notifies
        // PremiumMembershipPlacements.
        if(e.purchasedProduct.definition.type == ProductType.Subscription) 
        {
            Scripts.Utilities.Singleton<PremiumMembershipPlacements>.Instance.PurchasePlacement();
        }

        if (purchaseInitializedByUser) {
            Debug.Log("Tracking inited");
            TrackIAP(e.purchasedProduct);
        }

        // Cleared after each processed purchase, so the next delivery the store makes without a
        // request is not tracked.
        purchaseInitializedByUser = false;
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Maps the product ID to its reward through a chain of ordinal comparisons, and an ID that
    /// matches none does nothing. Called from ProcessPurchase after validation and from
    /// OnPurchaseFailed for a duplicate transaction with a valid receipt.
    /// </summary>
    private void GetProduct(Product product)
    {
        // The no-ads grant goes straight to gameManager, which PurchaseNoAds later checks through
        // IsNoAdsPurchased to refuse a second purchase.
        if (string.Equals(product.definition.id, noAdsProductId, StringComparison.Ordinal))
        {
            gameManager.NoAdsPurchased();
        }
        else if (string.Equals(product.definition.id, finalWeaponProductId, StringComparison.Ordinal))
        {
            // The final weapon identifier maps to Purchase.FantasyWeapon, and shopManager
            // completes the purchase of that item.
            shopManager.FinishBuyUSD(Purchase.FantasyWeapon);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(product.definition.id, darkWeaponProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.DarkWeapon);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(product.definition.id, americanKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.AmericanKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(product.definition.id, rocketKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.RocketKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(product.definition.id, glassKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.GlassKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(product.definition.id, destinyKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.DestinyKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(product.definition.id, privoraKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.PrivoraKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(product.definition.id, coinsPack1ProductId, StringComparison.Ordinal))
        {
            // Each coin pack has its own goldenShopControl setter and carries no argument.
            goldenShopControl.SetCoins1();
            purchaseCoinsClicked = false;
        }
        else if (string.Equals(product.definition.id, coinsPack2ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetCoins2();
            purchaseCoinsClicked = false;
        }
        else if (string.Equals(product.definition.id, coinsPack3ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetCoins3();
            purchaseCoinsClicked = false;
        }
        else if (string.Equals(product.definition.id, coinsPack4ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetCoins4();
            purchaseCoinsClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack1ProductId, StringComparison.Ordinal))
        {
            // Pack unlocks pass true to the setter for that pack number.
            goldenShopControl.SetWeaponsPack1(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack2ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack2(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack3ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack3(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack4ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack4(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack5ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack5(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack6ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack6(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack7ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack7(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack8ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack8(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack9ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack9(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack10ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack10(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack11ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack11(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack12ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack12(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack13ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack13(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack14ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack14(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack15ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack15(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, weaponsPack16ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack16(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(product.definition.id, scissorsProductId, StringComparison.Ordinal))
        {
            // Scissors and rockets only run the stored callback, so whatever they give the player
            // happens inside it. If no callback was stored, nothing is granted.
            needInvokeAction?.Invoke();
            purchaseScissorsClicked = false;
        }
        else if (string.Equals(product.definition.id, boomAttemptsProductId, StringComparison.Ordinal))
        {
            // The attempts flag is set on player data before the callback runs, so the callback
            // already sees it enabled.
            gameManager.playerDataU7.attemptsPower = true;
            needInvokeAction?.Invoke();
            purchaseBoomAttemptsClicked = false;
        }
        else if (string.Equals(product.definition.id, boomRocketsProductId, StringComparison.Ordinal))
        {
            needInvokeAction?.Invoke();
            purchaseBoomRocketsClicked = false;
        }
        else if (string.Equals(product.definition.id, professionalClubWeekProductId, StringComparison.Ordinal))
        {
            // Each subscription grant saves the receipt first, then switches the tier on right
            // away without waiting for the next OnInitialized.
            SaveSubscriptionReceipt(product.receipt, Purchase.SubscriptionWeek);
            gameManager.ProfessionalClub(true);
            purchaseSubscriptionClicked = false;
        }
        else if (string.Equals(product.definition.id, professionalClubMonthProductId, StringComparison.Ordinal))
        {
            SaveSubscriptionReceipt(product.receipt, Purchase.SubscriptionMonth);

            gameManager.ProfessionalClub(true);
            purchaseSubscriptionClicked = false;
        }
        else if (string.Equals(product.definition.id, professionalClubHalfYearProductId, StringComparison.Ordinal))
        {
            SaveSubscriptionReceipt(product.receipt, Purchase.SubscriptionHalfYear);
            gameManager.ProfessionalClub(true);
            purchaseSubscriptionClicked = false;
        }
        else if (string.Equals(product.definition.id, premiumWeekProductId, StringComparison.Ordinal)) 
        {
            SaveSubscriptionReceipt(product.receipt, Purchase.PremiumMembershipWeek);
            gameManager.Premium(true);
            purchaseSubscriptionClicked = false;
        }
        else if (string.Equals(product.definition.id, premiumMonthProductId, StringComparison.Ordinal))
        {
            SaveSubscriptionReceipt(product.receipt, Purchase.PremiumMembershipMonth);
            gameManager.Premium(true);
            purchaseSubscriptionClicked = false;
        }
        else if (string.Equals(product.definition.id, premiumYearProductId, StringComparison.Ordinal))
        {
            SaveSubscriptionReceipt(product.receipt, Purchase.PremiumMembershipYear);
            gameManager.Premium(true);
            purchaseSubscriptionClicked = false;
        }
    }

    /// <summary>
    /// Stores the latest receipt of a tier in PlayerPrefs under one of two keys, so a new purchase
    /// of the same tier replaces the earlier receipt.
    /// </summary>
    private void SaveSubscriptionReceipt(string receipt, Purchase type) 
    {
        // A product delivered without a receipt saves nothing and leaves any earlier receipt in
        // place.
        if (receipt == null) {
            return;
        }

        string key = string.Empty;

        // The three premium types share one key; every other Purchase value, including the three
        // club durations, uses the other key.
        if (type == Purchase.PremiumMembershipWeek || type == Purchase.PremiumMembershipMonth || type == Purchase.PremiumMembershipYear) 
        {
            key = "PremiumReceipt";
        }
        else 
        {
            key = "Receipt";
        }

        PlayerPrefs.SetString(key, receipt);
        // PlayerPrefs.Save writes the preferences to disk now rather than waiting for the
        // application to quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Store callback for a failed or cancelled purchase. It clears every purchase flag so the
    /// buttons respond again. For a duplicate transaction whose receipt validates, it grants the
    /// product anyway, and then it throws with the failure reason.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        purchaseNoAdsClicked = false;
        purchaseWeaponClicked = false;
        purchaseWeaponsPackClicked = false;
        purchaseCoinsClicked = false;
        purchaseBoomAttemptsClicked = false;
        purchaseScissorsClicked = false;
        purchaseSubscriptionClicked = false;
        purchaseBoomRocketsClicked = false;

        purchaseInitializedByUser = false;

        // DuplicateTransaction means the store already holds this purchase, so a receipt that
        // passes IsReceiptValid is granted through the same path as ProcessPurchase.
        if (p == PurchaseFailureReason.DuplicateTransaction && IsReceiptValid(i))
        {
            GetProduct(i);
        }

        // The exception is raised in every case, including after a duplicate grant above.
        throw new Exception("failed OnPurchaseFailed: " + p.ToString());
    }

    /// <summary>
    /// Returns null before initialization and an empty string when the item maps to no registered
    /// product. Otherwise it returns the store's localized price, formatted by string.Format in the
    /// current culture.
    /// </summary>
    public string GetLocalizedPrice(Purchase item, bool currencyCode = true)
    {
        var localizedPrice = string.Empty;

        var productId = string.Empty;

        if (!initialized)
        {
            return null;
        }

        // Maps each Purchase value to its product ID. A value with no case leaves productId empty,
        // which matches no product.
        switch (item)
        {
            case Purchase.FantasyWeapon:
                productId = finalWeaponProductId;
                break;
            case Purchase.DarkWeapon:
                productId = darkWeaponProductId;
                break;
            case Purchase.AmericanKnife:
                productId = americanKnifeProductId;
                break;
            case Purchase.RocketKnife:
                productId = rocketKnifeProductId;
                break;
            case Purchase.GlassKnife:
                productId = glassKnifeProductId;
                break;
            case Purchase.DestinyKnife:
                productId = destinyKnifeProductId;
                break;
            case Purchase.PrivoraKnife:
                productId = privoraKnifeProductId;
                break;
            case Purchase.NoAds:
                productId = noAdsProductId;
                break;
            case Purchase.Coins1:
                productId = coinsPack1ProductId;
                break;
            case Purchase.Coins2:
                productId = coinsPack2ProductId;
                break;
            case Purchase.Coins3:
                productId = coinsPack3ProductId;
                break;
            case Purchase.Coins4:
                productId = coinsPack4ProductId;
                break;
            case Purchase.WeaponsPack1:
                productId = weaponsPack1ProductId;
                break;
            case Purchase.WeaponsPack2:
                productId = weaponsPack2ProductId;
                break;
            case Purchase.WeaponsPack3:
                productId = weaponsPack3ProductId;
                break;
            case Purchase.WeaponsPack4:
                productId = weaponsPack4ProductId;
                break;
            case Purchase.WeaponsPack5:
                productId = weaponsPack5ProductId;
                break;
            case Purchase.WeaponsPack6:
                productId = weaponsPack6ProductId;
                break;
            case Purchase.WeaponsPack7:
                productId = weaponsPack7ProductId;
                break;
            case Purchase.WeaponsPack8:
                productId = weaponsPack8ProductId;
                break;
            case Purchase.WeaponsPack9:
                productId = weaponsPack9ProductId;
                break;
            case Purchase.WeaponsPack10:
                productId = weaponsPack10ProductId;
                break;
            case Purchase.WeaponsPack11:
                productId = weaponsPack11ProductId;
                break;
            case Purchase.WeaponsPack12:
                productId = weaponsPack12ProductId;
                break;
            case Purchase.WeaponsPack13:
                productId = weaponsPack13ProductId;
                break;
            case Purchase.WeaponsPack14:
                productId = weaponsPack14ProductId;
                break;
            case Purchase.WeaponsPack15:
                productId = weaponsPack15ProductId;
                break;
            case Purchase.WeaponsPack16:
                productId = weaponsPack16ProductId;
                break;
            case Purchase.Scissors:
                productId = scissorsProductId;
                break;
            case Purchase.SubscriptionWeek:
                productId = professionalClubWeekProductId;
                break;
            case Purchase.SubscriptionMonth:
                productId = professionalClubMonthProductId;
                break;
            case Purchase.SubscriptionHalfYear:
                productId = professionalClubHalfYearProductId;
                break;
            case Purchase.BoomAttempts:
                productId = boomAttemptsProductId;
                break;
            case Purchase.BoomRockets:
                productId = boomRocketsProductId;
                break;
            case Purchase.PremiumMembershipWeek:
                productId = premiumWeekProductId;
                break;
            case Purchase.PremiumMembershipMonth:
                productId = premiumMonthProductId;
                break;
            case Purchase.PremiumMembershipYear:
                productId = premiumYearProductId;
                break;
        }

        // Linear search over all registered products. Every match overwrites localizedPrice, so
        // with unique IDs the result is that product's price.
        foreach (Product p in controller.products.all)
        {
            if (string.Equals(p.definition.id, productId, StringComparison.Ordinal))
            {
                if (currencyCode == true)
                {
                    // Example: localizedPrice 0.99 with currency code USD gives "0.99 USD", and
                    // with currencyCode false the result is just "0.99".
                    localizedPrice = string.Format("{0} {1}", p.metadata.localizedPrice, p.metadata.isoCurrencyCode);
                }
                else
                {
                    localizedPrice = string.Format("{0}", p.metadata.localizedPrice);
                }
            }
        }

        return localizedPrice;
    }

    /// <summary>
    /// Starts a premium purchase; only the three premium durations have cases here.
    /// </summary>
    public void PurchaseSubscription(Purchase item)
    {
        // Returns while a subscription purchase is in progress or before initialization.
        if (purchaseSubscriptionClicked || initialized == false)
        {
            return;
        }

        purchaseSubscriptionClicked = true;
        purchaseInitializedByUser = true;

        // LockPause is set before the store dialog opens.
        gameManager.LockPause = true;

        switch (item)
        {
            case Purchase.PremiumMembershipWeek:
                controller.InitiatePurchase(premiumWeekProductId);
                break;
            case Purchase.PremiumMembershipMonth:
                controller.InitiatePurchase(premiumMonthProductId);
                break;
            case Purchase.PremiumMembershipYear:
                controller.InitiatePurchase(premiumYearProductId);
                break;
        }
    }

    /// <summary>
    /// Every Purchase method follows the same order: check, mark busy, mark as user-initiated, lock
    /// pause, request. The flags are set before InitiatePurchase, so ProcessPurchase sees
    /// purchaseInitializedByUser as true when the result comes back.
    /// </summary>
    public void PurchaseWeapon(Purchase item)
    {
        if (purchaseWeaponClicked || initialized == false)
        {
            return;
        }
        purchaseWeaponClicked = true;
        purchaseInitializedByUser = true;

        gameManager.LockPause = true;

        switch (item)
        {
            case Purchase.FantasyWeapon:
                controller.InitiatePurchase(finalWeaponProductId);
                break;
            case Purchase.DarkWeapon:
                controller.InitiatePurchase(darkWeaponProductId);
                break;
            case Purchase.AmericanKnife:
                controller.InitiatePurchase(americanKnifeProductId);
                break;
            case Purchase.RocketKnife:
                controller.InitiatePurchase(rocketKnifeProductId);
                break;
            case Purchase.GlassKnife:
                controller.InitiatePurchase(glassKnifeProductId);
                break;
            case Purchase.DestinyKnife:
                controller.InitiatePurchase(destinyKnifeProductId);
                break;
            case Purchase.PrivoraKnife:
                controller.InitiatePurchase(privoraKnifeProductId);
                break;
        }
    }

    public void PurchaseNoAds()
    {
        // Also refuses when no-ads is already owned according to gameManager.
        if (purchaseNoAdsClicked || gameManager.IsNoAdsPurchased() || initialized == false)
        {
            return;
        }
        purchaseNoAdsClicked = true;
        purchaseInitializedByUser = true;

        gameManager.LockPause = true;

        controller.InitiatePurchase(noAdsProductId);
    }

    /// <summary>
    /// Index 1 to 4 selects the coin pack with that number.
    /// </summary>
    public void PurchaseCoins(int index)
    {
        if (purchaseCoinsClicked || initialized == false)
        {
            return;
        }

        purchaseCoinsClicked = true;
        purchaseInitializedByUser = true;

        gameManager.LockPause = true;

        switch (index)
        {
            case 1:
                controller.InitiatePurchase(coinsPack1ProductId);
                break;
            case 2:
                controller.InitiatePurchase(coinsPack2ProductId);
                break;
            case 3:
                controller.InitiatePurchase(coinsPack3ProductId);
                break;
            case 4:
                controller.InitiatePurchase(coinsPack4ProductId);
                break;
        }
    }

    /// <summary>
    /// Index 1 to 16 selects the weapons pack with that number.
    /// </summary>
    public void PurchaseWeaponsPack(int index)
    {
        if (purchaseWeaponsPackClicked || initialized == false)
        {
            return;
        }

        purchaseWeaponsPackClicked = true;
        purchaseInitializedByUser = true;

        gameManager.LockPause = true;

        switch (index)
        {
            case 1:
                controller.InitiatePurchase(weaponsPack1ProductId);
                break;
            case 2:
                controller.InitiatePurchase(weaponsPack2ProductId);
                break;
            case 3:
                controller.InitiatePurchase(weaponsPack3ProductId);
                break;
            case 4:
                controller.InitiatePurchase(weaponsPack4ProductId);
                break;
            case 5:
                controller.InitiatePurchase(weaponsPack5ProductId);
                break;
            case 6:
                controller.InitiatePurchase(weaponsPack6ProductId);
                break;
            case 7:
                controller.InitiatePurchase(weaponsPack7ProductId);
                break;
            case 8:
                controller.InitiatePurchase(weaponsPack8ProductId);
                break;
            case 9:
                controller.InitiatePurchase(weaponsPack9ProductId);
                break;
            case 10:
                controller.InitiatePurchase(weaponsPack10ProductId);
                break;
            case 11:
                controller.InitiatePurchase(weaponsPack11ProductId);
                break;
            case 12:
                controller.InitiatePurchase(weaponsPack12ProductId);
                break;
            case 13:
                controller.InitiatePurchase(weaponsPack13ProductId);
                break;
            case 14:
                controller.InitiatePurchase(weaponsPack14ProductId);
                break;
            case 15:
                controller.InitiatePurchase(weaponsPack15ProductId);
                break;
            case 16:
                controller.InitiatePurchase(weaponsPack16ProductId);
                break;
        }
    }

    /// <summary>
    /// The action is stored before InitiatePurchase, so GetProduct can run it when the scissors
    /// product is granted.
    /// </summary>
    public void PurchaseWeaponsScissors(System.Action action)
    {
        if (purchaseScissorsClicked || initialized == false)
        {
            return;
        }

        purchaseScissorsClicked = true;
        purchaseInitializedByUser = true;

        gameManager.LockPause = true;

        needInvokeAction = action;

        controller.InitiatePurchase(scissorsProductId);
    }

    /// <summary>
    /// Same order as the scissors purchase. GetProduct sets attemptsPower on player data before it
    /// runs the stored action.
    /// </summary>
    public void PurchaseBoomAttempts(System.Action action)
    {
        if (purchaseBoomAttemptsClicked || initialized == false)
        {
            return;
        }

        purchaseBoomAttemptsClicked = true;
        purchaseInitializedByUser = true;

        gameManager.LockPause = true;

        needInvokeAction = action;

        controller.InitiatePurchase(boomAttemptsProductId);
    }
        
    /// <summary>
    /// Same order as the scissors purchase. Once granted, only the stored action runs.
    /// </summary>
    public void PurchaseBoomRockets(System.Action action)
    {
        if (purchaseBoomRocketsClicked || initialized == false)
        {
            return;
        }

        purchaseBoomRocketsClicked = true;
        purchaseInitializedByUser = true;

        gameManager.LockPause = true;

        needInvokeAction = action;

        controller.InitiatePurchase(boomRocketsProductId);
    }

    /// <summary>
    /// Asks the Apple extension to restore earlier purchases. Restored products arrive through
    /// ProcessPurchase, and this method doesn't set purchaseInitializedByUser.
    /// </summary>
    public void RestoreIAP()
    {
        if (restoreClicked || initialized == false)
        {
            return;
        }

        restoreClicked = true;

        var apple = extensions.GetExtension<IAppleExtensions>();
        // The callback reports overall success. On success restoreClicked stays set and the GUI is
        // told; on failure the flag is cleared so the player can try again.
        apple.RestoreTransactions((result) =>
        {
            if (result == true)
            {
                guiManager.RestoreComplete();
            }
            else
            {
                restoreClicked = false;
            }
        });
    }

    /// <summary>
    /// Sends analytics for a user-initiated purchase. A subscription's data is saved and then
    /// counted by CheckNeedSubscriptionTrack; any other product is reported as revenue at once,
    /// along with a one-time fee event.
    /// </summary>
    private void TrackIAP(Product product) {
        var productId = product.definition.storeSpecificId;
        var currencyCode = product.metadata.isoCurrencyCode.ToString();
        // localizedPrice is a decimal in the store's currency, cast to double for the revenue
        // calls.
        double unitPrice = (double) product.metadata.localizedPrice;
        string transactionId = product.transactionID;
        bool isSubscription = product.definition.type == ProductType.Subscription;

        if (isSubscription) {
            // The save must come first: CheckNeedSubscriptionTrack returns early while the stored
            // transactionId is empty.
            SaveSubscriptionData(unitPrice, currencyCode, transactionId, productId);
            // Called without info, so this path also reports a free trial when the new receipt
            // shows one.
            CheckNeedSubscriptionTrack(product);
        } else {
            TrackRevenue(unitPrice, currencyCode, transactionId, productId);
            Singleton<AnalyticsManager>.Instance.TrackOnetimeFeesAdjust();
        }
    }

    /// <summary>
    /// Reports one revenue event through two analytics calls and, the first time for this player's
    /// data, a first-purchase event.
    /// </summary>
    private void TrackRevenue(double unitPrice, string currencyCode, string transactionId, string productId) {
        Singleton<AnalyticsManager>.Instance.TrackRevenueAdjust(unitPrice, currencyCode, transactionId, productId, gameManager.advertisingID);
        // This call takes a float, so the price is narrowed from double.
        Singleton<AnalyticsManager>.Instance.TrackRevenueFB((float) unitPrice, currencyCode, productId);

        // isMadeIAP limits the first-purchase event to one per player data.
        if (gameManager.playerDataU9.isMadeIAP == false)
        {
            Singleton<AnalyticsManager>.Instance.TrackFirstInAppPurchaseAdjust();
            gameManager.playerDataU9.isMadeIAP = true;
        }
    }

    /// <summary>
    /// Decides whether a subscription's current billing period has been counted yet. With info null
    /// it parses the receipt itself and may report a trial. In both cases it then reports revenue
    /// once per distinct expiry date, using the price and transaction saved by
    /// SaveSubscriptionData.
    /// </summary>
    private void CheckNeedSubscriptionTrack(Product product, SubscriptionInfo info = null) 
    {
        if (info == null)
        {
            var introductory_info_dict = m_AppleExtensions.GetIntroductoryPriceDictionary();
            var intro_json = (introductory_info_dict == null || !introductory_info_dict.ContainsKey(product.definition.storeSpecificId))
                    ? null : introductory_info_dict[product.definition.storeSpecificId];
            // Builds SubscriptionInfo the same way OnInitialized does, from the product's receipt
            // alone.
            var subscriptionManager = new SubscriptionManager(product, null);
            info = subscriptionManager.getSubscriptionInfo();

            // Reached only without info, that is from TrackIAP after a purchase, so a trial is
            // reported for a new subscription and never at startup.
            if (info.isFreeTrial() == Result.True) {
                Singleton<AnalyticsManager>.Instance.TrackTrialSubscriptionAdjust();
            }
        }

        #region LOGS
        SubscriptionDebug(info);
        #endregion
        // Only an active, unexpired subscription can produce revenue; an Unsupported result on
        // either check stops it here.
        if (info.isSubscribed() == Result.True && info.isExpired() == Result.False) 
        {
            SubscriptionTrackInfo subscriptionTrackInfo = gameManager.subscriptionTrackInfo;

            // With no saved transaction, no user purchase has been recorded in this player data,
            // so nothing is counted.
            if (string.IsNullOrEmpty(subscriptionTrackInfo.transactionId)) {
                Debug.Log("SubscriptionTrackInfo TransactionId is null");
                return;
            }

            // First paid period: counted once, marked tracked, and the receipt's expiry stored as
            // billingTime. A free-trial period is not counted here, but the paid period after it
            // is, because isAlreadyTracked is still false then.
            if (subscriptionTrackInfo.isAlreadyTracked == false && 
                info.isFreeTrial() == Result.False) {
                TrackRevenue(subscriptionTrackInfo.unitPrice, subscriptionTrackInfo.currencyCode, subscriptionTrackInfo.transactionId, subscriptionTrackInfo.productId);
                Singleton<AnalyticsManager>.Instance.TrackPaidSubscriptionAdjust();

                subscriptionTrackInfo.billingTime = (JsonDateTime) info.getExpireDate();
                subscriptionTrackInfo.isAlreadyTracked = true;
            }
            else if (subscriptionTrackInfo.isAlreadyTracked == true &&
                (DateTime) subscriptionTrackInfo.billingTime != info.getExpireDate())
            {
                // Renewal: the receipt's expiry date differs from the stored billingTime. For
                // example, with T stored and the receipt now showing T plus one month, revenue is
                // reported again and billingTime becomes the new date, so a later launch that sees
                // the same expiry reports nothing.
                TrackRevenue(subscriptionTrackInfo.unitPrice, subscriptionTrackInfo.currencyCode, subscriptionTrackInfo.transactionId, subscriptionTrackInfo.productId);
                Singleton<AnalyticsManager>.Instance.TrackPaidSubscriptionAdjust();

                subscriptionTrackInfo.billingTime = (JsonDateTime) info.getExpireDate();
            }
        }
    }

    /// <summary>
    /// Copies the purchase's price, currency, product ID and transaction into the game manager's
    /// tracking record and saves player data, so renewals counted on later launches reuse these
    /// values.
    /// </summary>
    private void SaveSubscriptionData(double unitPrice, string currencyCode, string transactionId, string productId) 
    {
        gameManager.subscriptionTrackInfo.currencyCode = currencyCode;
        gameManager.subscriptionTrackInfo.unitPrice = unitPrice;
        gameManager.subscriptionTrackInfo.productId = productId;
        gameManager.subscriptionTrackInfo.transactionId = transactionId;

        gameManager.SavePlayerData();
    }

    /// <summary>
    /// ProcessPurchase's validation step; it passes the delivered product on to IsReceiptValid.
    /// </summary>
    private bool CheckReceipt(PurchaseEventArgs e)
    {
        return IsReceiptValid(e.purchasedProduct);
    }

    /// <summary>
    /// Checks a product's receipt locally with CrossPlatformValidator. Returns false for a null
    /// product or an empty receipt, for a receipt that fails validation, and for one that validates
    /// but lists no purchase with this store ID.
    /// </summary>
    private bool IsReceiptValid(Product product)
    {
        if (product == null || string.IsNullOrEmpty(product.receipt))
        {
            Debug.Log("IAP: Missing receipt, not unlocking content");
            return false;
        }

        bool validPurchase = false;

        // The validator is built from the GooglePlayTangle and AppleTangle data and the app's
        // bundle identifier, which the receipt has to match.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        try
        {
            // Validate throws IAPSecurityException when the receipt fails its checks. Other
            // exception types are not caught here and reach the caller.
            var result = validator.Validate(product.receipt);

            // A receipt can list several purchases, and any one with this product's store-specific
            // ID is enough.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                if (string.Equals(productReceipt.productID, product.definition.storeSpecificId, StringComparison.Ordinal))
                {
                    validPurchase = true;
                    break;
                }
            }

            if (!validPurchase)
            {
                Debug.Log("IAP: Receipt does not contain the purchased product, not unlocking content");
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("IAP: Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        return validPurchase;
    }

    /// <summary>
    /// Prices and purchases are available only after OnInitialized; until then GetLocalizedPrice
    /// returns null.
    /// </summary>
    public bool IsPriceAvailable()
    {
        return initialized;
    }

    /// <summary>
    /// Writes every SubscriptionInfo field to the log. It only reads, and runs for each
    /// subscription that CheckNeedSubscriptionTrack handles.
    /// </summary>
    private void SubscriptionDebug(SubscriptionInfo info)
    {
        Debug.Log("product id is: " + info.getProductId());

        Debug.Log("purchase date is: " + info.getPurchaseDate());

        Debug.Log("CancelDate is: " + info.getCancelDate());

        Debug.Log("subscription next billing date is: " + info.getExpireDate());
        
        Debug.Log("FreeTrialPeriod date is: " + info.getFreeTrialPeriod());

        Debug.Log("FreeTrialPeriodString date is: " + info.getFreeTrialPeriodString());

        Debug.Log("is subscribed? " + info.isSubscribed().ToString());

        Debug.Log("is expired? " + info.isExpired().ToString());

        Debug.Log("is cancelled? " + info.isCancelled());

        Debug.Log("product is in free trial peroid? " + info.isFreeTrial());

        Debug.Log("product is auto renewing? " + info.isAutoRenewing());

        Debug.Log("subscription remaining valid time until next billing date is: " + info.getRemainingTime());

        Debug.Log("is this product in introductory price period? " + info.isIntroductoryPricePeriod());

        Debug.Log("the product introductory localized price is: " + info.getIntroductoryPrice());

        Debug.Log("the product introductory price period is: " + info.getIntroductoryPricePeriod());

        Debug.Log("the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles());

        Debug.Log("SkuDetails: " + info.getSkuDetails());

        Debug.Log("SubscriptionPeriod: " + info.getSubscriptionPeriod());   
        
    }
}
