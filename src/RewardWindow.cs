/*
 * Shows a modal prize window for either a knife or a coin reward, runs the collect sequence, then
 * tears the window down. ButtonCollectGift must be called first: it stores the prize and an
 * optional close callback, sets up the knife or coin visuals, and starts a looped celebration
 * sound if sound is on. ButtonGetGift then starts either the knife exit or the coin particle
 * flight. Both paths end in CloseDailyPrize, which routes the GUI, stops the looped sound and
 * resets the window so it can open again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject particlesGo;
    [SerializeField]
    private GameObject weaponGo;
    [SerializeField]
    private GameObject coinsParticlesGo;
    [SerializeField]
    private GameObject coinsAmountGroup;
    [SerializeField]
    private GameObject bgLightGo;
    [SerializeField]
    private GameObject rewardWindowGo;
    [SerializeField]
    private Animator dailyPrizeAnimator;
    [SerializeField]
    private Animator coinsAnimator;
    [SerializeField]
    private Animator weaponsAnimator;
    [SerializeField]
    private Text typeText;
    [SerializeField]
    private Text coinsAmountText;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private Transform coinsTarget;
    private GameManager gameManager;
    private GuiManager guiManager;
    private ShopManager shopManager;
    private ParticleSystem coinsParticleSystem;
    private PrizeParams rewardPrizeParams;
    private Action closeAction;
    /// <summary>
    /// Set by the first ButtonGetGift and cleared only in ResetRewardWindow, so one prize is
    /// collected once per opening.
    /// </summary>
    private bool alreadyGet;
    private float curveLength;
    private int? soundLinkSalut;

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        guiManager = ServiceProvider.GuiManager;
        shopManager = ServiceProvider.ShopManager;
        coinsParticleSystem = coinsParticlesGo.GetComponent<ParticleSystem>();
        // The time of the last curve key is how long CoinsParticles moves the coins, so the curve
        // needs at least one key. For example, a last key at 0.8 gives a flight of about 0.8
        // seconds.
        curveLength = curve.keys[curve.length - 1].time;
    }

    /// <summary>
    /// Any prize type other than Knife is shown as coins. knifeIndex picks a child of weaponGo, so
    /// it must be below that object's child count.
    /// </summary>
    public void ButtonCollectGift(PrizeParams rewardPrizeParams, Action action = null)
    {
        guiManager.ButtonPauseOk();
        closeAction = action;
        this.rewardPrizeParams = rewardPrizeParams;
        guiManager.SwitchDownButtons(GuiState.DailyPrize);
        rewardWindowGo.SetActive(true);
        guiManager.SetModalWindowOpened(true);
        if (rewardPrizeParams.prizeType == PrizeType.Knife)
        {
            coinsAmountGroup.SetActive(false);
            bgLightGo.SetActive(false);
            typeText.enabled = true;
            typeText.text = $"{Scripts.Utilities.Singleton<LocalizationManager>.Instance.GetTextByKey("dp_newknife")}";
            weaponGo.transform.GetChild(rewardPrizeParams.knifeIndex).gameObject.SetActive(true);
            weaponGo.SetActive(true);
            SoundManager.Play("chestPrize", null);
        }
        else
        {
            bgLightGo.SetActive(true);
            coinsAmountGroup.SetActive(true);
            coinsAmountText.text = $"{rewardPrizeParams.coinsAmount}";
            typeText.enabled = false;
            coinsAnimator.SetTrigger("big");
            SoundManager.Play("giftMoneyBig", null);
        }
        if (gameManager.playerDataU1.sound)
        {
            // The handle is kept so CloseDailyPrize can stop the loop. It stays null when sound is
            // off.
            soundLinkSalut = SoundManager.PlayLooped("giftSalut", null, false);
        }
        particlesGo.SetActive(true);
    }

    public void ButtonGetGift()
    {
        // Blocks repeated taps, which would start the coroutines twice and could add the coins
        // twice.
        if (alreadyGet) return;
        alreadyGet = true;
        guiManager.SoundTap();
        guiManager.FlashLight();
        if (rewardPrizeParams.prizeType == PrizeType.Knife)
        {
            weaponsAnimator.SetTrigger("exit");
            SoundManager.Play("giftOut", null);
            StartCoroutine(CloseDailyPrize());
        }
        else
        {
            StartCoroutine(CoinsParticles());
        }
    }

    private IEnumerator CloseDailyPrize()
    {
        // The short wait gives the exit animation and sound time to play before the window closes.
        yield return new WaitForSeconds(0.5f);
        // Only Knife and Money change the screen. Any other type skips navigation but still stops
        // the sound and resets.
        switch (rewardPrizeParams.prizeType)
        {
            case PrizeType.Knife:
                shopManager.SetNew(rewardPrizeParams.knifeIndex);
                // When a callback was given, the caller decides what happens next. Otherwise the
                // achievement is counted and the weapons screen opens.
                if (closeAction != null)
                {
                    closeAction();
                }
                else
                {
                    Scripts.Utilities.Singleton<AchivmentsControl>.Instance.WinWeapon();
                    guiManager.ButtonHome();
                    guiManager.ButtonWeapons();
                    guiManager.SwitchDownButtons(GuiState.Weapons);
                }
                break;
            case PrizeType.Money:
                guiManager.ButtonHome();
                guiManager.SwitchDownButtons(GuiState.Menu);
                break;
        }
        if (soundLinkSalut != null)
        {
            SoundManager.Stop(soundLinkSalut, true);
        }
        soundLinkSalut = null;
        ResetRewardWindow();
    }

    private IEnumerator CoinsParticles()
    {
        yield return new WaitForSeconds(1f);
        coinsParticlesGo.SetActive(true);
        SoundManager.Play("chestBoom", null);
        coinsAnimator.SetTrigger("exit");
        yield return new WaitForSeconds(1f);

        // The buffer is sized to the system's maximum. GetParticles returns how many particles are
        // alive, and only that many are moved.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[coinsParticleSystem.main.maxParticles];
        int particlesAmount = coinsParticleSystem.GetParticles(particles);
        var startPos = new Vector3[particlesAmount];
        for (int i = 0; i < particlesAmount; i++)
        {
            startPos[i] = particles[i].position;
        }
        var startTime = Time.time;
        // Each frame, every coin is placed between its start position and coinsTarget by the curve
        // value at the elapsed time. A value of 0 leaves the coin at its start, and 1 puts it on
        // the target.
        while (Time.time - startTime <= curveLength)
        {
            for (int i = 0; i < particlesAmount; i++)
            {
                particles[i].position = Vector3.Lerp(startPos[i], coinsTarget.localPosition,
                    curve.Evaluate(Time.time - startTime));
            }
            coinsParticleSystem.SetParticles(particles, particlesAmount);
            yield return null;
        }
        // Setting alpha to zero hides the coins before the money is added and the system is
        // switched off.
        for (int i = 0; i < particlesAmount; i++)
        {
            particles[i].startColor = new Color32(255, 255, 255, 0);
        }
        coinsParticleSystem.SetParticles(particles, particlesAmount);
        gameManager.SetMoney(rewardPrizeParams.coinsAmount);
        coinsParticlesGo.SetActive(false);
        StartCoroutine(CloseDailyPrize());
    }

    /// <summary>
    /// Deactivates every knife child so the next knife index shows on its own, and clears
    /// alreadyGet for the next reward.
    /// </summary>
    private void ResetRewardWindow()
    {
        particlesGo.SetActive(false);
        alreadyGet = false;
        foreach (Transform weapon in weaponGo.transform) weapon.gameObject.SetActive(false);
        weaponGo.SetActive(false);
        rewardWindowGo.SetActive(false);
        guiManager.SetModalWindowOpened(false);
    }
}
