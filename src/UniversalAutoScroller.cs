/*
 * Turns a horizontal content strip into a paged carousel. Dragging moves it freely within bounds.
 * On release, it snaps one page of groupWidth in the drag direction, along an animation curve.
 * Init sizes the strip from the number of active children and resets the page-indicator dots. Each
 * finished snap moves the selected dot by one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class UniversalAutoScroller : MonoBehaviour, IDragHandler, IEndDragHandler {

    [SerializeField]
    private RectTransform contentRect = null;
    [SerializeField]
    private AnimationCurve curve = null;
    /// <summary>
    /// The width of one page in the 1000-unit reference space that drags are scaled into.
    /// </summary>
    [SerializeField]
    private float groupWidth = 0f;

    [SerializeField]
    private bool haveSelectedBar = false;
    [SerializeField]
    private RectTransform selectedBarRect = null;
    [SerializeField]
    private Sprite selectSprite = null;
    [SerializeField]
    private Sprite unselectSprite = null;

    private int selectBarIndex = 0;
    private int enabledChildCount = 0;

    private float curveLenght = 0f;
    /// <summary>
    /// Turns screen pixels into that 1000-unit reference width; on a 2000-pixel-wide screen it is
    /// 0.5.
    /// </summary>
    private float ratioScreenX = 0f;

    private float posX = 0f;
    private float width = 0f;
    private float savedPosX = 0f;

    private Coroutine scrollCoroutine = null;


    private void Awake() {
        // The snap lasts as long as the curve's last key time.
        curveLenght = curve.keys[curve.length - 1].time;
        ratioScreenX = 1000f / Screen.width;
    }

    private void OnEnable() {
        // Disabling stopped any running snap, so its handle no longer blocks new ones.
        scrollCoroutine = null;
        Init();
    }

    public void Init() {

        enabledChildCount = 0;
        foreach (Transform item in contentRect) {
            if (item.gameObject.activeSelf) { enabledChildCount++; }
        }

        // The content is centred, so page k sits at posX - k*groupWidth. With 3 pages of 600, posX
        // is 600 and the pages sit at 600, 0 and -600, which are also the drag limits.
        posX = (enabledChildCount-1) * (groupWidth * 0.5f);
        width = enabledChildCount * groupWidth;

        contentRect.anchoredPosition = new Vector2(posX, contentRect.anchoredPosition.y);
        contentRect.sizeDelta = new Vector2(width, contentRect.sizeDelta.y);

        savedPosX = contentRect.anchoredPosition.x;

        // Each indicator dot takes 30 units of width.
        selectedBarRect.sizeDelta = new Vector2(enabledChildCount * 30, selectedBarRect.sizeDelta.y);

        selectBarIndex = 0;
        SetSelectedBar(selectBarIndex);
    }

    public void OnDrag(PointerEventData eventData) {
        Vector2 delta = eventData.delta * ratioScreenX;
        contentRect.anchoredPosition = new Vector2(
            Mathf.Clamp(contentRect.anchoredPosition.x + delta.x, -posX, posX), 
            contentRect.anchoredPosition.y);
    }

    public void OnEndDrag(PointerEventData eventData) {

        // Positive when the finger moved left. That picks -groupWidth, which moves the content
        // left toward the next page.
        float dragDelta = (eventData.pressPosition.x - eventData.position.x) * ratioScreenX;
        float dirToScroll = dragDelta < 0 ? groupWidth : -groupWidth;

        float newPosX = savedPosX + dirToScroll;
        newPosX = Mathf.Clamp(newPosX, -posX, posX);

        // The snap starts only if the target differs from the current rounded position and no
        // other snap is running.
        if (newPosX != Mathf.RoundToInt(contentRect.anchoredPosition.x) && scrollCoroutine == null) {
            scrollCoroutine = StartCoroutine(Scroll(newPosX));
        }
    }

    private IEnumerator Scroll(float pos) {

        float startPosX = contentRect.anchoredPosition.x;

        float startTime = Time.time;
        while (Time.time - startTime <= curveLenght) {

            float curvePos = curve.Evaluate(Time.time - startTime);
            float posX = Mathf.Lerp(startPosX, pos, curvePos);

            contentRect.anchoredPosition = new Vector2(posX, contentRect.anchoredPosition.y);

            yield return null;
        }

        contentRect.anchoredPosition = new Vector2(pos, contentRect.anchoredPosition.y);

        // A lower x than the last resting position means the content moved to a later page.
        if (contentRect.anchoredPosition.x < savedPosX) {
            selectBarIndex++;
        } else {
            selectBarIndex--;
        }
        SetSelectedBar(selectBarIndex);

        savedPosX = contentRect.anchoredPosition.x;

        scrollCoroutine = null;
    }

    /// <summary>
    /// The dot at index gets the selected sprite, other dots for active pages get the unselected
    /// one, and dots beyond the page count are hidden.
    /// </summary>
    private void SetSelectedBar(int index) {
        int activeBarsCount = enabledChildCount;
        for (int i = 0; i < selectedBarRect.childCount; i++) {
            if (i == index) {
                selectedBarRect.GetChild(i).GetComponent<Image>().sprite = selectSprite;

                continue;
            }

            if (i < activeBarsCount) {
                selectedBarRect.GetChild(i).GetComponent<Image>().sprite = unselectSprite;
            } else {
                selectedBarRect.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
