/*
 * Auto-scrolls a RectTransform vertically from its starting y to the mirrored y, driving the
 * position with an animation curve after a pause. Touching the panel stops the scroll. Releasing
 * it restarts the scroll from wherever the panel now sits, after a separate pause. Awake must
 * cache the curve length and both positions before OnEnable starts the first coroutine.
 */
using System.Collections;
using UnityEngine;

public class AboutAutoScroll : MonoBehaviour {
    [SerializeField] private RectTransform rect;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private float pauseStart;
    [SerializeField] private float pauseAfterScroll;

    private float curveLenght;
    private WaitForSeconds waitStart,
                           waitScroll;

    private Coroutine scrollCoroutine;
    private float startPos, endPos;

    #region MonoBehaviour

    private void Awake () {
        // The curve length is the time of its last key, so the curve needs at least one key or
        // this index is -1 and throws.
        curveLenght = curve.keys[curve.length - 1].time;
        waitStart = new WaitForSeconds( pauseStart );
        waitScroll = new WaitForSeconds( pauseAfterScroll );

        startPos = rect.anchoredPosition.y;
        // The scroll ends at the mirror of the start, for example 300 to -300.
        endPos = -startPos;
    }

    private void OnEnable () {
        scrollCoroutine = StartCoroutine( AutoScroll( waitStart ) );
        // The coroutine first yields its wait, so this reset lands before AutoScroll reads the
        // current position.
        rect.anchoredPosition = new Vector2( rect.anchoredPosition.x, startPos );
    }

    private void OnDisable () {
        if (scrollCoroutine != null) {
            StopCoroutine( scrollCoroutine );
        }
    }

    #endregion

    #region Public

    public void OnPointerDown () {
        if (scrollCoroutine != null) {
            StopCoroutine( scrollCoroutine );
        }
    }

    public void OnPointerUp () {
        scrollCoroutine = StartCoroutine( AutoScroll( waitScroll ) );
    }

    #endregion

    #region Private

    /// <summary>
    /// Resumes the curve at the point that matches the current position. For example, with 300 to
    /// -300, a current y of 0 and a curve length of 10, percent is 0.5 and evaluation starts at
    /// time 5. The loop never ends on its own; only StopCoroutine or disabling ends it.
    /// </summary>
    private IEnumerator AutoScroll ( WaitForSeconds wait ) {
        yield return wait;

        float currentPos = rect.anchoredPosition.y;
        float percent = Mathf.InverseLerp( startPos, endPos, currentPos );
        float startTime = Time.time - percent * curveLenght;

        while (true) {
            float value = Mathf.Lerp( startPos, endPos, curve.Evaluate( Time.time - startTime ) );
            rect.anchoredPosition = new Vector2( rect.anchoredPosition.x, value );

            yield return null;
        }
    }

    #endregion
}
