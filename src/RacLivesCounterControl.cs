/*
 * Shows one active child bar per remaining race life, refreshed from GameManager.RaceLives on
 * enable, and fires the animator's "full" trigger when every bar is lit.
 */
using UnityEngine;

public class RacLivesCounterControl : MonoBehaviour
{
    [SerializeField] Transform barsParent;
    Transform[] bars;

    GameManager gameManager;
    Animator animator;

    void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        bars = new RectTransform[barsParent.childCount];
        animator = GetComponent<Animator>();

        for (int i = 0; i < barsParent.childCount; i++)
            bars[i] = barsParent.GetChild(i);
    }

    void OnEnable()
    {
        SetLivesCounter(gameManager.RaceLives);
    }

    public void SetLivesCounter(int value)
    {
        // All bars are hidden first, then the first value bars in child order are shown; value
        // must lie within 0..bars.Length.
        DisableEnableBars(bars.Length, false);
        DisableEnableBars(value, true);
        if (value == bars.Length)
            animator.SetTrigger("full");
    }

    void DisableEnableBars(int count, bool enable)
    {
        for (int i = 0; i < count; i++)
            bars[i].gameObject.SetActive(enable);
    }
}
