/*
 * Provides a static hub of game-wide notifications, where each event is paired with a static
 * method of the same shape that invokes its subscribers only when at least one is attached. This
 * lets any script raise or listen without holding a reference to the other side. Because the
 * events are static, each handler list outlives scenes and objects until handlers are removed with
 * -=. Handlers run in subscription order on the caller's thread. Several signatures pass data by
 * ref, so listeners can read and rewrite a shared value that the raiser sees afterwards.
 */
using UnityEngine;

public class EventManager
{
	public delegate void OnGameEvent();
	/// <summary>
	/// Collider is a reference type, so ref here lets a handler replace which object the caller's
	/// variable points to, not just change the collider itself.
	/// </summary>
	public delegate void OnGameEventWhithCollider(ref Collider col);
	public delegate void OnThrustEvent(Vector3 pos, bool newThrust);
	public delegate void OnKnifeEvent(Vector3 pos);
	public delegate void OnGenerateEvent(Transform tr);
	public delegate void OnWeaponEvent(int index, CoinsRatio ratio, Weight weight);
	/// <summary>
	/// With ref, every handler in the chain works on the same int, so changes add up across
	/// handlers and return to the raiser.
	/// </summary>
	public delegate void OnGameEventWhithParams(ref int points);
	public delegate void OnGameEventWhithColliderAndFlag(ref Collider col, bool newThrust);
	public delegate void OnGameEventWhithGameMode(GameMode mode);
	/// <summary>
	/// Same ref sharing as the int variant, used for a float that listeners may adjust in turn.
	/// </summary>
	public delegate void OnGameEventWithFloat(ref float value);
	//********************************************************************************************
	public static event OnGameEvent onGamePlayStarted;   
	public static void GamePlayStarted()
	{
		 // The null check skips invocation when nothing is subscribed, since invoking a null event
		 // throws NullReferenceException; every raise method below follows this pattern.
		 if (onGamePlayStarted != null) {
			// If a handler throws, the handlers after it are skipped and the exception propagates
			// out of GamePlayStarted to its caller.
			onGamePlayStarted();
		}
	}
	//********************************************************************************************
	public static event OnGameEventWhithCollider onKnifeForced;   
	public static void KnifeForced(ref Collider col)
	{
		 if (onKnifeForced != null) {
			onKnifeForced(ref col);
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onKnifeRevive;
	public static void KnifeRevive()
	{
		 if (onKnifeRevive != null) {
			 onKnifeRevive();
		}
	}
	//********************************************************************************************
	public static event OnGameEventWithFloat onKnifeSwiped;   
	public static void KnifeSwiped(ref float value)
	{
		 if (onKnifeSwiped != null) {
			onKnifeSwiped(ref value);
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onSetWeapon;   
	public static void SetWeapon()
	{
		 if (onSetWeapon != null) {
			onSetWeapon();
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onKnifeTurned;   
	public static void KnifeTurned()
	{
		 if (onKnifeTurned != null) {
			onKnifeTurned();
		}
	}
	//********************************************************************************************
	public static event OnGameEventWhithParams onKnifeTarget;   
	/// <summary>
	/// Example: a caller passes points = 10, the first subscriber adds 5 and the second doubles the
	/// value, so the caller reads 30 afterwards; reversing the subscription order gives 25.
	/// </summary>
	public static void KnifeTarget(ref int points)
	{
		 if (onKnifeTarget != null) {
			onKnifeTarget(ref points);
		}
	}
	//********************************************************************************************
    public static event OnGameEventWhithParams onGetPrize;
    /// <summary>
    /// Reward is shared by ref in the same way, so the value the caller reads back depends on every
    /// subscriber and on their order.
    /// </summary>
    public static void GetPrize(ref int reward)
    {
        if (onGetPrize != null)
        {
            onGetPrize(ref reward);
        }
    }
    //********************************************************************************************
    public static event OnGameEvent onContinueTarget;   
	public static void ContinueTarget()
	{
		 if (onContinueTarget != null) {
			onContinueTarget();
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onContinueBoom;   
	public static void ContinueBoom()
	{
		 if (onContinueBoom != null) {
			onContinueBoom();
		}
	}
	//********************************************************************************************
	public static event OnGameEventWhithCollider onGameOver;   
	/// <summary>
	/// A handler may reassign col, and the caller sees the new reference after GameOver returns.
	/// </summary>
	public static void GameOver(ref Collider col)
	{
		 if (onGameOver != null) {
			onGameOver(ref col);
		}
	}
	//********************************************************************************************
	public static event OnGameEventWhithColliderAndFlag onNewThrust;   
	/// <summary>
	/// Handlers receive the caller's col variable itself, so any reassignment they make is visible
	/// to the caller.
	/// </summary>
	public static void NewThrust(ref Collider col, bool newThrust)
	{
		 if (onNewThrust != null) {
			// Only col is by ref; newThrust is passed by value, so handlers cannot change the caller's
			// flag.
			onNewThrust( ref col, newThrust);
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onRestart;
	public static void Restart()
	{
		 if (onRestart != null) {
			 onRestart();
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onKnifeNeedFall;
	public static void KnifeNeedFall()
	{
		 if (onKnifeNeedFall != null) {
			 onKnifeNeedFall();
		}
	}
	//********************************************************************************************
	public static event OnGameEventWhithGameMode onSwitchMode;
	public static void SwitchMode(GameMode mode)
	{
		 if (onSwitchMode != null) {
			onSwitchMode(mode);
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onGamePlay;
	public static void GamePlay()
	{
		 if (onGamePlay != null) {
			onGamePlay();
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onMenu;   
	public static void Menu()
	{
		 if (onMenu != null) {
			onMenu();
		}
	}
	//********************************************************************************************
	public static event OnWeaponEvent onChangeWeapon;   
	/// <summary>
	/// Callers may pass only an index; in that case handlers receive CoinsRatio.None and
	/// Weight.None for the omitted arguments.
	/// </summary>
	public static void ChangeWeapon(int index, CoinsRatio ratio = CoinsRatio.None, Weight weight = Weight.None)
	{
		 if (onChangeWeapon != null) {
			onChangeWeapon(index, ratio, weight);
		}
	}
	//********************************************************************************************
	public static event OnGenerateEvent onFirstGeneration;   
	/// <summary>
	/// FirstGeneration and FinishAnimation share the OnGenerateEvent signature but keep separate
	/// handler lists, so a subscriber to one never hears the other.
	/// </summary>
	public static void FirstGeneration(Transform tr)
	{
		 if (onFirstGeneration != null) {
			onFirstGeneration(tr);
		}
	}
	//********************************************************************************************
	public static event OnGenerateEvent onFinishAnimation;   
	public static void FinishAnimation(Transform tr)
	{
		 if (onFinishAnimation != null) {
			onFinishAnimation(tr);
		}
	}
	//********************************************************************************************
	public static event OnThrustEvent onKnifeThrusted;   
	/// <summary>
	/// Both pos and newThrust are passed by value, so nothing a handler does changes the caller's
	/// copies.
	/// </summary>
	public static void KnifeThrusted(Vector3 pos, bool newThrust)
	{
		 if (onKnifeThrusted != null) {
			onKnifeThrusted(pos, newThrust);
		}
	}
	//********************************************************************************************
	public static event OnKnifeEvent onKnifeSpawned;   
	public static void KnifeSpawned(Vector3 pos)
	{
		 if (onKnifeSpawned != null) {
			onKnifeSpawned(pos);
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onFullTutorFinished;
	public static void FullTutorFinished()
	{
		if (onFullTutorFinished != null)
		{
			onFullTutorFinished();
		}
	}
	//********************************************************************************************
	public static event OnGameEvent onStorageAlarm;
	public static void StorageAlarm()
	{
		if (onStorageAlarm != null)
		{
			onStorageAlarm();
		}
	}
	//********************************************************************************************
	public static event System.Action OnRemoteConfigFetched;
	/// <summary>
	/// Raised with the same null-checked pattern as the events above; with no subscribers the call
	/// does nothing.
	/// </summary>
	public static void RemoteConfigFetched()
	{
		if (OnRemoteConfigFetched != null)
		{
			OnRemoteConfigFetched();
		}
	}
	//********************************************************************************************
}
