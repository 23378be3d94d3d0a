/*
 * Runs the daily prize panel. It loads the prize list from Resources and binds each child of
 * allGifts to the matching entry. Init paints every slot as claimed, today or upcoming, and
 * records today's prize in curDayGiftParams. ButtonCollectGift plays the reveal for that prize.
 * ButtonGetGift saves the claim, then either a knife exit animation or the coin flight coroutine
 * leads into CloseDailyPrize, which moves to another screen and resets the panel. CheckTime
 * rewinds progress when the stored claim date lies ahead of the clock.
 */
using System;
using System.Collections;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class DailyPrizeControl : MonoBehaviour
{
	[SerializeField
	] private Transform        allGifts;
	[SerializeField
	] private Animator         dailyPrizeAnimator;
	[SerializeField
	] private Animator         coinsAnimator;
	[SerializeField
	] private Animator         weaponsAnimator;
	[SerializeField
	] private GameObject       particlesGo;
	[SerializeField
	] private GameObject       weaponGo;
	[SerializeField
	] private GameObject       coinsParticlesGo;
	[SerializeField
	] private GameObject       coinsAmountGroup;
	[SerializeField
	] private GameObject       bgLightGo;
	[SerializeField
	] private GameObject       buttonGet;
	[SerializeField
	] private GameObject       buttonOk;
	[SerializeField
	] private GameObject       dailyTextGo;
	[SerializeField
	] private GameObject       timerGo;
	[SerializeField
	] private Text             typeText;
	[SerializeField
	] private Text             coinsAmountText;
	[SerializeField
	] private AnimationCurve   curve;
	[SerializeField
	] private Transform        coinsTarget;

	private ParticleSystem       coinsParticleSystem;
	private DailyPrizeItem       prizeItem;
	private DailyPrizeItems      prizeData;
	private GameManager          gameManager;
	private GuiManager           guiManager;
	private ShopManager          shopManager;
	/// <summary>
	/// Today's prize as chosen by Init in the claim view; the collect, get and close steps all read
	/// it.
	/// </summary>
	private PrizeParams          curDayGiftParams;
	/// <summary>
	/// Set on the first Get tap and cleared only by ResetDailyPrize, so repeated taps before the
	/// panel closes cannot claim twice.
	/// </summary>
	private bool                 alreadyGet;
	private float                curveLength;
	/// <summary>
	/// Handle of the looping salute sound, or null when none was started.
	/// </summary>
	private int?                 soundLinkSalut;


	private void Awake()
	{
		this.gameManager = ServiceProvider.GameManager;
		this.guiManager = ServiceProvider.GuiManager;
		this.shopManager = ServiceProvider.ShopManager;
		this.curDayGiftParams = new PrizeParams();
		this.coinsParticleSystem = this.coinsParticlesGo.GetComponent<ParticleSystem>();
		// The data must be loaded before InitGiftsGroup binds UI parts to its entries.
		this.LoadGiftsData();
		this.InitGiftsGroup();
		// The coin flight lasts as long as the curve, taken from the time of its last key.
		this.curveLength = this.curve.keys[this.curve.length - 1].time;
	}

	private void LoadGiftsData()
	{
		this.prizeData = (DailyPrizeItems)Resources.Load( "DailyPrize/DailyPrizeItems" );
	}

	private void InitGiftsGroup()
	{
		var index = 0;
		// The i-th child is bound to entry i, so the children's order must match the order of the
		// data.
		foreach( Transform child in this.allGifts )
		{
			var reward = this.prizeData[index];
			reward.giftImage = child.Find( "GiftImage" ).GetComponent<Image>();
			reward.borderImage = child.Find( "BorderImage" ).GetComponent<Image>();
			reward.checkImage = child.Find( "CheckImage" ).GetComponent<Image>();
			reward.maskImage = child.Find( "MaskImage" ).GetComponent<Image>();
			reward.arrowImage = child.Find( "ArrowImage" ).GetComponent<Image>();
			reward.coinsCountText = child.Find( "CoinsCountText" ).GetComponent<Text>();
			reward.statusText = child.Find( "StatusText" ).GetComponent<Text>();
			reward.animator = reward.borderImage.GetComponent<Animator>();
			var glow = child.Find( "Glow" );
			// Only children that have a Glow object get glowGo; Init switches it for knife
			// entries.
			if( glow != null )
			{
				reward.glowGo = glow.gameObject;
			}

			index++;
		}
	}

	public void CheckTime()
	{
		var timePassed = DateTime.UtcNow - this.gameManager.playerDataU4.dailyPrizeLastDay;
		// Days is negative when the stored claim date is in the future. Only when it lies at least
		// two whole days ahead does this reset the date, return progress to day zero and lock the
		// daily prize pack in the shop.
		if( timePassed.Days <= -2 )
		{
			this.gameManager.playerDataU4.dailyPrizeLastDay = new DateTime( 2000, 1, 1 );
			this.gameManager.playerDataU4.dailyPrizeDay = 0;
			this.shopManager.LockDailyPrizePack();
		}
	}

    private void ResetDailyPrize()
    {
	    this.particlesGo.SetActive( false );
	    this.alreadyGet = false;
	    foreach( Transform child in this.weaponGo.transform )
		    child.gameObject.SetActive( false );
	    this.weaponGo.SetActive( false );
    }

	/// <summary>
	/// needGift chooses between the claim view (Get button and daily text) and the already-claimed
	/// view (Ok button and timer).
	/// </summary>
	public void Init(int day, bool needGift = true)
	{
		this.buttonGet.SetActive( needGift );
		this.buttonOk.SetActive( !needGift );
		this.dailyTextGo.SetActive( needGift );
		this.timerGo.SetActive( !needGift );

		var allGiftCount = this.prizeData.Length;
		var curDay = day;
		// day becomes the slot within the current cycle, and cycleNumber counts the completed
		// cycles. With 7 prizes and day 9, slot 2 is today in cycle 1; the integer division runs
		// before the float cast.
		day = curDay % allGiftCount;
		var cycleNumber = Mathf.FloorToInt( (float)( curDay / allGiftCount ) );
		for( var i = 0; i < allGiftCount; i++ )
		{
			var reward = this.prizeData[i];
			// In the already-claimed view today's slot also counts as claimed, so the today branch
			// below runs only when needGift is true.
			if( ( i < day && needGift ) || ( i <= day && !needGift ) )
			{
				reward.checkImage.enabled = true;
				reward.arrowImage.color = this.prizeData.greenFullColor;
				reward.animator.enabled = false;
				reward.borderImage.enabled = true;
				reward.borderImage.color = this.prizeData.whiteFullColor;
				reward.maskImage.enabled = true;
				reward.statusText.enabled = true;
				reward.statusText.text = LocalizationManager.Instance.GetTextByKey( "dp_claimed" );
				reward.statusText.color = this.prizeData.whiteAlphaColor;
				// Knife prizes appear as knives only in the first cycle, while curDay is below the
				// prize count; in later cycles the same slot shows its money amount instead.
				if( reward.type == PrizeType.Knife && curDay < allGiftCount )
				{
					reward.giftImage.sprite = reward.knifeSprite;
					reward.coinsCountText.enabled = false;
					reward.glowGo.SetActive( true );
				}
				else
				{
					reward.giftImage.sprite = reward.moneySprite;
					reward.coinsCountText.enabled = true;
					reward.coinsCountText.text = $"{reward.moneyAmount}";
					reward.coinsCountText.color = this.prizeData.greenFullColor;
					if( reward.type == PrizeType.Knife )
						reward.glowGo.SetActive( false );
				}
			}
			else if( i == day )
			{
				// Only today's slot writes curDayGiftParams, and only it keeps its border animator
				// running.
				reward.checkImage.enabled = false;
				reward.maskImage.enabled = false;
				reward.animator.enabled = true;
				reward.borderImage.enabled = true;
				reward.borderImage.color = this.prizeData.whiteFullColor;
				reward.arrowImage.color = this.prizeData.whiteAlphaColor;
				reward.statusText.enabled = true;
				reward.statusText.text = LocalizationManager.Instance.GetTextByKey( "dp_td" );
				reward.statusText.color = this.prizeData.whiteFullColor;
				if( reward.type == PrizeType.Knife && curDay < allGiftCount )
				{
					this.curDayGiftParams.prizeType = PrizeType.Knife;
					this.curDayGiftParams.knifeIndex = reward.knifeIndex;
					reward.giftImage.sprite = reward.knifeSprite;
					reward.coinsCountText.enabled = false;
					reward.glowGo.SetActive( true );
				}
				else
				{
					this.curDayGiftParams.prizeType = PrizeType.Money;
					this.curDayGiftParams.coinsAmount = reward.moneyAmount;
					reward.giftImage.sprite = reward.moneySprite;
					reward.coinsCountText.enabled = true;
					reward.coinsCountText.text = $"{reward.moneyAmount}";
					reward.coinsCountText.color = this.prizeData.whiteFullColor;
					if( reward.type == PrizeType.Knife )
						reward.glowGo.SetActive( false );
				}
			}
			else if( i > day )
			{
				reward.checkImage.enabled = false;
				reward.maskImage.enabled = false;
				reward.animator.enabled = false;
				reward.borderImage.enabled = true;
				reward.arrowImage.color = this.prizeData.whiteAlphaColor;
				reward.statusText.enabled = true;
				// Upcoming slots are labelled with their absolute day number; with 7 prizes and
				// day 9, slot 3 reads day 11.
				reward.statusText.text = $"{LocalizationManager.Instance.GetTextByKey( "dp_day" )} {cycleNumber * allGiftCount + i + 1}";
				reward.statusText.color = this.prizeData.whiteAlphaColor;
				if( reward.type == PrizeType.Knife && curDay < allGiftCount )
				{
					reward.giftImage.sprite = reward.knifeSprite;
					reward.borderImage.color = this.prizeData.goldColorFull;
					reward.coinsCountText.enabled = false;
					reward.glowGo.SetActive( true );
				}
				else
				{
					reward.giftImage.sprite = reward.moneySprite;
					reward.borderImage.color = this.prizeData.whiteAlphaColor;
					reward.coinsCountText.enabled = true;
					reward.coinsCountText.text = $"{reward.moneyAmount}";
					reward.coinsCountText.color = this.prizeData.whiteFullColor;
					if( reward.type == PrizeType.Knife )
						reward.glowGo.SetActive( false );
				}
			}
		}
	}

	/// <summary>
	/// Plays the reveal for the prize that Init recorded in curDayGiftParams.
	/// </summary>
	public void ButtonCollectGift()
	{
		this.guiManager.SoundTap();
		this.dailyPrizeAnimator.SetTrigger( "giftExit" );
		if( this.curDayGiftParams.prizeType == PrizeType.Knife )
		{
			this.coinsAmountGroup.SetActive( false );
			this.bgLightGo.SetActive( false );
			this.typeText.text = $"{LocalizationManager.Instance.GetTextByKey( "dp_newknife" )}";
			// knifeIndex minus 60 picks both the child shown under weaponGo and the sound name; a
			// knifeIndex of 62 shows child 2 and plays giftKnife2.
			var index = this.curDayGiftParams.knifeIndex - 60;
			this.weaponGo.transform.GetChild( index ).gameObject.SetActive( true );
			this.weaponGo.SetActive( true );
			SoundManager.Play( $"giftKnife{index}" );
		}
		else
		{
			this.bgLightGo.SetActive( true );
			this.coinsAmountGroup.SetActive( true );
			this.coinsAmountText.text = $"{this.curDayGiftParams.coinsAmount}";
			this.typeText.text = $"{LocalizationManager.Instance.GetTextByKey( "dp_coins" )}";
			// Coin rewards fall into tiers: up to 400 is small, 401 to 1000 is medium and above
			// 1000 is big, so 250 triggers the small animation and sound.
			if( this.curDayGiftParams.coinsAmount <= 400 )
			{
				this.coinsAnimator.SetTrigger( "small" );
				SoundManager.Play( "giftMoneySmall" );
			}
			else if( this.curDayGiftParams.coinsAmount > 400 && this.curDayGiftParams.coinsAmount <= 1000 )
			{
				this.coinsAnimator.SetTrigger( "medium" );
				SoundManager.Play( "giftMoneyMedium" );
			}
			else if( this.curDayGiftParams.coinsAmount > 1000 )
			{
				this.coinsAnimator.SetTrigger( "big" );
				SoundManager.Play( "giftMoneyBig" );
			}
		}

		// The looping salute starts only when sound is on, and its handle is kept so that
		// CloseDailyPrize can stop it.
		if( this.gameManager.playerDataU1.sound )
			this.soundLinkSalut = SoundManager.PlayLooped( "giftSalut" );
		this.particlesGo.SetActive( true );
	}

	public void ButtonGetGift()
	{
		if( this.alreadyGet )
			return;
		this.alreadyGet = true;
		this.guiManager.SoundTap();
		// The claim date and the day counter are updated at the tap, before any animation runs.
		this.gameManager.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow;
		this.gameManager.playerDataU4.dailyPrizeDay++;
		this.guiManager.FlashLight();
		// Knife prizes close after their exit animation, while money prizes first fly their coins
		// and are credited in CoinsParticles.
		if( this.curDayGiftParams.prizeType == PrizeType.Knife )
		{
			this.weaponsAnimator.SetTrigger( "exit" );
			SoundManager.Play( "giftOut" );
			this.StartCoroutine( this.CloseDailyPrize() );
		}
		else
		{
			this.StartCoroutine( this.CoinsParticles() );
		}
	}

	/// <summary>
	/// After half a second it goes to the weapons screen for a knife, marking it new and recording
	/// the win, or to home for money. It then stops the salute and resets the panel for the next
	/// opening.
	/// </summary>
	private IEnumerator CloseDailyPrize()
	{
		yield return new WaitForSeconds( 0.5f );
		switch( this.curDayGiftParams.prizeType )
		{
			case PrizeType.Knife:
				this.shopManager.SetNew( this.curDayGiftParams.knifeIndex );
				AchivmentsControl.Instance.WinWeapon();
				this.guiManager.ButtonHome();
				this.guiManager.ButtonWeapons();
				break;
			
			case PrizeType.Money:
				this.guiManager.ButtonHome();
				break;
		}

		if( this.soundLinkSalut != null )
			SoundManager.Stop( this.soundLinkSalut, true );
		this.soundLinkSalut = null;
		// The reset also re-enables ButtonGetGift by clearing alreadyGet.
		this.ResetDailyPrize();
	}

	/// <summary>
	/// Waits one frame and bursts the coin particles. After one second it moves every live particle
	/// toward coinsTarget along the curve.
	/// </summary>
	private IEnumerator CoinsParticles()
	{
		yield return null;
		this.coinsParticlesGo.SetActive( true );
		SoundManager.Play( "chestBoom" );
		this.coinsAnimator.SetTrigger( "exit" );
		yield return new WaitForSeconds( 1 );
		// Particles are captured only once, so just those alive after the one-second wait are
		// animated; the stored start positions let each frame lerp from the same origin.
		var particles = new ParticleSystem.Particle[this.coinsParticleSystem.main.maxParticles];
		var count = this.coinsParticleSystem.GetParticles( particles );
		var startPositions = new Vector3[count];
		for( var i = 0; i < count; i++ )
			startPositions[i] = particles[i].position;
		var startTime = Time.time;
		while( ( Time.time - startTime ) <= this.curveLength )
		{
			for( var i = 0; i < count; i++ )
				particles[i].position = Vector3.Lerp( startPositions[i], this.coinsTarget.localPosition, this.curve.Evaluate( Time.time - startTime ) );
			this.coinsParticleSystem.SetParticles( particles, count );
			yield return null;
		}

		// The particles are made fully transparent before the money is added and the system is
		// hidden, so the balance changes only after the flight ends.
		for( var i = 0; i < count; i++ )
			particles[i].startColor = new Color32( 255, 255, 255, 0 );
		this.coinsParticleSystem.SetParticles( particles, count );
		this.gameManager.SetMoney( this.curDayGiftParams.coinsAmount );
		this.coinsParticlesGo.SetActive( false );
		this.StartCoroutine( this.CloseDailyPrize() );
	}

	/// <summary>
	/// Exposes today's prize as last recorded by Init.
	/// </summary>
	public PrizeParams GetCurDayGiftType()
	{
		return this.curDayGiftParams;
	}

	/// <summary>
	/// Leaves the already-claimed view for the weapons screen by way of home.
	/// </summary>
	public void ButtonOk()
	{
		this.guiManager.ButtonHome();
		this.guiManager.ButtonWeapons();
	}

	/// <summary>
	/// Goes home first, then opens the daily prize panel.
	/// </summary>
	public void ReadyToGift()
	{
		this.guiManager.ButtonHome();
		this.guiManager.ShowDailyPrize();
	}

	/// <summary>
	/// Every frame it looks up the collect buttons by path: the share button is destroyed when
	/// found, and the get button is put at a fixed world position.
	/// </summary>
	private void Update()
	{
		if( GameObject.Find( "CollectGroup/ShareButton" ) != null )
		{
			Destroy( GameObject.Find( "CollectGroup/ShareButton" ).gameObject );
		}
		if( GameObject.Find( "CollectGroup/GetButton" ) != null )
		{
			GameObject.Find( "CollectGroup/GetButton" ).transform.position = new Vector3( -147.8f, -27.7f, 10 );
		}
	}
}
