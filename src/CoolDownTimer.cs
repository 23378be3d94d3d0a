/*
 * Counts down the wait before another reward video can be watched, using the last watch time and
 * the cooldown length kept in player data. Init either tells the GUI the cooldown is over or
 * starts the Timer coroutine. Timer refreshes the hour, minute and second texts once a second and
 * calls Init again when its loop ends. Disabling the object stops the countdown, and enabling it
 * runs Init again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoolDownTimer : MonoBehaviour
{
	[SerializeField
	] private Text textH;
	[SerializeField
	] private Text textM;
	[SerializeField
	] private Text textS;

	private GuiManager    guiManager;
	private PlayerDataU2  playerDataU2;
	private WaitForSeconds wait1s;


	private void Awake()
	{
		this.guiManager = ServiceProvider.GuiManager;
		this.playerDataU2 = ServiceProvider.GameManager.playerDataU2;
		this.wait1s = new WaitForSeconds( 1f );
	}

	private void OnEnable()
	{
		this.Init();
	}

	private void OnDisable()
	{
		this.StopAllCoroutines();
	}

	public void Init()
	{
		var now = DateTime.UtcNow;
		var time = ( now - (DateTime)this.playerDataU2.lastRewardVideoWatching ).TotalMinutes;
		if( time >= this.playerDataU2.nextRewardVideoWatchingMinutes )
			this.guiManager.ButtonWatchingVideoCDOk();
		else
			this.StartCoroutine( this.Timer() );
	}

	private IEnumerator Timer()
	{
		var needWait = TimeSpan.MaxValue;
		while( needWait.Seconds > 0 )
		{
			// The remaining time is the cooldown minus the time since the last video; a 90-minute
			// cooldown becomes a span of 1 h 30 m before the subtraction.
			needWait = new TimeSpan( this.playerDataU2.nextRewardVideoWatchingMinutes / 60, this.playerDataU2.nextRewardVideoWatchingMinutes % 60, 0 ) - ( DateTime.UtcNow - (DateTime)this.playerDataU2.lastRewardVideoWatching );
			this.textH.text = this.CheckZero( needWait.Hours );
			this.textM.text = this.CheckZero( needWait.Minutes );
			this.textS.text = this.CheckZero( needWait.Seconds );
			yield return this.wait1s;
		}

		this.Init();
	}

	private string CheckZero( int value )
	{
		// Pads single digits for the clock display, so 7 shows as 07 and 12 stays 12.
		return value < 10 ? $"0{value}" : $"{value}";
	}
}
