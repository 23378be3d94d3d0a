/*
 * Opens the native share sheet with a localized text, the given link and a bundled image. An
 * invite counts only if the sheet stayed open longer than inviteLag seconds. Each counted invite
 * unlocks one icon and updates the count text, and the second one activates fight mode.
 */
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class InviteControl : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private float inviteLag;
    [SerializeField]
    private Text countText;
    [SerializeField]
    private Image[] locked;
    [SerializeField]
    private Image[] unlocked;

    #endregion


    #region Privates

    private GameManager gameManager;
    
    private int inviteCount;
    private System.DateTime time;

    #region MonoBehaviourPrivate

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
    }

    #endregion

    #region GamePrivates

    private void IncreaseCount()
    {
        // Indexed by the count before it rises, so entries 0 and 1 belong to the first and second
        // counted invite.
        locked[inviteCount].enabled = false;
        unlocked[inviteCount].enabled = true;
        inviteCount++;
        countText.text = string.Format("{0}/2",inviteCount);
        if(inviteCount == 2)
        {
            gameManager.ActivateFightMode();
        }
    }

    #endregion

    #endregion


    #region MonoBehaviourPublic
	
	public void Invite(string link)
	{
        gameManager.LockPause = true;
        time = System.DateTime.Now;
        string message = string.Format("{0} {1}", Singleton<LocalizationManager>.Instance.GetTextByKey("sh_mdescr"), link);
        ShareSheet shareSheet = new ShareSheet();
        shareSheet.Text = message;
        shareSheet.AttachImage(Resources.Load("Share/Image", typeof(Texture2D)) as Texture2D);
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, OnFinishedSharing);
        SoundManager.Play("guiTap");
        Singleton<FirebaseAnalyticsControl>.Instance.FightModeClickInvite();
    }

    private void OnFinishedSharing(eShareResult _result)
    {
        // Measured from when Invite ran, and the share result is not checked; with inviteLag 3, a
        // sheet closed after 5 seconds counts.
        var secondsOpen = (System.DateTime.Now - time).TotalSeconds;
        if (secondsOpen > inviteLag)
        {
            IncreaseCount();
        }
	}

	#endregion
}
