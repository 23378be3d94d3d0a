/*
 * Fills a row of progress bars, the children of barsParent, to show a chest counter, and fires the
 * animator's full-prize trigger when every bar is lit. Enabling resets the counter to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetChestCounterControl : MonoBehaviour {
    [SerializeField]
    private Transform barsParent = null;

    private Transform[] bars = null;

    private Animator anim = null;

    private void Awake() {
        bars = new RectTransform[barsParent.childCount];
        anim = GetComponent<Animator>();

        for (int i = 0; i < barsParent.childCount; i++) { bars[i] = barsParent.GetChild(i); }
    }

    private void OnEnable() {
        SetChestCounter(0);
    }

    /// <summary>
    /// The value is clamped to 0..bar count. All bars are switched off, then the first value bars
    /// are switched on. For example, with 5 bars, 7 becomes 5, all five light up and fullPrize
    /// fires.
    /// </summary>
    public void SetChestCounter(int value) {
        value = Mathf.Clamp(value, 0, bars.Length);

        DisableEnableBars(bars.Length, false);

        if (value > 0) {
            DisableEnableBars(value, true);
        }

        if (value == bars.Length) {
            anim.SetTrigger("fullPrize");
        }
    }

    private void DisableEnableBars(int count, bool enable) {
        for (int i = 0; i < count; i++) {
            bars[i].gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// The trigger name is the count written as text, for example "3".
    /// </summary>
    public void SetShootAnim(int count) {
        anim.SetTrigger(string.Format("{0}", count));
    }
}
