/*
 * Drives the achievements screen. It loads achievement definitions from a Resources asset,
 * overlays the states saved in player data, and binds each child of a UI group to an achievement
 * by position. LoadAchivmentsData must run first: the other methods index into that data, and
 * NewAchivment does nothing until it has run. InitAchivments repaints the list and queues every
 * Open achievement. PrepareForReward and NextReward then show one popup per queued item, where
 * RewardButton or the ad path marks it Rewarded, grants coins or a knife, and saves. Picking a
 * toggle shows that achievement's preview, reward and progress in a detail panel.
 */
using System.Collections.Generic;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class AchivmentsManager : MonoBehaviour
{
    /// <summary>
    /// Awake subscribes to its OnChange event, so each pick the player makes refreshes the detail
    /// panel with sound and description.
    /// </summary>
    [SerializeField]
    private BetterToggleGroup toggleGroup;

    [SerializeField]
    private Transform group;

    [SerializeField]
    private Button rewardButton;

    [SerializeField]
    private Button x2rewardButton;

    [SerializeField]
    private Button knifeRewardButton;

    [SerializeField]
    private Text rewardText;

    [SerializeField]
    private Text x2rewardText;

    [SerializeField]
    private Text popUpDiscription;

    [SerializeField]
    private Text amountText;

    [SerializeField]
    private Text rewardCoinsCount;

    [SerializeField]
    private Image popUpPreview;

    [SerializeField]
    private Text discription;

    [SerializeField]
    private Image preview;

    [SerializeField]
    private Image fadeImage;

    [SerializeField]
    private Image previewImage;

    [SerializeField]
    private Image progressFillImage;

    [SerializeField]
    private Animator popUpAnim;

    [SerializeField]
    private Transform popUpUnlocked;

    [SerializeField]
    private Transform popUp;

    /// <summary>
    /// DescriptionButton compares these four toggles by reference against the current achievement's
    /// toggle to choose which link action to run.
    /// </summary>
    [SerializeField]
    private Toggle rateToggle;

    [SerializeField]
    private Toggle fbToggle;

    [SerializeField]
    private Toggle instToggle;

    [SerializeField]
    private Toggle twToggle;

    [SerializeField]
    private ParticleSystem rewardParticles;

    [SerializeField]
    private ParticleSystem x2rewardParticles;

    [SerializeField]
    private ParticleSystem knifeRewardParticles;

    /// <summary>
    /// Shown only for a Closed achievement with a nonzero target; its fill image is scaled
    /// horizontally by the progress ratio.
    /// </summary>
    [SerializeField]
    private GameObject progressGo;

    [SerializeField]
    private GameObject rewardPreviewGo;

    [SerializeField]
    private GameObject rewardCoinsGo;

    /// <summary>
    /// NextReward switches these three objects on or off by reward type, which decides which take
    /// button the popup offers.
    /// </summary>
    [SerializeField]
    private GameObject takeRewardButtonGo;

    [SerializeField]
    private GameObject x2takeRewardButtonGo;

    [SerializeField]
    private GameObject takeKnifeRewardButtonGo;

    /// <summary>
    /// Asset holding the achievement list, indexable by position and looked up by toggle or state.
    /// It stays null until LoadAchivmentsData runs.
    /// </summary>
    private AchivmentsItems achivmentsData;

    /// <summary>
    /// The achievement last shown by TglGroupOnChange. RewardButton, GetAdsReward,
    /// DescriptionButton and Update all act on it, so the popup must select it before any reward is
    /// taken.
    /// </summary>
    private Achivment curAchivment;

    private GameManager gameManager;

    private GuiManager guiManager;

    private ShopManager shopManager;

    private ParticlesManager particlesManager;

    /// <summary>
    /// Running position InitGroup uses to pair the n-th child with the n-th achievement.
    /// </summary>
    private int initIndex;

    private bool inited;

    /// <summary>
    /// Set when a knife reward is taken. NextReward then stops walking the queue and opens the
    /// weapons screen instead.
    /// </summary>
    private bool needOpenShop;

    /// <summary>
    /// Open achievements collected by InitAchivments and consumed front first by NextReward.
    /// </summary>
    private List<Achivment> notRewarded = new List<Achivment>();

    /// <summary>
    /// Android player class and its current activity, fetched once in Awake.
    /// </summary>
    private AndroidJavaClass unityPlayerClass;

    private AndroidJavaObject currentActivity;

    /// <summary>
    /// Caches the shared managers and hooks the toggle group before any achievement data exists.
    /// The handler therefore relies on LoadAchivmentsData having run before the first pick.
    /// </summary>
    private void Awake()
    {
        this.gameManager = ServiceProvider.GameManager;
        this.guiManager = ServiceProvider.GuiManager;
        this.particlesManager = ServiceProvider.ParticlesManager;
        this.shopManager = ServiceProvider.ShopManager;
        this.toggleGroup.OnChange += delegate(Toggle newActive)
        {
            this.TglGroupOnChange(newActive, true, true);
        };
        this.unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        this.currentActivity = this.unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
    }

    /// <summary>
    /// Pads the saved state list, copies each saved state onto the asset entry with the same index,
    /// then binds the UI children. This must precede InitAchivments, SaveAchivmentsData and
    /// NewAchivment.
    /// </summary>
    public void LoadAchivmentsData()
    {
        Debug.LogError("53");
        this.achivmentsData = (AchivmentsItems)Resources.Load("Achivments/AchivmentsItems");
        List<AchivmentState> states = this.gameManager.playerData.achivmentStates;
        // Padding comes first so the copy below finds a state for every new entry. For example, 50
        // saved states and 54 definitions get 4 Closed states appended.
        this.AchievementVersionAdaptation(states);
        for (int i = 0; i < states.Count; i++)
        {
            this.achivmentsData[i].state = states[i];
        }
        this.initIndex = 0;
        this.InitGroup(this.group);
        this.inited = true;
        Debug.LogError(this.achivmentsData.Length+"QQQQ");
    }

    /// <summary>
    /// Appends Closed states until the saved list matches the definition count. It only ever grows
    /// the list: when the list is already longer, missingCount is negative and the loop does not
    /// run.
    /// </summary>
    private void AchievementVersionAdaptation(List<AchivmentState> states)
    {
        if (states.Count != this.achivmentsData.Length)
        {
            int missingCount = this.achivmentsData.Length - states.Count;
            for (int i = 0; i < missingCount; i++)
            {
                states.Add(AchivmentState.Closed);
            }
        }
    }

    /// <summary>
    /// Writes every achievement's state back into player data and saves. An empty list is filled by
    /// appending. Otherwise entries are overwritten by index, which relies on the list being at
    /// least as long as the data, as the padding in LoadAchivmentsData ensures.
    /// </summary>
    private void SaveAchivmentsData()
    {
        List<AchivmentState> states = this.gameManager.playerData.achivmentStates;
        if (states.Count > 0)
        {
            for (int i = 0; i < this.achivmentsData.Length; i++)
            {
                states[i] = this.achivmentsData[i].state;
            }
        }
        else
        {
            for (int j = 0; j < this.achivmentsData.Length; j++)
            {
                states.Add(this.achivmentsData[j].state);
            }
        }
        this.gameManager.SavePlayerData();
    }

    /// <summary>
    /// Binds each direct child of the group, in hierarchy order, to the next achievement. It finds
    /// the child's toggle, its "New" badge, and the Icon and Checkmark images under "Background".
    /// Child order must match the order of achievements in the asset.
    /// </summary>
    private void InitGroup(Transform group)
    {
        foreach (Transform child in group)
        {
            Achivment achivment = this.achivmentsData[this.initIndex];
            achivment.toggle = child.GetComponent<Toggle>();
            achivment.isNewImage = child.Find("New").GetComponent<Image>();
            Transform background = child.Find("Background");
            achivment.stateImage = background.Find("Icon").GetComponent<Image>();
            achivment.checkImage = background.Find("Checkmark").GetComponent<Image>();
            this.initIndex++;
        }
    }

    /// <summary>
    /// Rebuilds the reward queue and repaints every entry. The entry whose toggle is on refreshes
    /// the detail panel silently. The method ends by updating the counter and, if anything was
    /// queued, opening the reward popup.
    /// </summary>
    public void InitAchivments(bool setProgress = false)
    {
        // Clearing first keeps repeated calls from queueing the same achievement twice.
        this.notRewarded.Clear();
        if (setProgress)
        {
            // Stats are copied before anything is drawn, so the progress bars reflect current
            // player data.
            this.SetAchievementsProgress();
        }
        for (int i = 0; i < this.achivmentsData.Length; i++)
        {
            Achivment achivment = this.achivmentsData[i];
            switch (achivment.state)
            {
                // Open entries get no icon change here; the reward popup handles them.
                case AchivmentState.Open:
                    this.notRewarded.Add(achivment);
                    break;
                case AchivmentState.Rewarded:
                    achivment.stateImage.sprite = achivment.imageOpened;
                    achivment.checkImage.color = this.achivmentsData.availableColor;
                    break;
                case AchivmentState.Closed:
                    achivment.checkImage.color = this.achivmentsData.nonAvailableColor;
                    break;
            }
            if (achivment.isNew)
            {
                achivment.isNewImage.enabled = true;
            }
            else
            {
                achivment.isNewImage.enabled = false;
            }
            // Only the selected entry refreshes the panel, with no sound, so repainting does not
            // play a tap.
            if (achivment.toggle.isOn)
            {
                this.TglGroupOnChange(achivment.toggle, false, true);
            }
        }
        this.SetAmount();
        this.PrepareForReward();
    }

    /// <summary>
    /// Fills the detail panel for the achievement tied to the toggle and makes it curAchivment. The
    /// sound and description flags let callers refresh silently, or blank the text while the popup
    /// shows its own description.
    /// </summary>
    private void TglGroupOnChange(Toggle newActive, bool sound = true, bool description = true)
    {
        Achivment achievment = this.achivmentsData.GetAchivment(newActive);
        this.preview.sprite = achievment.stateImage.sprite;
        // An achievement with a preview image shows that image; otherwise the panel shows the coin
        // amount from reward.
        if (achievment.imagePreview != null)
        {
            this.previewImage.sprite = achievment.imagePreview;
            this.rewardCoinsGo.SetActive(false);
            this.rewardPreviewGo.SetActive(true);
        }
        else
        {
            this.rewardCoinsCount.text = string.Format("{0}", achievment.reward);
            this.rewardPreviewGo.SetActive(false);
            this.rewardCoinsGo.SetActive(true);
        }
        // The nonzero-target check also avoids a division by zero. For example, curProgress 30
        // with target 120 gives 0.25, a quarter-width fill; 150 of 120 clamps to 1.
        if (achievment.target != 0 && achievment.state == AchivmentState.Closed)
        {
            float progress = (float)achievment.curProgress / achievment.target;
            progress = Mathf.Clamp01(progress);
            this.progressFillImage.rectTransform.localScale = new Vector3(progress, 1f, 1f);
            this.progressGo.SetActive(true);
        }
        else
        {
            this.progressGo.SetActive(false);
        }
        if (description)
        {
            this.discription.text = LocalizationManager.Instance.GetTextByKey(achievment.name);
            this.discription.fontStyle = achievment.descriptionFontStyle;
            this.discription.color = achievment.descriptionFontColor;
        }
        else
        {
            this.discription.text = string.Empty;
        }
        this.curAchivment = achievment;
        if (sound)
        {
            SoundManager.Play("guiTap");
        }
    }

    /// <summary>
    /// Opens the faded popup only when the queue has items. needOpenShop is cleared so that a knife
    /// taken in an earlier sequence does not cut this one short.
    /// </summary>
    private void PrepareForReward()
    {
        if (this.notRewarded.Count == 0)
        {
            return;
        }
        this.guiManager.FadeScreen(true);
        this.popUpUnlocked.gameObject.SetActive(true);
        this.popUp.gameObject.SetActive(true);
        this.needOpenShop = false;
        this.NextReward();
    }

    /// <summary>
    /// Shows the first queued achievement, selected silently and without a description. Money
    /// rewards show the plain take button along with the single and doubled amounts; knife rewards
    /// show only the knife button. Once the queue is empty or a knife was just taken, the method
    /// closes the popup and either opens the weapons screen or repaints the list.
    /// </summary>
    public void NextReward()
    {
        if (this.notRewarded.Count != 0 && !this.needOpenShop)
        {
            Achivment achievment = this.notRewarded[0];
            this.notRewarded.Remove(achievment);
            this.TglGroupOnChange(achievment.toggle, false, false);
            this.popUpDiscription.text = LocalizationManager.Instance.GetTextByKey(achievment.name);
            this.popUpPreview.sprite = achievment.imageOpened;
            if (achievment.rewardType == RewardType.Money)
            {
                this.takeKnifeRewardButtonGo.SetActive(false);
                this.takeRewardButtonGo.SetActive(true);
                this.x2takeRewardButtonGo.SetActive(false);
                this.rewardText.text = string.Format("{0}", achievment.reward);
                this.x2rewardText.text = string.Format("{0}", achievment.reward * 2);
            }
            else if (achievment.rewardType == RewardType.Knife)
            {
                this.takeKnifeRewardButtonGo.SetActive(true);
                this.takeRewardButtonGo.SetActive(false);
                this.x2takeRewardButtonGo.SetActive(false);
            }
            this.popUpAnim.SetTrigger("open");
            SoundManager.Play("guiAchOpen");
            return;
        }
        // The badge is cleared only when the queue is empty. After a knife reward, the remaining
        // items stay in the queue and the badge stays on.
        this.guiManager.FadeScreen(false);
        this.popUp.gameObject.SetActive(false);
        this.popUpUnlocked.gameObject.SetActive(false);
        if (this.notRewarded.Count == 0)
        {
            this.guiManager.SignAchivments(false);
        }
        if (this.needOpenShop)
        {
            this.guiManager.ButtonWeapons();
            return;
        }
        // InitAchivments re-scans the states, so any achievement still Open is queued again and
        // the popup reopens.
        this.InitAchivments(false);
    }



    /// <summary>
    /// Disables the double-reward button, then grants the reward only from the video callback. The
    /// amount is read from curAchivment at callback time and passed as text.
    /// </summary>
    public void AdsRewardButton()
    {
        Debug.LogError("AAAAAAA");
        this.x2rewardButton.interactable = false;
        this.gameManager.ShowRewardedVideo(delegate
        {
            this.GetAdsReward(this.curAchivment.reward.ToString());
        }, "Achievement");
    }

    /// <summary>
    /// Marks curAchivment Rewarded and grants it. Money adds reward to the coins. Knife passes
    /// reward to shopManager.SetNew, re-checks weapon achievements and sets needOpenShop, so the
    /// next NextReward opens the weapons screen.
    /// </summary>
    public void RewardButton()
    {
        this.curAchivment.state = AchivmentState.Rewarded;
        if (this.curAchivment.rewardType == RewardType.Money)
        {
            this.gameManager.SetMoney(this.curAchivment.reward);
            this.rewardButton.interactable = false;
            this.particlesManager.EmitCoins(this.rewardParticles);
        }
        else if (this.curAchivment.rewardType == RewardType.Knife)
        {
            this.shopManager.SetNew(this.curAchivment.reward);
            this.knifeRewardButton.interactable = false;
            this.particlesManager.EmitCoins(this.knifeRewardParticles);
            Singleton<AchivmentsControl>.Instance.CheckAhievementWeapons();
            this.needOpenShop = true;
        }
        this.FinishReward();
    }

    /// <summary>
    /// Shared ending for both reward paths: it plays a sound, reports to daily quests, saves the
    /// new state and closes the popup animation.
    /// </summary>
    private void FinishReward()
    {
        SoundManager.Play("guiAchGet");
        Singleton<DailyQuestsControl>.Instance.AchievementGet();
        this.SaveAchivmentsData();
        this.popUpAnim.SetTrigger("close");
        // The achievements button keeps animating while any achievement is still Open.
        if (this.achivmentsData.GetAchivment(AchivmentState.Open) == null)
        {
            this.guiManager.AchivmentsButtonAnim(false);
        }
    }

    /// <summary>
    /// Unlocks the achievement at index only if it is Closed. Open or Rewarded entries are left as
    /// they are, so repeat calls do nothing, and calls made before LoadAchivmentsData are ignored.
    /// The text notification appears only when requested and the swipe tutorial flag is off.
    /// </summary>
    public void NewAchivment(int index, bool showNotification = true)
    {
        if (!this.inited)
        {
            return;
        }
        Achivment achivment = this.achivmentsData[index];
        if (achivment.state == AchivmentState.Closed)
        {
            achivment.state = AchivmentState.Open;
            if (showNotification && !this.gameManager.playerData.swipeTutor)
            {
                TextNotificationManager.Instance.Add(LocalizationManager.Instance.GetTextByKey(achivment.name), true);
            }
            SoundManager.Play("guiAchive");
            this.SaveAchivmentsData();
            this.guiManager.SignAchivments(true);
            this.guiManager.AchivmentsButtonAnim(true);
            this.gameManager.SaveInCloud();
        }
    }

    /// <summary>
    /// If the current achievement uses one of the four link toggles, runs the matching GuiManager
    /// action and then repaints. Repainting queues any achievement that is Open by then and shows
    /// the popup.
    /// </summary>
    public void DescriptionButton()
    {
        bool isLinkToggle = false;
        if (this.curAchivment.toggle == this.rateToggle)
        {
            this.guiManager.ButtonRate();
            isLinkToggle = true;
        }
        else if (this.curAchivment.toggle == this.fbToggle)
        {
            this.guiManager.ButtonFaceBook();
            isLinkToggle = true;
        }
        else if (this.curAchivment.toggle == this.twToggle)
        {
            this.guiManager.ButtonTwitter();
            isLinkToggle = true;
        }
        else if (this.curAchivment.toggle == this.instToggle)
        {
            this.guiManager.ButtonInstagram();
            isLinkToggle = true;
        }
        if (isLinkToggle)
        {
            this.InitAchivments(false);
        }
    }

    /// <summary>
    /// Counts knife achievements that are already Rewarded; Open ones are not counted.
    /// </summary>
    public int GetAchievementOpenWeaponsCount()
    {
        int count = 0;
        for (int i = 0; i < this.achivmentsData.Length; i++)
        {
            if (this.achivmentsData[i].rewardType == RewardType.Knife && this.achivmentsData[i].state == AchivmentState.Rewarded)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Shows the rewarded count over the entry count minus three. For example, 10 rewarded out of
    /// 57 entries reads "10/54".
    /// </summary>
    private void SetAmount()
    {
        this.amountText.text = string.Format("{0}/{1}", this.achivmentsData.GetRewardedCount(), this.achivmentsData.Length - 3);
    }

    public int GetAchievementsCount()
    {
        return this.achivmentsData.Length;
    }

    /// <summary>
    /// Copies lifetime stats into the curProgress of fixed indices, with several achievements
    /// sharing one stat; for example, indices 0 to 3 all take the throw count. The asset must hold
    /// at least 54 entries, since index 53 is written, and its order must match these indices. Tree
    /// height is truncated to an int.
    /// </summary>
    private void SetAchievementsProgress()
    {
        this.achivmentsData[0].curProgress = this.gameManager.playerData.throws;
        this.achivmentsData[1].curProgress = this.gameManager.playerData.throws;
        this.achivmentsData[2].curProgress = this.gameManager.playerData.throws;
        this.achivmentsData[3].curProgress = this.gameManager.playerData.throws;
        this.achivmentsData[8].curProgress = this.gameManager.playerData.meditationMaxThrust;
        this.achivmentsData[23].curProgress = this.gameManager.playerData.meditationMaxThrust;
        this.achivmentsData[24].curProgress = this.gameManager.playerData.meditationMaxThrust;
        this.achivmentsData[25].curProgress = this.gameManager.playerData.meditationMaxThrust;
        this.achivmentsData[9].curProgress = (int)this.gameManager.playerData.treesMaxHeight;
        this.achivmentsData[38].curProgress = (int)this.gameManager.playerData.treesMaxHeight;
        this.achivmentsData[39].curProgress = (int)this.gameManager.playerData.treesMaxHeight;
        this.achivmentsData[40].curProgress = (int)this.gameManager.playerData.treesMaxHeight;
        this.achivmentsData[10].curProgress = this.gameManager.playerData.endlessTotalObjects;
        this.achivmentsData[26].curProgress = this.gameManager.playerData.endlessTotalObjects;
        this.achivmentsData[27].curProgress = this.gameManager.playerData.endlessTotalObjects;
        this.achivmentsData[28].curProgress = this.gameManager.playerData.endlessTotalObjects;
        this.achivmentsData[11].curProgress = this.gameManager.playerData.targetMaxCombo;
        this.achivmentsData[32].curProgress = this.gameManager.playerData.targetMaxCombo;
        this.achivmentsData[33].curProgress = this.gameManager.playerData.targetMaxCombo;
        this.achivmentsData[16].curProgress = this.gameManager.playerData.rowThrows;
        this.achivmentsData[17].curProgress = this.gameManager.playerData.gameVisit;
        this.achivmentsData[53].curProgress = this.gameManager.playerData.gachaOpenCount;
        this.achivmentsData[29].curProgress = this.gameManager.playerDataU2.droneKickedCount;
        this.achivmentsData[30].curProgress = this.gameManager.playerDataU2.droneKickedCount;
        this.achivmentsData[31].curProgress = this.gameManager.playerDataU2.droneKickedCount;
        this.achivmentsData[35].curProgress = this.gameManager.playerDataU2.goldenBagCount;
        this.achivmentsData[36].curProgress = this.gameManager.playerDataU2.goldenBagCount;
        this.achivmentsData[37].curProgress = this.gameManager.playerDataU2.goldenBagCount;
        this.achivmentsData[42].curProgress = this.gameManager.playerDataU2.allEarnedCoins;
        this.achivmentsData[43].curProgress = this.gameManager.playerDataU2.allEarnedCoins;
        this.achivmentsData[44].curProgress = this.gameManager.playerDataU2.allEarnedCoins;
        this.achivmentsData[45].curProgress = this.gameManager.playerDataU2.allEarnedCoins;
        this.achivmentsData[46].curProgress = this.gameManager.playerDataU2.raceTotalObjects;
        this.achivmentsData[47].curProgress = this.gameManager.playerDataU2.raceTotalObjects;
        this.achivmentsData[48].curProgress = this.gameManager.playerDataU2.raceTotalObjects;
        this.achivmentsData[49].curProgress = this.gameManager.playerDataU2.raceTotalObjects;
        this.achivmentsData[50].curProgress = this.gameManager.playerDataU2.raceTotalWeapons;
        this.achivmentsData[51].curProgress = this.gameManager.playerDataU2.raceTotalWeapons;
        this.achivmentsData[52].curProgress = this.gameManager.playerDataU2.raceTotalWeapons;
    }

    /// <summary>
    /// Marks the current achievement Rewarded and adds twice the parsed amount, so "25" yields 50
    /// coins, before finishing like the plain reward.
    /// </summary>
    private void GetAdsReward(string money)
    {
        this.curAchivment.state = AchivmentState.Rewarded;
        this.gameManager.SetMoney(int.Parse(money) * 2);
        this.particlesManager.EmitCoins(this.x2rewardParticles);
        this.FinishReward();
    }

    /// <summary>
    /// Every frame, if an active object named TakeRewardButton exists, writes the current reward
    /// into the Text on its third child's first child. curAchivment must be set by then.
    /// </summary>
    private void Update()
    {
        if (GameObject.Find("TakeRewardButton") != null)
        {
            GameObject.Find("TakeRewardButton").transform.GetChild(2).GetChild(0).GetComponent<Text>().text =
                curAchivment.reward.ToString();
        }
    }

    private void Start ()
    {
        
    }
}
