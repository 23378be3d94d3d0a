/*
 * Handles taps on scissors that cut a hanging piece. On pointer release it spends one stored
 * scissors, or cuts for free while the professional club is active, or else opens a buy window. A
 * cut plays the "action" trigger and a sound, and 0.4 s later destroys the FixedJoint and enables
 * the DynamicBone. ResetBreak restores the saved positions and re-adds the joint. A purchase sets
 * the stored count to 100 and then cuts. The count message is refreshed on enable, on each cut and
 * on each reset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class ScissorsControl : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private Rigidbody connectRig;

	[SerializeField]
	private Transform fixJointTr;

	[SerializeField]
	private Transform parentTr;

	[SerializeField]
	private Transform childTr;

	[SerializeField]
	private DynamicBone bone;

	[SerializeField]
	private GameObject buyWindow;

	[SerializeField]
	private GameObject scissorsMessage;

	[SerializeField]
	private GameObject discriptionGo;

	[SerializeField]
	private GameObject adsRewardButtonGo;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private Text buyText;

	[SerializeField]
	private SpriteRenderer scissorsCount;

	[SerializeField]
	private Sprite[] countNumbers;

	[SerializeField]
	private TextMesh countText;

	private IAPManager iapManager;
	private GuiManager guiManager;

	private WaitForSeconds wait;

	private GameManager gameManager;

	private Vector3 fixJointTrPos;
	private Vector3 parentTrPos;
	private Vector3 childTrPos;

	private bool breaked;

	private bool inited;

	void Awake()
	{
		fixJointTrPos = fixJointTr.localPosition;
		parentTrPos = parentTr.localPosition;
		childTrPos = childTr.localPosition;

		iapManager = ServiceProvider.IAPManager;
		guiManager = ServiceProvider.GuiManager;

		gameManager = ServiceProvider.GameManager;

		priceText.text = iapManager.GetLocalizedPrice(Purchase.Scissors, true);

		wait = new WaitForSeconds(0.4f);

		// inited lets ResetBreak return without effect if it is called before Awake has captured
		// the positions.
		inited = true;
	}

	void OnEnable()
	{
		InitScissorsMessage();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Once a cut has happened, taps are ignored until ResetBreak clears breaked.
		if (breaked)
			return;

		if (gameManager.playerDataU5.raceScissors > 0)
		{
			// The count is decremented before BreakNow so its message shows the new value; a count
			// of 1 drops to 0 and the message is hidden.
			gameManager.playerDataU5.raceScissors--;

			BreakNow();
		}
		else if(gameManager.ProfessionalClubActivated)
		{
			BreakNow();
		}
		else
		{
			SetBuyWindow();
		}
	}

	public void AdsRewardBreak()
	{
		// BreakNow is handed over as the reward callback, and the window closes right away
		// whatever the video's outcome.
		gameManager.ShowRewardedVideo(BreakNow, "RaceScissors");
		ButtonClose();
	}

	void SetBreak()
	{
		// The purchase path overwrites the count with 100 instead of adding to it, and this cut
		// does not decrement it.
		gameManager.playerDataU5.raceScissors = 100;

		BreakNow();
	}

	void BreakNow()
	{
		InitScissorsMessage();

		breaked = true;

		animator.SetTrigger("action");

		SoundManager.Play("scissors");

		StartCoroutine(Break());
	}

	IEnumerator Break()
	{
		yield return wait;

		FixedJoint joint = fixJointTr.GetComponent<FixedJoint>();

		// Removing the joint lets the piece hang free, and the DynamicBone then drives it.
		Destroy(joint);

		bone.enabled = true;
	}

	public void ResetBreak()
	{
		if (!inited)
			return;

		breaked = false;

		animator.SetTrigger("reset");

		bone.enabled = false;

		parentTr.localPosition = parentTrPos;
		// Rotations are reset to identity, not to saved values; only the positions were captured
		// in Awake.
		parentTr.localRotation = Quaternion.identity;

		fixJointTr.localPosition = fixJointTrPos;
		fixJointTr.localRotation = Quaternion.identity;

		childTr.localPosition = childTrPos;
		childTr.localRotation = Quaternion.identity;

		// A joint is added only when none exists, so a second FixedJoint is never stacked on the
		// transform.
		if (fixJointTr.GetComponent<FixedJoint>() == null)
			fixJointTr.gameObject.AddComponent<FixedJoint>().connectedBody = connectRig;

		InitScissorsMessage();
	}

	private void InitScissorsMessage()
	{
		if (gameManager.playerDataU5.raceScissors > 0)
		{
			scissorsMessage.SetActive(true);
			countText.text = string.Format("{0}", gameManager.playerDataU5.raceScissors);
		}
		else
		{
			scissorsMessage.SetActive(false);
		}
	}

	void SetBuyWindow()
	{
		// If the window is already open, further taps do not fade the screen again or replay the
		// sound.
		if (buyWindow.activeSelf)
			return;

		gameManager.SkipTutor();

		SoundManager.Play("guiTap");
		guiManager.FadeScreen(true);

		bool rewardedVideoIsLoaded = gameManager.IsRewardedVideoLoaded();

		// When a rewarded video is loaded the ad button is shown; otherwise the description is
		// shown.
		discriptionGo.SetActive(!rewardedVideoIsLoaded);

		adsRewardButtonGo.SetActive(rewardedVideoIsLoaded);

		buyWindow.SetActive(true);
	}

	public void ButtonClose()
	{
		SoundManager.Play("guiTap");

		guiManager.FadeScreen(false);

		buyWindow.GetComponent<Animator>().SetTrigger("exit");
	}

	public void ButtonConfirmBuy()
	{
		ButtonClose();

		iapManager.PurchaseWeaponsScissors(SetBreak);
	}
}
