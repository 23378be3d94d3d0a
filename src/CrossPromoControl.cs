/*
 * A singleton that handles a cross-promotion offer: it reports availability from an AR support
 * check, toggles a heroes object, and grants a promo knife through the shop. While the swipe
 * tutorial flag is set, SetKnife defers the grant and records it in needSetPromoKnife, so a later
 * CheckNeedSetPromoKnife call retries it. ButtonGetGame records the press, opens either an
 * installed app or its store page, and logs an analytics event.
 */
using Scripts.Utilities;
using UnityEngine;

public class CrossPromoControl : Singleton<CrossPromoControl>
{
	[SerializeField] private GameObject heroes;
	[SerializeField] private int knifeIndex;

	private ShopManager shopManager;
	private GameManager gameManager;

	private bool needSetPromoKnife;

	public bool AlreadyPushButtonGetGame { get; private set; }
	public bool PushButtonGetGame { get; set; }

	private void Awake() {
		shopManager = ServiceProvider.ShopManager;
		gameManager = ServiceProvider.GameManager;
	}

	public bool IsCrossPromoKnife(int index) {
		return false;
	}

	public bool IsCrossPromoAvailable() {
		return IOSARKitChecker.IsARKitSupported();
	}

	public void ActivateHeroes(bool value) {
		heroes.SetActive(value);
	}

	public void SetKnife() {
		if (gameManager.playerData.swipeTutor) {
			needSetPromoKnife = true;
		} else {
			gameManager.IsFlippyFriendsPlayed = true;
			shopManager.SetNew(knifeIndex);
			shopManager.NeedInitShop(true);

			needSetPromoKnife = false;
		}
	}

	public void CheckNeedSetPromoKnife() {
		if (needSetPromoKnife) {
			SetKnife();
		}
	}

	public void ButtonGetGame() {
		Debug.LogError("dddddd");
		AlreadyPushButtonGetGame = true;
		PushButtonGetGame = true;
		if (IOSAppChecker.IsAppInstalled("com.velsazo.flippyar://")) {
			Application.OpenURL("com.velsazo.flippyar://");
		} else {
			Application.OpenURL("https://itunes.apple.com/app/id1398800650");
		}

		FirebaseAnalyticsControl.Instance.FlippyFriendsGetNewGameClick();
	}

	public void ButtonLoginGC() {
		SocialHelper.Instance.NeedAuthenticate();
	}

	private void OnApplicationFocus(bool focus) {
	}
}
