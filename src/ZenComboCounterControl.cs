/*
 * Runs a four-segment combo meter whose fill is each bar's x scale, from 0 to 1. IncreaseSegment
 * adds flip times the current segment's step; a segment that ends full advances currentBar, and
 * its excess spills into the next segment. While enabled, a coroutine drains the current segment
 * every frame at that segment's rate, stepping back one segment when segment 2, 3 or 4 empties.
 * GetComboRatio returns the current segment number, from 1 to 4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZenComboCounterControl : MonoBehaviour {

    #region serialized fields
    [SerializeField]
    RectTransform bar1;
    [SerializeField]
    RectTransform bar2;
    [SerializeField]
    RectTransform bar3;
    [SerializeField]
    RectTransform bar4;

    [SerializeField]
    float dPerFrameBar1;
    [SerializeField]
    float dPerFrameBar2;
    [SerializeField]
    float dPerFrameBar3;
    [SerializeField]
    float dPerFrameBar4;

    [SerializeField]
    float iPerThrustBar1;
    [SerializeField]
    float iPerThrustBar2;
    [SerializeField]
    float iPerThrustBar3;
    [SerializeField]
    float iPerThrustBar4;
    #endregion

    Vector3 startScale = new Vector3(0, 1, 1);
    /// <summary>
    /// The 1-based segment being filled and drained, kept within 1 to 4.
    /// </summary>
    int currentBar;

    #region unity lifecycle
    void OnEnable()
    {
        // Each enable starts empty at segment 1; OnDisable stops the drain, so a re-enable runs
        // only one drain coroutine.
        ResetCombo();
        StartCoroutine(ConsiderSegments());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
    #endregion

    #region public methods 
    public void ResetCombo()
    {
        currentBar = 1;
        bar1.localScale = startScale;
        bar2.localScale = startScale;
        bar3.localScale = startScale;
        bar4.localScale = startScale;
    }

    void IncreseNextSegment(float addValue, int barIndex, bool overflow = false)
    {

        RectTransform bar;
        float iPerThrust;
        float iPerThrustPrev;
        switch (barIndex)
        {
            case 1:
                bar = bar1;
                // Segment 1 is never reached by overflow, so its factors only need to be neutral.
                iPerThrust = 1;
                iPerThrustPrev = 1;
                break;
            case 2:
                bar = bar2;
                iPerThrust = iPerThrustBar2;
                iPerThrustPrev = iPerThrustBar1;
                break;
            case 3:
                bar = bar3;
                iPerThrust = iPerThrustBar3;
                iPerThrustPrev = iPerThrustBar2;
                break;
            default:
                bar = bar4;
                iPerThrust = iPerThrustBar4;
                iPerThrustPrev = iPerThrustBar3;
                break;
        }

        // Overflow is rescaled by the ratio of the two segments' fill steps; e.g. 0.2 spilling
        // from a 0.5-step bar into a 0.25-step bar adds 0.1. A throw's own step is already this
        // segment's.
        if (overflow)
            addValue *= iPerThrust / iPerThrustPrev;
        float barScale = bar.localScale.x;
        barScale += addValue;
        // This is the excess over full: 0.9 plus 0.3 gives 1.2 and spills 0.2. Segment 4 has no
        // next segment, so its excess is lost to the clamp.
        float extraValue = (barScale -1);
        if (extraValue > 0 && barIndex < 4)
        {
            // The spill runs first, so filling two segments in one call advances currentBar twice.
            IncreseNextSegment(extraValue, barIndex + 1, true);
        }

        barScale = Mathf.Clamp01(barScale);
        if (barScale == 1)
        {
            // This runs on every call that leaves the segment full: a full segment 4 makes
            // currentBar 5, which is clamped back to 4. A negative flip only shrinks the segment
            // and never moves currentBar.
            currentBar++;
        }

        currentBar = Mathf.Clamp(currentBar, 1, 4);
        bar.localScale = new Vector3(barScale, startScale.y, startScale.z);
    }
    

    public void IncreaseSegment(int flip)
    {
        float increamentValue = 0;
        switch (currentBar)
        {
            case 1:
                // For example, flip 2 with a step of 0.25 adds 0.5.
                increamentValue = flip * iPerThrustBar1;
                break;
            case 2:
                increamentValue = flip * iPerThrustBar2;
                break;
            case 3:
                increamentValue = flip * iPerThrustBar3;
                break;
            case 4:
                increamentValue = flip * iPerThrustBar4;
                break;
        }

        IncreseNextSegment(increamentValue, currentBar);
    }

    public int GetComboRatio()
    {
        return currentBar;
    }
    #endregion

    #region Corooutines
    IEnumerator ConsiderSegments()
    {
        while (true)
        {
            switch (currentBar)
            {
                case 1:
                    // Segment 1 drains to zero but keeps currentBar at 1, since no segment lies
                    // below it.
                    float localscale = bar1.localScale.x;
                    // The rate is per second because it is multiplied by deltaTime; 0.5 empties a
                    // full segment in 2 seconds.
                    localscale -= dPerFrameBar1 * Time.deltaTime;
                    localscale = Mathf.Clamp01(localscale);
                    bar1.localScale = new Vector3(localscale, startScale.y, startScale.z);
                    break;
                case 2:
                    localscale = bar2.localScale.x;
                    localscale -= dPerFrameBar2 * Time.deltaTime;
                    localscale = Mathf.Clamp01(localscale);
                    bar2.localScale = new Vector3(localscale, startScale.y, startScale.z);
                    // Clamp01 returns exactly 0 at the bottom, so this check holds; draining then
                    // moves to the segment below.
                    if (localscale == 0)
                        currentBar--;
                    break;
                case 3:
                    localscale = bar3.localScale.x;
                    localscale -= dPerFrameBar3 * Time.deltaTime;
                    localscale = Mathf.Clamp01(localscale);
                    bar3.localScale = new Vector3(localscale, startScale.y, startScale.z);
                    if (localscale == 0)
                        currentBar--;
                    break;
                case 4:
                    localscale = bar4.localScale.x;
                    localscale -= dPerFrameBar4 * Time.deltaTime;
                    localscale = Mathf.Clamp01(localscale);
                    bar4.localScale = new Vector3(localscale, startScale.y, startScale.z);
                    if (localscale == 0)
                        currentBar--;
                    break;
            }
            yield return null;
        }
    }
    #endregion
}
