/*
 * Shows a combo count as a row of bar objects, the children of barsParent, and fires combo
 * animations. SetComboCounter hides every bar, then shows the first value of them; enabling the
 * component resets the count to zero.
 */
using UnityEngine;

public class ZenComboCounterBarControl : MonoBehaviour
{

    #region Editor Fields
    [SerializeField]
    Transform barsParent;
    #endregion

    Transform[] bars;

    GameManager gameManager;

    Animator anim;
    #region Unity Lifecycle
    void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        anim = GetComponent<Animator>();
        // Every child must be a RectTransform, since storing a plain Transform in this array
        // throws.
        bars = new RectTransform[barsParent.childCount];
        for (int i = 0; i < barsParent.childCount; i++)
        {
            bars[i] = barsParent.GetChild(i);
        }
    }

    void OnEnable()
    {
        SetComboCounter(0);
    }

    #endregion

    #region public methods 
    public void SetComboCounter(int value)
    {
        // For example, with 5 bars a value of 7 shows all 5 and -2 shows none.
        value = Mathf.Clamp(value, 0, bars.Length);
        DisableEnableBars(bars.Length ,false);
        if (value > 0)
        {
            DisableEnableBars(value ,true);
        }
    }

    void DisableEnableBars(int count, bool enable)
    {
        for (int i= 0; i < count; i++)
        {
            bars[i].gameObject.SetActive(enable);
        }
    }

    public void SetShootAnim(int count)
    {
        if (anim.isInitialized)
        {
            // The trigger name is the count as text, e.g. 3 sets "3".
            anim.SetTrigger(string.Format("{0}", count));
        }
    }

    public void GoldenRushAnim(bool value)
    {
        if (!anim.isInitialized)
            return;

        if (value)
        {
            anim.SetTrigger("zenGoldenRushEnter");
        }
        else
        {
            anim.SetTrigger("zenGoldenRushExit");
        }
    }
    #endregion
}
