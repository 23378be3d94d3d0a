/*
 * Each frame stacks the listed rects downward inside this RectTransform, spacing them by its
 * height divided by their count, and scales them by where that height falls between the two
 * serialized bounds; disabling collapses them back to y 0 with zero scale.
 */
using UnityEngine;

public class HorizontalLayoutGroupOptimizated : MonoBehaviour
{
    [SerializeField] RectTransform[] rects;
    [SerializeField] int minScaleHeight;
    [SerializeField] int maxScaleHeight;
    RectTransform rect;
    int count;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
        count = rects.Length;
    }

    void Update()
    {
        float height = rect.sizeDelta.y;
        // Example: a height of 300 with 3 rects gives an offset of 100, so the rects sit at y 0,
        // -100 and -200.
        float offset = height / count;
        // InverseLerp clamps to 0..1, so heights at or below minScaleHeight give scale 0.
        float scale = Mathf.InverseLerp(minScaleHeight, maxScaleHeight, height);
        float curOffset = 0;
        for (int i = 0; i < count; i++)
        {
            rects[i].anchoredPosition = new Vector2(rects[i].anchoredPosition.x, curOffset);
            rects[i].localScale = new Vector3(scale, scale, 1);
            curOffset -= offset;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < count; i++)
        {
            rects[i].anchoredPosition = new Vector2(rects[i].anchoredPosition.x, 0);
            rects[i].localScale = new Vector3(0, 0, 1);
        }
    }
}
