/*
 * Runs a timed free chest: a countdown from the player's last spin date, a tap-through opening
 * that pays out either coins or one weapon, and an optional second chest or timer skip paid for
 * with a rewarded video. Init decides between the ready state and a one-second countdown
 * coroutine, and it is called again at the end of every flow to restart that cycle. ButtonGacha
 * stamps the spin date, rolls the contents with GetStuff and starts the drop. After that, each
 * ButtonTapGacha call advances tapIndex through opening, spawning and collecting. Closing goes
 * through SetGachaClose, an optional reward chest, a reminder popup and GachaFinishClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class GachaControl : MonoBehaviour {

	[SerializeField]
	private Animator gachaButtonAnim;
	[SerializeField]
	private Text gachaSpanTextH;
	[SerializeField]
	private Text gachaSpanTextM;
	[SerializeField]
	private Text gachaSpanTextS;
	[SerializeField]
	private Image fadeImage;
	[SerializeField]
	private RawImage renderImage;
	[SerializeField]
	private GameObject gachaPack;
	[SerializeField]
	private GameObject tapToScreen;
	[SerializeField]
	private Animator boxAnimator;
	[SerializeField]
	private GameObject[] coins;
	[SerializeField]
	private Transform gachaWeapons;
	[SerializeField]
	private int minCoins;
	[SerializeField]
	private Transform coinsParticles;
	[SerializeField]
	private TextMesh coinsCountText;
	[SerializeField]
	private int coinCost;
	[SerializeField]
	private AnimationCurve curve;
	[SerializeField]
	private Transform coinsTarget;
	[SerializeField]
	private Transform popUpRemind;
	[SerializeField]
	private Transform popUpSkip;
	[SerializeField]
	private Color32 upColor;
	[SerializeField]
	private Color32 downColor;
	[SerializeField]
	private ParticleSystem boomParticles;
	[SerializeField]
	private GameObject gachaGameplayNotify;
	[SerializeField]
	private GameObject buttonSkipYesGo;
	[SerializeField]
	private GameObject rewardNewChest;

	private ParticleSystem coinsParticleSystem;
	private Coroutine coinsCountCoroutine;

	/// <summary>
	/// Length of the cooldown between free chests; the countdown, the push reminder and the ready
	/// check all measure against it.
	/// </summary>
	private TimeSpan gachaSpan = new TimeSpan(0, 30, 0);
	/// <summary>
	/// Coins won in the current chest, built up by CoinsCount and credited to the player only in
	/// CoinsCollet.
	/// </summary>
	private int additionalCoins;
	private int curCoins;
	/// <summary>
	/// Time of the curve's last key, so the curve must have at least one key or indexing with -1
	/// throws. The scale, fade and particle animations use it as their duration.
	/// </summary>
	private float curveLength;
	private bool needReward;

	private Coroutine timeGacha;
	private Coroutine gameplayGachaNotify;

	private WaitForSeconds wait5s = new WaitForSeconds(5f);
	private WaitForSeconds wait2s = new WaitForSeconds(2f);
	private WaitForSeconds wait1s = new WaitForSeconds(1f);
	private WaitForSeconds wait05s = new WaitForSeconds(0.5f);

	private GameManager gameManager;
	private ShopManager shopManager;
	private GuiManager guiManager;
	private PushNotificationManager pushNotificationManager;

	/// <summary>
	/// Tap position inside an open chest: 0 opens the lid, 1 to stuffAmount spawn items, and any
	/// higher value collects and resets it to 0.
	/// </summary>
	private int tapIndex;
	/// <summary>
	/// Number of items rolled for the chest; a value of 1 means a single weapon, and any other
	/// value means that many coins.
	/// </summary>
	private int stuffAmount;

	private bool isAlarmed;
	private bool canOpenGacha;
	private bool canTapGacha;
	private bool canTapStuffGacha;

	private void Awake(){
		gameManager = ServiceProvider.GameManager;
		shopManager = ServiceProvider.ShopManager;
		guiManager = ServiceProvider.GuiManager;
		pushNotificationManager = ServiceProvider.PushNotificationManager;
		coinsParticleSystem = coinsParticles.GetComponent<ParticleSystem>();
		// The order matters: curveLength must be set here before any coroutine evaluates the curve
		// against it.
		curveLength = curve.keys[curve.length - 1].time;
	}

	public TimeSpan GetGachaSpan(){
		return gachaSpan;
	}

	/// <summary>
	/// Leaving the chest screen ends the on-screen countdown. If the timer is not ready yet, a
	/// slower background check starts so the gameplay notification can appear when the time is up.
	/// </summary>
	public void StopCounter(){
		if(timeGacha != null){ StopCoroutine(timeGacha); }
		if(!isAlarmed){
			if(gameplayGachaNotify != null){ StopCoroutine(gameplayGachaNotify); }
			gameplayGachaNotify = StartCoroutine(GamePlayCheckTimeGacha());
		}
		gachaGameplayNotify.SetActive(false);
	}

	/// <summary>
	/// When the cooldown has passed, the first call plays "alarm" and later calls play "ready", and
	/// the timer texts show 00. Otherwise the button goes idle and the countdown coroutine takes
	/// over. Any background gameplay check is stopped first.
	/// </summary>
	public void Init(){
		if(gameplayGachaNotify != null){ StopCoroutine(gameplayGachaNotify); }
		DateTime now = DateTime.UtcNow;
		TimeSpan sinceLastSpin = now - gameManager.playerData.lastGachaSpinDate;
		if(sinceLastSpin >= gachaSpan){
			if(gachaButtonAnim.isInitialized && !isAlarmed){
				gachaButtonAnim.SetTrigger("alarm");
				isAlarmed = true;
			}else if(gachaButtonAnim.isInitialized && isAlarmed){
				gachaButtonAnim.SetTrigger("ready");
			}
			canOpenGacha = true;
			gachaSpanTextH.text = GetVerifyValue(0);
			gachaSpanTextM.text = GetVerifyValue(0);
			gachaSpanTextS.text = GetVerifyValue(0);
			if(timeGacha != null){ StopCoroutine(timeGacha); }
		}else{
			if(gachaButtonAnim.isInitialized){
				gachaButtonAnim.SetTrigger("idle");
				isAlarmed = false;
			}
			timeGacha = StartCoroutine(TimeGacha());
		}
	}

	/// <summary>
	/// Example: last spin at 10:00:00 and now 10:12:05 leaves 17:55, so the texts show 00, 17 and
	/// 55. The texts refresh once a second until the remaining time is zero or below, and then Init
	/// switches to the ready state.
	/// </summary>
	private IEnumerator TimeGacha(){
		canOpenGacha = false;
		TimeSpan timeLeft = TimeSpan.MaxValue;
		while(timeLeft.TotalSeconds > 0){
			timeLeft = gachaSpan - (DateTime.UtcNow - gameManager.playerData.lastGachaSpinDate) ;
			gachaSpanTextH.text = GetVerifyValue(timeLeft.Hours);
			gachaSpanTextM.text = GetVerifyValue(timeLeft.Minutes);
			gachaSpanTextS.text = GetVerifyValue(timeLeft.Seconds);
			yield return wait1s;
		}
		Init();
	}

	/// <summary>
	/// Polls every five seconds instead of every second, and raises the notification only when the
	/// current GUI state is GamePlay or GameOver.
	/// </summary>
	private IEnumerator GamePlayCheckTimeGacha(){
		TimeSpan timeLeft = TimeSpan.MaxValue;
		while(timeLeft.TotalSeconds > 0){
			timeLeft = gachaSpan - (DateTime.UtcNow - gameManager.playerData.lastGachaSpinDate) ;
			yield return wait5s;
		}
		if(guiManager.GetCurrentGuiState() == GuiState.GamePlay || guiManager.GetCurrentGuiState() == GuiState.GameOver){ gachaGameplayNotify.SetActive(true); }
	}

	public void ButtonGacha(){
		SoundManager.Play("guiTap");
		// While the timer runs, a tap offers the video skip when the video limit check passes, and
		// otherwise shows the video cooldown message.
		if(!canOpenGacha){
			if(gameManager.CheckVideoLimit()){ActivateSkip();}else{guiManager.SetWatchingVideoCD();}
			return;
		}
		DateTime now = DateTime.UtcNow;
		// The elapsed time is checked again even when canOpenGacha is true. If the span has not
		// really passed, the spin date is reset to now and a full countdown restarts.
		if(now - gameManager.playerData.lastGachaSpinDate < gachaSpan){
			gameManager.playerData.lastGachaSpinDate = DateTime.UtcNow;
			canOpenGacha = false;
			Init();
			return;
		}
		canOpenGacha = false;
		needReward = true;
		gachaButtonAnim.SetTrigger("open");
		gameManager.playerData.lastGachaSpinDate = DateTime.UtcNow;
		gameManager.playerData.gachaOpenCount++;
		AchivmentsControl.Instance.CheckGachaCount();
		gachaPack.SetActive(true);
		renderImage.enabled = true;
		GetStuff();
		StartCoroutine(GachaAction());
	}

	/// <summary>
	/// Rolls the contents from the open count and the number of weapons won so far. Random.Range
	/// with ints excludes its upper bound, so the coin branch gives minCoins to coins.Length coins,
	/// and 0..99 against 50, 70 or 95 gives 51%, 71% or 96% coins. Opens 2 to 4 and 6 to 14 can
	/// give a weapon, and opens 5 and 15 give one for sure if the weapon count is still 0 or 1.
	/// Counts of 0 or less match no branch and keep the previous amount.
	/// </summary>
	private void GetStuff(){
		int gachaCount = gameManager.playerData.gachaOpenCount;
		int gachaWeaponsOpened = gameManager.playerData.gachaWeaponsCount;
		if(gachaCount == 1){
			stuffAmount = UnityEngine.Random.Range(minCoins, coins.Length + 1);
		}else if(gachaCount > 1 && gachaCount < 5){
			if(gachaWeaponsOpened == 0){
				int luckyNumber = UnityEngine.Random.Range(0, 100);
				stuffAmount = luckyNumber <= 50? UnityEngine.Random.Range(minCoins, coins.Length + 1): 1;
			}else{
				stuffAmount = UnityEngine.Random.Range(minCoins, coins.Length + 1);
			}
		}else if(gachaCount == 5){
			if(gachaWeaponsOpened == 0){
				stuffAmount = 1;
			}else{
				stuffAmount = UnityEngine.Random.Range(minCoins, coins.Length + 1);
			}
		}else if(gachaCount > 5 && gachaCount < 15){
			if(gachaWeaponsOpened == 1){
				int luckyNumber = UnityEngine.Random.Range(0, 100);
				stuffAmount = luckyNumber <= 70? UnityEngine.Random.Range(minCoins, coins.Length + 1): 1;
			}else{
				stuffAmount = UnityEngine.Random.Range(minCoins, coins.Length + 1);
			}
		}else if(gachaCount == 15){
			if(gachaWeaponsOpened == 1){
				stuffAmount = 1;
			}else{
				stuffAmount = UnityEngine.Random.Range(minCoins, coins.Length + 1);
			}
		}else if(gachaCount > 15){
			int luckyNumber = UnityEngine.Random.Range(0, 100);
			stuffAmount = luckyNumber <= 95? UnityEngine.Random.Range(minCoins, coins.Length + 1): 1;
		}
		// The weapon count rises when the roll is made, before SpawnStuff finds out whether a
		// weapon is free.
		if(stuffAmount == 1){ gameManager.playerData.gachaWeaponsCount++; }
	}

	private IEnumerator GachaAction(){
		yield return wait05s;
		boxAnimator.SetTrigger("falling");
		SoundManager.Play("chestFall");
		yield return guiManager.FadeScreenCoroutine();
		canTapGacha = true;
		// The "tap to screen" hint appears only for the first three opens.
		if(gameManager.playerData.gachaOpenCount < 4){
			tapToScreen.SetActive(true);
		}
	}

	public void ButtonTapGacha(){
		if(!canTapGacha){ return; }
		// Example with stuffAmount 3: the first tap opens the lid, taps two to four spawn
		// coins[0..2], and the fifth tap collects. A weapon chest closes on its third tap.
		if(tapIndex > stuffAmount){
			if(stuffAmount == 1){
				SetGachaClose();
			}else{
				StartCoroutine(CoinsCollet());
			}
			canTapGacha = false;
			canTapStuffGacha = false;
			tapIndex = 0;
			return;
		}
		if(tapIndex == 0){
			boxAnimator.SetTrigger("open");
			SoundManager.Play("chestOpen");
			canTapStuffGacha = true;
			tapIndex++;
			return;
		}
		if(tapIndex <= stuffAmount && canTapStuffGacha){
			boxAnimator.SetTrigger("coins");
			SpawnStuff();
			tapIndex++;
		}
	}

	/// <summary>
	/// Coin chests show the coin slot for this tap and restart the counter animation. Weapon chests
	/// pick a random child of gachaWeapons and reroll while the shop reports it as existing, up to
	/// one attempt per child. If the last attempt is also taken, the chest is switched to a full
	/// coin payout and spawns a coin in place of the weapon.
	/// </summary>
	private void SpawnStuff(){
		if(stuffAmount > 1){
			coins[tapIndex - 1].SetActive(true);
			SoundManager.Play("chestCoin");
			CoinsCountUp();
			return;
		}
		int giftsCount = gachaWeapons.childCount;
		int randomGift = UnityEngine.Random.Range(0, giftsCount);
		int attemptsCount = 1;
		while(shopManager.Exists(randomGift) && attemptsCount < giftsCount){
            randomGift = UnityEngine.Random.Range(0, giftsCount);
			attemptsCount++;
			if(attemptsCount == giftsCount && shopManager.Exists(randomGift)){
				stuffAmount = coins.Length;
				SpawnStuff();
			    return;
			}
		}
		// The array lists gachaWeapons itself first, so entry 1 is the first child it found, and
		// that one is hidden before the new weapon is shown.
		Transform[] availableWeapons = gachaWeapons.GetComponentsInChildren<Transform>();
		if(availableWeapons.Length > 1){
			availableWeapons[1].gameObject.SetActive(false);
		}
		SoundManager.Play("chestPrize");
		gachaWeapons.GetChild(randomGift).gameObject.SetActive(true);
		gachaWeapons.gameObject.SetActive(true);
		shopManager.SetNew(randomGift);
		AchivmentsControl.Instance.WinWeapon();
	}

	private void CoinsCountUp(){
		if(coinsCountCoroutine != null){ StopCoroutine(coinsCountCoroutine);}
		coinsCountCoroutine = StartCoroutine(CoinsCount());
	}

	/// <summary>
	/// Shows the total from before this coin, then adds coinCost. Over two curve lengths it scales
	/// the board from 1 toward 1.5 by the curve. Once the first curve length has passed, it writes
	/// the new total and switches to downColor. Because CoinsCountUp stops the previous run first,
	/// fast taps skip animation frames but never lose coins.
	/// </summary>
	IEnumerator CoinsCount(){
		int startScale = 1;
		float endScale = 1.5f;
		Transform coinsBoard = coinsCountText.transform;
		coinsCountText.text = string.Format("{0}", additionalCoins);
		curCoins = additionalCoins;
		additionalCoins += coinCost;
		coinsCountText.color = upColor;
		float startTime = Time.time;
		while(Time.time - startTime <= curveLength * 2){
			float scale = Mathf.Lerp(startScale, endScale, curve.Evaluate(Time.time - startTime));
			coinsBoard.localScale = new Vector2(scale, scale);
			if(Time.time - startTime >= curveLength && curCoins != additionalCoins){
				curCoins = additionalCoins;
				coinsCountText.text = string.Format("{0}", additionalCoins);
			}else if(Time.time - startTime >= curveLength){
				coinsCountText.color = downColor;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Shrinks and clears the counter, waits a second, then takes a snapshot of the live coin
	/// particles. It pulls them toward coinsTarget along the curve and makes them fully
	/// transparent. Only after that does it credit additionalCoins and save.
	/// </summary>
	IEnumerator CoinsCollet(){
		yield return wait05s;

		coinsParticles.gameObject.SetActive(true);
		SoundManager.Play("chestBoom");
		StartCoroutine(WhiteFade());

		Transform coinsBoard = coinsCountText.transform;
		float startTime = Time.time;
		while(Time.time - startTime <= curveLength){
			float scale = Mathf.Lerp(1, 0, curve.Evaluate(Time.time - startTime));
			coinsBoard.localScale = new Vector2(scale, scale);
			yield return null;
		}
		coinsCountText.text = string.Empty;
		yield return wait1s;

		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[coinsParticleSystem.main.maxParticles];
 	    int count = coinsParticleSystem.GetParticles(particles);
   		Vector3[] particlesPosition = new Vector3[count];
		for (int i = 0; i < count; i++){
            particlesPosition[i] = particles[i].position;
		}
		startTime = Time.time;
		while(Time.time - startTime <= curveLength){
			for (int i = 0; i < count; i++){
			particles[i].position = Vector3.Lerp(particlesPosition[i], coinsTarget.localPosition, curve.Evaluate(Time.time - startTime));
			}
			coinsParticleSystem.SetParticles(particles, count);
			yield return null;
		}
		for(int i = 0; i < count; i++){
			particles[i].startColor = new Color32(255, 255, 255, 0);
		}
		coinsParticleSystem.SetParticles(particles, count);
		gameManager.SetMoney(additionalCoins);
		gameManager.SavePlayerData();
		SetGachaClose();
	}

	/// <summary>
	/// The round's coin totals reset here for both chest types. A second chest is offered only once
	/// per opening, since SetRewardGacha clears needReward, and only when a video can be shown.
	/// </summary>
	private void SetGachaClose(){
		tapToScreen.SetActive(false);
		coinsParticles.gameObject.SetActive(false);
		additionalCoins = 0;
		curCoins = 0;
		boxAnimator.SetTrigger("close");
		if(needReward && gameManager.CheckVideoLimit() && gameManager.IsRewardedVideoLoaded()){
			StartCoroutine(SetRewardGacha());
			return;
		}
		RewardGachaClose();
	}

	/// <summary>
	/// Rolls new contents with the same open count, because the count is not incremented for the
	/// reward chest; tapping stays off until the video callback.
	/// </summary>
	IEnumerator SetRewardGacha(){
		needReward = false;
		yield return wait2s;
		GetStuff();
		boxAnimator.SetTrigger("falling");
		SoundManager.Play("chestFall");
		rewardNewChest.SetActive(true);
	}

	public void ButtonRewardGachaOk(){
		gameManager.ShowRewardedVideo(()=>{
			RewardNewGacha();
		}, "SecondGachaReward");
	}

	private void RewardNewGacha(){
		rewardNewChest.GetComponent<Animator>().SetTrigger("exit");
		canTapGacha = true;
		if(gameManager.playerData.gachaOpenCount < 4){
			tapToScreen.SetActive(true);
		}
	}

	public void ButtonRewardGachaNo(){
		rewardNewChest.GetComponent<Animator>().SetTrigger("exit");
		boxAnimator.SetTrigger("fastClose");
		RewardGachaClose();
	}

	/// <summary>
	/// The reminder popup is skipped when the cooldown has already passed or when this was the
	/// first chest ever opened.
	/// </summary>
	private void RewardGachaClose(){
		int gachaCount = gameManager.playerData.gachaOpenCount;
		TimeSpan sinceLastSpin = DateTime.UtcNow - gameManager.playerData.lastGachaSpinDate;
		if(sinceLastSpin >= gachaSpan || gachaCount <= 1){
			StartCoroutine(GachaFinishClose());
		}else{
			StartCoroutine(WaitToActiveRemind());
		}
	}

	IEnumerator WaitToActiveRemind(){
		yield return new WaitForSeconds(1.8f);
		popUpRemind.gameObject.SetActive(true);
		SoundManager.Play("guiReminderGacha");
	}

	public void ButtonNo(){
		pushNotificationManager.ClearGachaShedule();
		ButtonRemind();
	}

	/// <summary>
	/// Schedules a push notification one full span ahead, which matches the spin date stamped when
	/// the chest opened; ButtonNo clears any scheduled one instead.
	/// </summary>
	public void ButtonYes(){
		pushNotificationManager.GachaShedule(gachaSpan);
		ButtonRemind();
	}

	private void ButtonRemind(){
		SoundManager.Play("guiTap");
		popUpRemind.GetComponent<Animator>().SetTrigger("exit");
		// Passing false skips the two-second pause, because the popup exit already delays the
		// close.
		StartCoroutine(GachaFinishClose(false));
	}

	public void SetSkipButtonYes(bool available){
		buttonSkipYesGo.SetActive(available);
	}

	private void ActivateSkip(){
		if(popUpSkip.gameObject.activeInHierarchy){ return; }
		if(!gameManager.IsRewardedVideoLoaded()){
			buttonSkipYesGo.SetActive(false);
		}else{
			buttonSkipYesGo.SetActive(true);
		}
		guiManager.FadeScreen();
		popUpSkip.gameObject.SetActive(true);
		SoundManager.Play("guiReminderGacha");
	}

	public void ButtonSkipNo(){
		ButtonSkip();
	}

	public void ButtonSkipYes(){
		if(gameManager.IsRewardedVideoLoaded()){
			gameManager.ShowRewardedVideo(()=>{
				GetReward();
			}, "SkipVideo");
		}else{
			ButtonSkip();
			guiManager.SetNoConnectionPopUp();
		}
	}

	/// <summary>
	/// Moving the spin date back 30 minutes removes one default span, so the running countdown sees
	/// zero left on its next tick and calls Init.
	/// </summary>
	private void GetReward(){
		gameManager.playerData.lastGachaSpinDate = gameManager.playerData.lastGachaSpinDate.AddMinutes(-30);
		ButtonSkip();
	}

	private void ButtonSkip(){
		SoundManager.Play("guiTap");
		popUpSkip.GetComponent<Animator>().SetTrigger("exit");
		guiManager.FadeScreen(false);
	}

	/// <summary>
	/// A weapon win opens the weapons screen after the fade. Init then restarts the countdown from
	/// the date stamped at opening.
	/// </summary>
	IEnumerator GachaFinishClose(bool wait = true){
		if(wait){ yield return wait2s; }
		yield return guiManager.FadeScreenCoroutine(false);
		renderImage.enabled = false;
		if(stuffAmount == 1){
			guiManager.ButtonWeapons();
		}
		yield return wait1s;
		gachaPack.SetActive(false);
		Init();
	}

	/// <summary>
	/// Clamps negatives to 0, because the last countdown tick can go slightly past zero. It pads
	/// single digits, so 7 gives "07" and 42 gives "42".
	/// </summary>
	private string GetVerifyValue(int value){
		if(value < 0){ value = 0; }
		return value < 10? string.Format("0{0}", value): string.Format("{0}", value);
	}

	/// <summary>
	/// Tints the fade image between black and white along the curve while keeping the alpha it had
	/// at the start.
	/// </summary>
	IEnumerator WhiteFade() {
		float startTime = Time.time;
		float alpha = fadeImage.color.a;
		while(Time.time - startTime <= curveLength * 2){
		Color color = Color.Lerp(Color.black, Color.white, curve.Evaluate(Time.time - startTime));
		fadeImage.color = new Color(color.r, color.g, color.b, alpha);
			yield return null;
		}
	}

	/// <summary>
	/// Fades a black overlay's alpha from 0 to 200, or from 200 to 0, over one second, using
	/// elapsed seconds as the lerp factor. The image is disabled only after a fade-out.
	/// </summary>
	IEnumerator Fade(bool value = true) {
		int startColorA = value? 0 : 200;
		int endColorA = value? 200 : 0;
		float startTime = Time.time;
		fadeImage.raycastTarget = true;
		float colorA;
		if(value){
			fadeImage.color = new Color32(0, 0, 0, 0);
			fadeImage.enabled = true;
		}
		while(Time.time - startTime <= 1){
			colorA = Mathf.Lerp(startColorA, endColorA, Time.time - startTime);
			fadeImage.color = new Color32(0, 0, 0, (byte)colorA);
			yield return null;
		}
		if(!value){ fadeImage.enabled = false;}
	}

	/// <summary>
	/// Returns to the home screen first, then follows the same path as tapping the chest button.
	/// </summary>
	public void ButtonGamePlayNotification(){
		guiManager.ButtonHome();
		ButtonGacha();
	}
}
