using Scripts.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Badge on the daily quest button. Its sprite shows how many of today's quests are still
/// unrewarded, and timed animator triggers draw attention to it.
/// </summary>
public class DailyQuestButtonNotifyControl : MonoBehaviour
{
    [SerializeField]
    private Image notifyImage;
    [SerializeField]
    private Sprite[] notifyImages;
    [SerializeField]
    private float repeatNotify;
    [SerializeField]
    private float waveNotify;

    private Animator animator;

    private WaitForSeconds waitRepeat;
    private WaitForSeconds waitWave;

    private GameManager gameManager;

    private void Start()
    {
        gameManager = ServiceProvider.GameManager;

        // Runs before the wait object is built, because it only reads quest data.
        UpdateNotify();

        waitWave = new WaitForSeconds(waveNotify);

        animator = GetComponent<Animator>();

        // The one-off Wave animation plays only while the gotoNextModsTutor flag is false.
        if (!gameManager.playerData.gotoNextModsTutor)
        {
            StartCoroutine(WaveCoroutine());
        }
    }

    /// <summary>
    /// Restarts the repeat loop on each enable, since disabling the object stops its coroutines.
    /// Unity calls OnEnable before Start on the first activation, so the repeat wait is built here,
    /// before the loop's first yield.
    /// </summary>
    private void OnEnable()
    {
        waitRepeat = new WaitForSeconds(repeatNotify);
        StartCoroutine(RepeatCoroutine());
    }

    /// <summary>
    /// Counts quests not yet rewarded, including ones that are still in progress. The count indexes
    /// notifyImages, so the array needs at least as many sprites as quests per day: three open
    /// quests use element 2.
    /// </summary>
    public void UpdateNotify()
    {
        List<DailyQuest> currentQuests = Singleton<DailyQuestsControl>.Instance.CurrentDayQuests;
        int notRewardedCount = 0;

        foreach (var quest in currentQuests)
        {
            if (!quest.rewarded)
            {
                notRewardedCount++;
            }
        }

        if (notRewardedCount == 0)
        {
            notifyImage.enabled = false;
            return;
        }

        notifyImage.enabled = true;
        notifyImage.sprite = notifyImages[notRewardedCount - 1];
    }

    private IEnumerator RepeatCoroutine()
    {
        while (true)
        {
            yield return waitRepeat;
            animator.SetTrigger("Action");
        }
    }

    private IEnumerator WaveCoroutine()
    {
        // The wave plays only if no quest today has been rewarded yet after the delay; one claimed
        // reward cancels it.
        yield return waitWave;

        foreach (var quest in Singleton<DailyQuestsControl>.Instance.CurrentDayQuests)
        {
            if (quest.rewarded)
            { 
                yield break;
            }
        }

        animator.SetTrigger("Wave");
    }
}
