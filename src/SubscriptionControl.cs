/*
 * Runs the premium subscription screens: a compact pop-up, a full pop-up, a start window, a daily
 * premium reward notice and a terms panel. Opening any offer calls Init, which fills the
 * free-trial and description labels and starts one coroutine that waits for store prices and then
 * writes the week, month and year labels. The show methods return early if an offer is already
 * open, premium is active or there is no internet. The pop-ups fade the screen and hide banners,
 * and closing them undoes both. SubscriptionComplete closes whichever offer is open.
 */
using UnityEngine;
using UnityEngine.UI;

using Scripts.Utilities;

public class SubscriptionControl : MonoBehaviour {
    [SerializeField]
    private Text weekPriceTextPopUp = null;
    [SerializeField]
    private Text weekPriceTextPopUpFull = null;
    [SerializeField]
    private Text weekPriceTextWindow = null;
    [SerializeField]
    private Text weekFreePriceTextPopUp = null;
    [SerializeField]
    private Text weekFreePriceTextPopUpFull = null;
    [SerializeField]
    private Text weekFreePriceTextWindow = null;
    [SerializeField]
    private Text monthPriceText = null;
    [SerializeField]
    private Text yearPriceText = null;
    [SerializeField]
    private Text termOfUseText = null;
    [SerializeField]
    private Text premiumDailyRewardCoinsText = null;
    [SerializeField]
    private Text shortDescriptionPopUpText = null;
    [SerializeField]
    private Text shortDescriptionPopUpFullText = null;
    [SerializeField]
    private Text shortDescriptionWindowText = null;
    [SerializeField]
    private GameObject subscriptionPopUp = null;
    [SerializeField]
    private GameObject subscriptionPopUpFull = null;
    [SerializeField]
    private GameObject subscriptionWindow = null;
    [SerializeField]
    private GameObject premiumDailyRewardPopUp = null;
    [SerializeField]
    private GameObject buttonWeekFreePopUp = null;
    [SerializeField]
    private GameObject buttonWeekPopUp = null;
    [SerializeField]
    private GameObject buttonWeekFreePopUpFull = null;
    [SerializeField]
    private GameObject buttonWeekPopUpFull = null;
    [SerializeField]
    private GameObject buttonWeekFreeWindow = null;
    [SerializeField]
    private GameObject buttonWeekWindow = null;
    [SerializeField]
    private GameObject buttonClose = null;
    [SerializeField]
    private GameObject termOfUseWindow = null;
    /// <summary>
    /// Hidden while the terms window is open, and shown again when it closes.
    /// </summary>
    [SerializeField]
    private GameObject[] disableObjects = null;
    /// <summary>
    /// The coin amount shown in the daily reward notice and passed to SetMoney when it is
    /// confirmed.
    /// </summary>
    [SerializeField]
    private int premiumDailyReardCount = 0;

    private GameManager gameManager = null;
    private IAPManager iapManager = null;
    private ShopManager shopManager = null;
    private GuiManager guiManager = null;
    private AdsManager adsManager = null;

    private WaitForSeconds wait2s = null;

    /// <summary>
    /// initCoroutine and inited together make sure price loading starts at most once, and never
    /// again after it has finished.
    /// </summary>
    private Coroutine initCoroutine = null;
    private string weekPrice;
    private string weekPriceFree;
    private string monthPrice;
    private string yearPrice;
    private bool inited = false;

    private enum SubscriptionPlace {
        Window,
        PopUp,
        PopUpFull
    }

    /// <summary>
    /// Caches the managers that every show and close method uses, so those methods must not run
    /// before Awake.
    /// </summary>
    private void Awake() {
        gameManager = ServiceProvider.GameManager;
        iapManager = ServiceProvider.IAPManager;
        shopManager = ServiceProvider.ShopManager;
        guiManager = ServiceProvider.GuiManager;
        adsManager = ServiceProvider.AdsManager;

        wait2s = new WaitForSeconds(2f);
    }

    private void Init() {
        // The stored prices are used as they are; until DeferredInit has finished they are still
        // unset, and DeferredInit rewrites the free-trial labels once prices exist.
        weekPriceFree = string.Format(Singleton<LocalizationManager>.Instance.GetTextByKey("sub_jff3"), weekPrice);
        weekFreePriceTextPopUp.text = weekPriceFree;
        weekFreePriceTextPopUpFull.text = weekPriceFree;
        weekFreePriceTextWindow.text = weekPriceFree;

        shortDescriptionPopUpText.text = GetShortDiscription();
        shortDescriptionPopUpFullText.text = GetShortDiscription();
        shortDescriptionWindowText.text = GetShortDiscription();
        // Labels are refreshed on every call, but the price fetch below is started only on the
        // first one.
        if (inited || initCoroutine != null) { return; }
        initCoroutine = StartCoroutine(DeferredInit());
    }

    private System.Collections.IEnumerator DeferredInit()
    {
        // Polls once per frame, with no limit, until the store reports that prices are available.
        while (!iapManager.IsPriceAvailable()) { yield return null; }

        weekPrice = iapManager.GetLocalizedPrice(Purchase.PremiumMembershipWeek, true);
        weekPriceTextPopUp.text = weekPrice;
        weekPriceTextPopUpFull.text = weekPrice;
        weekPriceTextWindow.text = weekPrice;

        weekPriceFree = string.Format(Singleton<LocalizationManager>.Instance.GetTextByKey("sub_jff3"), weekPrice);
        weekFreePriceTextPopUp.text = weekPriceFree;
        weekFreePriceTextPopUpFull.text = weekPriceFree;
        weekFreePriceTextWindow.text = weekPriceFree;

        monthPrice = iapManager.GetLocalizedPrice(Purchase.PremiumMembershipMonth, true);
        monthPriceText.text = monthPrice;

        yearPrice = iapManager.GetLocalizedPrice(Purchase.PremiumMembershipYear, true);
        yearPriceText.text = yearPrice;

        // Marking the load done and clearing the handle stops Init from starting another fetch.
        inited = true;
        initCoroutine = null;
    }

    /// <summary>
    /// Shows the compact pop-up. Its close button stays hidden for two seconds, and ButtonCloseOn
    /// brings it back.
    /// </summary>
    public void SetPopUpSubscription() {
        if (subscriptionPopUp.activeInHierarchy ||
            subscriptionPopUpFull.activeInHierarchy ||
            subscriptionWindow.activeInHierarchy ||
            gameManager.PremiumActivated ||
            !gameManager.IsInternetAvaliable()) {
            return;
        }

        Init();
        // A player who has had premium before sees the plain weekly button; anyone else sees the
        // free-trial button.
        SwapButtonsPopUp(gameManager.playerDataU8.premiumWasActivated);

        buttonClose.SetActive(false);
        guiManager.FadeScreen(true);
        adsManager.SwapBanners(false);
        subscriptionPopUp.SetActive(true);

        StartCoroutine(ButtonCloseOn());
    }

    public void SetPopUpFullSubscription() {
        if (subscriptionPopUp.activeInHierarchy ||
            subscriptionPopUpFull.activeInHierarchy ||
            subscriptionWindow.activeInHierarchy ||
            gameManager.PremiumActivated ||
            !gameManager.IsInternetAvaliable()) {
            return;
        }

        Init();
        SwapButtonsPopUpFull(gameManager.playerDataU8.premiumWasActivated);

        guiManager.FadeScreen(true);
        adsManager.SwapBanners(false);
        subscriptionPopUpFull.SetActive(true);
    }

    /// <summary>
    /// If the window will not be shown, this resumes gameplay straight away, so the caller never
    /// waits on a window that never opens. A cold-start flag is also required here.
    /// </summary>
    public void SetSubscriptionWindow() {
        if (gameManager.PremiumActivated ||
            !gameManager.IsInternetAvaliable() ||
            !gameManager.SubscriptionColdStart) {
            EventManager.GamePlay();
            return;
        }

        // An already open window returns without resuming gameplay, because its own close button
        // does that.
        if (subscriptionWindow.activeInHierarchy) { return; }

        Init();
        SwapButtonsWindow(gameManager.playerDataU8.premiumWasActivated);

        subscriptionWindow.SetActive(true);
    }


    public void SetPremiumDailyRewardNotify() {
        premiumDailyRewardCoinsText.text =
            string.Format("{0} {1}", 
            premiumDailyReardCount, 
            Singleton<LocalizationManager>.Instance.GetTextByKey("p_coins"));

        guiManager.FadeScreen(true);
        premiumDailyRewardPopUp.SetActive(true);
    }

    public void ButtonPremiumDailyRewardOk() {
        SoundManager.Play("guiTap");

        // The notice is hidden through its animator's exit trigger rather than being deactivated
        // here.
        gameManager.SetMoney(premiumDailyReardCount);

        guiManager.FadeScreen(false);
        premiumDailyRewardPopUp.GetComponent<Animator>().SetTrigger("exit");
    }

    /// <summary>
    /// The placement click is recorded before the switch. Index 1 buys the weekly plan, 2 the
    /// monthly and 3 the yearly; any other index buys nothing.
    /// </summary>
    public void ButtonActivateSubscription(int index) {
        Singleton<PremiumMembershipPlacements>.Instance.ClickPlacement();

        switch (index)
        {
            case 1:
                iapManager.PurchaseSubscription(Purchase.PremiumMembershipWeek);
                break;
            case 2:
                iapManager.PurchaseSubscription(Purchase.PremiumMembershipMonth);
                break;
            case 3:
                iapManager.PurchaseSubscription(Purchase.PremiumMembershipYear);
                break;
        }
    }

    public void ButtonSetPopUpFullSubscription() {
        SetPopUpFullSubscription();
        // The placement is set even when SetPopUpFullSubscription returned early without opening
        // the pop-up.
        Singleton<PremiumMembershipPlacements>.Instance.SetPlacement(PremiumMembershipPlacement.PremiumMembershipShop);
    }

    /// <summary>
    /// Turns off the fade and restores the banners that were hidden when the pop-up opened.
    /// </summary>
    public void ButtonSubscriptionPopUpClose() {
        SoundManager.Play("guiTap");

        guiManager.FadeScreen(false);
        subscriptionPopUp.GetComponent<Animator>().SetTrigger("exit");
        adsManager.SwapBanners(true);
    }

    public void ButtonSubscriptionPopUpFullClose() {
        SoundManager.Play("guiTap");

        guiManager.FadeScreen(false);
        subscriptionPopUpFull.GetComponent<Animator>().SetTrigger("exit");
        adsManager.SwapBanners(true);
    }

    public void ButtonSubscriptionWindowClose() {
        SoundManager.Play("guiTap");

        // The window never faded the screen or hid banners, so it is just deactivated and gameplay
        // resumes.
        subscriptionWindow.gameObject.SetActive(false);
        EventManager.GamePlay();
    }

    public void ButtonGoToSite(string url)
    {
        Debug.LogError("BBBBBBNNNN");
        Application.OpenURL(url);
    }

    public void OpenTermsOfUse() {
        
        // The text is rebuilt each time it opens, so it shows whatever prices are loaded at that
        // moment.
        termOfUseText.text = GetTermsOfUse();
        DisableObjects(true);
        termOfUseWindow.SetActive(true);
    }

    public void ButtonCloseTermOfUse() {
        termOfUseWindow.SetActive(false);
        DisableObjects(false);
    }

    /// <summary>
    /// Uses activeSelf and checks the pop-up, then the full pop-up, then the window, closing at
    /// most one of them.
    /// </summary>
    public void SubscriptionComplete() {
        if (subscriptionPopUp.activeSelf)
        {
            ButtonSubscriptionPopUpClose();
            return;
        }

        if(subscriptionPopUpFull.activeSelf)
        {
            ButtonSubscriptionPopUpFullClose();
            return;
        }

        if(subscriptionWindow.activeSelf)
        {
            ButtonSubscriptionWindowClose();
            return;
        }
    }

    /// <summary>
    /// value true shows the paid weekly button and hides the free-trial one; value false does the
    /// opposite.
    /// </summary>
    public void SwapButtonsPopUp(bool value) {
        buttonWeekFreePopUp.SetActive(!value);
        buttonWeekPopUp.SetActive(value);
    }

    public void SwapButtonsPopUpFull(bool value) {
        buttonWeekFreePopUpFull.SetActive(!value);
        buttonWeekPopUpFull.SetActive(value);
    }

    public void SwapButtonsWindow(bool value) {
        buttonWeekFreeWindow.SetActive(!value);
        buttonWeekWindow.SetActive(value);
    }

    private System.Collections.IEnumerator ButtonCloseOn() {
        yield return wait2s;
        buttonClose.SetActive(true);
    }

    /// <summary>
    /// With value true every listed object is hidden; with false they are all shown again.
    /// </summary>
    private void DisableObjects(bool value = true) {
        for (int i = 0; i < disableObjects.Length; i++) {
            disableObjects[i].SetActive(!value);
        }
    }

    private string GetSmallText() {
        return string.Format("{0} {1} {2}", 
            Singleton<LocalizationManager>.Instance.GetTextByKey("sub_jff1"),
            weekPrice,
            Singleton<LocalizationManager>.Instance.GetTextByKey("sub_jff2"));
    }

    /// <summary>
    /// The localized template takes {0} week, {1} month and {2} year. An index above 2 would make
    /// string.Format throw a FormatException. An empty or missing translation falls back to the
    /// built-in English text.
    /// </summary>
    private string GetShortDiscription() {
        string description = Singleton<LocalizationManager>.Instance.GetTextByKey("sub_shdesc");
        if (string.IsNullOrEmpty(description)) {
            description = "Premium Membership for {0} weekly/{1} monthly/{2} yearly offers a subscription after a 3-day free trial for unlocking 15 exclusive knives, getting 1000 coins daily and removing ads. This is Auto-renewable subscription. Subscription automatically renews unless auto-renew is turned off at least 24h before the period ends; account will be charged for renewal as well. You may turn it off in Account Settings. Any unused portion of a free-trial period will be forfeited when the user purchases a subscription. To learn more about Subscribtions conditions, Privacy Policy and Terms of Use tap on this text.";
        }
        return string.Format(description, weekPrice, monthPrice, yearPrice);
    }

    private string GetTermsOfUse() {
        string terms = Singleton<LocalizationManager>.Instance.GetTextByKey("sub_fulldesc");
        string heading = Singleton<LocalizationManager>.Instance.GetTextByKey("sub_decshead");
        if (string.IsNullOrEmpty(heading)) {
            heading = "SUBSCRIPTION PRICING AND TERMS";
        }
        if (string.IsNullOrEmpty(terms)) {
            terms = 
                "\r\n" +
                "- Weekly Premium Membership  for {0} offers a weekly subscription after a 3-day free trial for unlocking 15 exclusive knives, getting 1000 coins daily and removing ads.\r\n" +
                "- Monthly Premium Membership for {1} offers a monthly subscription for unlocking 15 exclusive knives, getting 1000 coins daily and removing ads.\r\n" +
                "- Yearly Premium Membership for {2} offers a yearly subscription for unlocking 15 exclusive knives, getting 1000 coins daily and removing ads.";
        }
        // The heading is placed inside the format string and wrapped in a rich-text size tag, so
        // any brace in a localized heading is read as a placeholder.
        return string.Format("<size=30>" + heading + "</size>\r\n\r\n\r\n" + terms, weekPrice, monthPrice, yearPrice);
    }
}
