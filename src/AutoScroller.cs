/*
 * Pages a wide RectTransform between eleven fixed positions by moving its left and right offsets
 * together. Dragging moves the panel directly. On release it either snaps back to the current page
 * or, past swipeSens, moves one page in the swipe's direction. Every move is animated by Scroll
 * along an AnimationCurve. While the shop tutorial flag is set, drags and SetScrolState are
 * ignored, and enabling the object plays a fixed scroll from page H back to L.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AutoScroller : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Panel whose offsetMin.x and offsetMax.x both shift; the page table keeps their difference
    /// constant.
    /// </summary>
    [SerializeField] private RectTransform rect;
    [SerializeField] private Toggle[] toggles;

    /// <summary>
    /// Maps elapsed seconds to the interpolation factor. The time of its last key sets how long
    /// each scroll lasts.
    /// </summary>
    [SerializeField] private AnimationCurve curve;
    /// <summary>
    /// Minimum release distance, in units of the 1000-wide reference, needed to change page.
    /// </summary>
    [SerializeField] private float swipeSens;

    /// <summary>
    /// Page last targeted. It is updated when a swipe or SetScrolState starts a scroll.
    /// </summary>
    private ScrolState state;
    private float curveLenght;

    /// <summary>
    /// Converts pixels to units of a 1000-wide reference. On a 2000-pixel screen it is 0.5, so a
    /// 100-pixel drag moves the panel 50 units.
    /// </summary>
    private float ratioScreenX;
    private GameManager gameManager;

    private Dictionary<ScrolState, Vector2> scrollCoordinates;

    /// <summary>
    /// Right offset captured in Awake and used as the clamp range while dragging.
    /// </summary>
    private float cacheRectRight;
    #endregion

    private void Awake()
    {
        this.gameManager = ServiceProvider.GameManager;
        // The curve needs at least one key, or this index is out of range.
        curveLenght = curve.keys[curve.length - 1].time;
        state = ScrolState.L;
        // Screen width is read once, so later resolution changes do not update the ratio.
        ratioScreenX = 1000f / Screen.width;
        cacheRectRight = rect.offsetMax.x;

        scrollCoordinates = new Dictionary<ScrolState, Vector2>();
        CacheCoordinates();
    }

    /// <summary>
    /// Each pair is (offsetMin.x, offsetMax.x), and right minus left is 6632 for every page. For
    /// L2, 5982 − (−650) = 6632, so only the position changes, never the width.
    /// </summary>
    private void CacheCoordinates()
    {
        scrollCoordinates.Add(ScrolState.L, new Vector2(0f, 6632f));
        scrollCoordinates.Add(ScrolState.L2, new Vector2(-650f, 5982f));
        scrollCoordinates.Add(ScrolState.M, new Vector2(-1321f, 5311f));
        scrollCoordinates.Add(ScrolState.H, new Vector2(-1987f, 4645f));
        scrollCoordinates.Add(ScrolState.M2, new Vector2(-2653f, 3979f));
        scrollCoordinates.Add(ScrolState.M3, new Vector2(-3324f, 3308f));
        scrollCoordinates.Add(ScrolState.M4, new Vector2(-3995f, 2637f));
        scrollCoordinates.Add(ScrolState.M5, new Vector2(-4656f, 1976f));
        scrollCoordinates.Add(ScrolState.M6, new Vector2(-5322f, 1310f));
        scrollCoordinates.Add(ScrolState.M7, new Vector2(-5988f, 644f));
        scrollCoordinates.Add(ScrolState.L3, new Vector2(-6632f, 0f));
    }

    /// <summary>
    /// Awake has already run, so gameManager is set by the time this checks the tutorial flag.
    /// </summary>
    private void OnEnable()
    {
        if (gameManager.playerData.shopThirdTutor)
        {
            StartCoroutine(TutorScroll());
        }
    }

    /// <summary>
    /// Casts the event to PointerEventData, so it must be given pointer events. Adds the scaled
    /// delta to both offsets, clamping left to [−cacheRectRight, 0] and right to [0,
    /// cacheRectRight]. With cacheRectRight 6632 and offsets (0, 6632), a −40 drag gives (−40,
    /// 6592), while +40 leaves both at their limits.
    /// </summary>
    public void OnDrag(BaseEventData eventData)
    {
        if (gameManager.playerData.shopThirdTutor)
        {
            return;
        }
        Vector2 delta = ((PointerEventData)eventData).delta * ratioScreenX;
        rect.offsetMin = new Vector2(Mathf.Clamp(rect.offsetMin.x + delta.x, -cacheRectRight, 0f), rect.rect.yMin);
        rect.offsetMax = new Vector2(Mathf.Clamp(rect.offsetMax.x + delta.x, 0f, cacheRectRight), rect.rect.yMax);
    }

    public void OnEndDrag(BaseEventData eventData)
    {
        if (gameManager.playerData.shopThirdTutor)
        {
            return;
        }
        PointerEventData pointerData = (PointerEventData)eventData;
        // Press minus release, so a positive value means the finger moved left. For example,
        // pressing at 800 and releasing at 500 with a ratio of 0.5 gives 150.
        float distance = (pointerData.pressPosition.x - pointerData.position.x) * ratioScreenX;
        // A short drag snaps back to the current page, undoing the movement OnDrag applied.
        if (Mathf.Abs(distance) < swipeSens)
        {
            switch (state)
            {
                case ScrolState.L:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
                    break;
                case ScrolState.L2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
                    break;
                case ScrolState.M:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
                    break;
                case ScrolState.H:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
                    break;
                case ScrolState.M2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
                    break;
                case ScrolState.M3:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
                    break;
                case ScrolState.M4:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
                    break;
                case ScrolState.M5:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
                    break;
                case ScrolState.M6:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M6]));
                    break;
                case ScrolState.M7:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M7]));
                    break;
                case ScrolState.L3:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L3]));
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Moving left advances one page toward L3. At L3 there is no case, so no scroll
            // starts.
            if (distance > 0f)
            {
                switch (state)
                {
                    case ScrolState.L:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
                        state = ScrolState.L2;
                        break;
                    case ScrolState.L2:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
                        state = ScrolState.M;
                        break;
                    case ScrolState.M:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
                        state = ScrolState.H;
                        break;
                    case ScrolState.H:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
                        state = ScrolState.M2;
                        break;
                    case ScrolState.M2:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
                        state = ScrolState.M3;
                        break;
                    case ScrolState.M3:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
                        state = ScrolState.M4;
                        break;
                    case ScrolState.M4:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
                        state = ScrolState.M5;
                        break;
                    case ScrolState.M5:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M6]));
                        state = ScrolState.M6;
                        break;
                    case ScrolState.M6:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M7]));
                        state = ScrolState.M7;
                        break;
                    case ScrolState.M7:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.L3]));
                        state = ScrolState.L3;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Moving right steps one page back toward L, and at L no case matches.
                switch (state)
                {
                    case ScrolState.L2:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
                        state = ScrolState.L;
                        break;
                    case ScrolState.M:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
                        state = ScrolState.L2;
                        break;
                    case ScrolState.H:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
                        state = ScrolState.M;
                        break;
                    case ScrolState.M2:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
                        state = ScrolState.H;
                        break;
                    case ScrolState.M3:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
                        state = ScrolState.M2;
                        break;
                    case ScrolState.M4:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
                        state = ScrolState.M3;
                        break;
                    case ScrolState.M5:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
                        state = ScrolState.M4;
                        break;
                    case ScrolState.M6:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
                        state = ScrolState.M5;
                        break;
                    case ScrolState.M7:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M6]));
                        state = ScrolState.M6;
                        break;
                    case ScrolState.L3:
                        StartCoroutine(Scroll(scrollCoordinates[ScrolState.M7]));
                        state = ScrolState.M7;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Interpolates both offsets from their current values to the target over curveLenght seconds,
    /// one step per frame, then sets the exact target. Mathf.Lerp clamps the factor to [0, 1], so
    /// curve values outside that range do not overshoot.
    /// </summary>
    private IEnumerator Scroll(Vector2 offset)
    {
        float startLeft = rect.offsetMin.x;
        float startRight = rect.offsetMax.x;

        float left = offset.x;
        float right = offset.y;

        float startTime = Time.time;
        while ((Time.time - startTime) <= curveLenght)
        {
            float curveValue = curve.Evaluate(Time.time - startTime);

            float newLeft = Mathf.Lerp(startLeft, left, curveValue);
            float newRight = Mathf.Lerp(startRight, right, curveValue);
            rect.offsetMin = new Vector2(newLeft, rect.rect.yMin);
            rect.offsetMax = new Vector2(newRight, rect.rect.yMax);

            yield return null;
        }
        rect.offsetMin = new Vector2(left, rect.rect.yMin);
        rect.offsetMax = new Vector2(right, rect.rect.yMax);
    }

    /// <summary>
    /// Jumps to page H without animation, waits half a second, then chains scrolls to M, L2 and L.
    /// Each yield on StartCoroutine waits for the previous scroll to finish. The state field is
    /// left unchanged.
    /// </summary>
    private IEnumerator TutorScroll()
    {
        rect.offsetMin = new Vector2(scrollCoordinates[ScrolState.H].x, rect.rect.yMin);
        rect.offsetMax = new Vector2(scrollCoordinates[ScrolState.H].y, rect.rect.yMax);
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
        yield return StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
        yield return StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
    }

    /// <summary>
    /// Scrolls to the page holding a 1-based item index, in blocks of twelve plus one block of six
    /// for 61–66; index 40, for example, lands on H. It returns early when inactive, since
    /// coroutines cannot start on an inactive object, and during the tutorial.
    /// </summary>
    public void SetScrolState(int index)
    {
        if (!gameObject.activeInHierarchy || gameManager.playerData.shopThirdTutor)
        {
            return;
        }
        // This branch also catches zero and negative indices. It has no return, but none of the
        // later ranges can match.
        if (index <= 12) // 1-12 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
            state = ScrolState.L;
        }

        if (index > 12 && index <= 24) // 13-24 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
            state = ScrolState.L2;
            return;
        }

        if (index > 24 && index <= 36) // 25-36 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
            state = ScrolState.M;
            return;
        }

        if (index > 36 && index <= 48) // 37-48 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
            state = ScrolState.H;
            return;
        }

        if (index > 48 && index <= 60) // 49-60 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
            state = ScrolState.M2;
            return;
        }

        if (index > 60 && index <= 66) // 61-66 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
            state = ScrolState.M3;
            return;
        }

        if (index > 66 && index <= 78) // 67-78 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
            state = ScrolState.M4;
            return;
        }

        if (index > 78 && index <= 90) // 79-90 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
            state = ScrolState.M5;
            return;
        }

        if (index > 90 && index <= 102) // 91-102 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M6]));
            state = ScrolState.M6;
            return;
        }

        if (index > 102 && index <= 114) // 103-114 Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M7]));
            state = ScrolState.M7;
            return;
        }

        // Every index above 114 lands on the last page, L3.
        if (index > 114) // 115 > Weapons
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.L3]));
            state = ScrolState.L3;
        }
    }
}
