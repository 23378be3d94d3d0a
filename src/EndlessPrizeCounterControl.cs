/*
 * Shows a number of bars equal to the generator's distance to the golden bug, with one child of
 * barsParent per bar. SetPrizeCounter clamps that distance to the bar count, hides every bar, then
 * shows the first that many; OnEnable does this without animation. With animation, a distance of
 * zero fires the full-prize trigger, sets the game manager's smile, shows all bars and hides them
 * again one second later through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndlessPrizeCounterControl : MonoBehaviour
{
    [SerializeField]
    private Transform barsParent;

    private Transform[] bars;

    private Generator generator;
    private GameManager gameManager;
    private Animator anim;

    private WaitForSeconds wait1s;

    private Coroutine disableBarsCoroutine;

    private void Awake()
    {
        generator = ServiceProvider.Generator;
        gameManager = ServiceProvider.GameManager;

        anim = GetComponent<Animator>();
        bars = new RectTransform[barsParent.childCount];
        for (int i = 0; i < barsParent.childCount; i++)
        {
            bars[i] = barsParent.GetChild(i);
        }
        wait1s = new WaitForSeconds(1f);
    }

    private void OnEnable()
    {
        SetPrizeCounter(false);
    }

    public void SetPrizeCounter(bool animated = true)
    {
        var range = generator.GetDistanceToGoldenBug();

        // With 5 bars, a distance of 7 shows 5 bars and a negative distance shows none.
        range = Mathf.Clamp(range, 0, bars.Length);
        // Hides every bar first so only the first range bars end up shown; a pending hide of an
        // earlier full prize is dropped so it does not wipe this count.
        if (disableBarsCoroutine != null)
            StopCoroutine(disableBarsCoroutine);
        DisableEnableBars(bars.Length, false);
        if (animated)
        {
            if (range == 0)
            {
                anim.SetTrigger("fullPrize");
                disableBarsCoroutine = StartCoroutine(DisableBarsWithPause());
                
                // All bars stay visible for the full prize until the delayed hide runs.
                range = bars.Length;

                gameManager.SetSmile(true, false);
            }
            SetShootAnim(range);
        }
        DisableEnableBars(range, true);
    }

    private void DisableEnableBars(int count, bool enable)
    {
        for (int i = 0; i < count; i++)
        {
            bars[i].gameObject.SetActive(enable);
        }
    }    

    public void SetShootAnim(int count)
    {
        // Trigger names are the count as text, so a count of 3 fires trigger "3".
        anim.SetTrigger(string.Format("{0}", count));
    }

    private IEnumerator DisableBarsWithPause()
    {
        yield return wait1s;
        DisableEnableBars(bars.Length, false);
    }
}
