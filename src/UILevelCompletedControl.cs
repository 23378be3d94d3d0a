/*
 * Colors a row of level markers built from the children of groupTr: markers up to the given level
 * show as open with a check, the next as upcoming, and the rest as locked. Init builds the marker
 * list once and must run before UpdateState.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UILevelCompletedControl : MonoBehaviour
{
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite nextSprite;
    [SerializeField] private Sprite openSprite;

    [SerializeField] private Color32 lockedColor;
    [SerializeField] private Color32 nextColor;
    [SerializeField] private Color32 openColor;

    [SerializeField] private Transform groupTr;

    class UIObject
    {
        public Image image;
        public Text text;
        public Image check;

        public UIObject(Image image, Text text, Image check)
        {
            this.image = image;
            this.text = text;
            this.check = check;
        }
    }

    private UIObject[] uiObjects;

    private bool inited = false;

    public void Init()
    {
        if (inited) return;

        // Uses every child except the last as a marker; each marker's second child carries the
        // check image.
        uiObjects = new UIObject[groupTr.childCount - 1];

        for (int i = 0; i < uiObjects.Length; i++)
        {
            Transform child = groupTr.GetChild(i);
            uiObjects[i] = new UIObject(
                child.GetComponent<Image>(),
                child.GetComponentInChildren<Text>(),
                child.GetChild(1).GetComponent<Image>());
        }

        inited = true;
    }

    /// <summary>
    /// level is zero-based and must be below the marker count; with 5 markers and level 2, markers
    /// 0–2 are open, 3 is next, and 4 is locked.
    /// </summary>
    public void UpdateState(int level)
    {
        for (int i = 0; i <= level; i++)
        {
            uiObjects[i].image.sprite = openSprite;
            uiObjects[i].text.color = openColor;
            uiObjects[i].check.enabled = true;
        }

        // When the last marker is completed, there is no next or locked marker left to set.
        if (level + 1 == uiObjects.Length) return;

        uiObjects[level + 1].image.sprite = nextSprite;
        uiObjects[level + 1].text.color = nextColor;
        uiObjects[level + 1].check.enabled = false;
        for (int i = level + 2; i < uiObjects.Length; i++)
        {
            uiObjects[i].image.sprite = lockedSprite;
            uiObjects[i].text.color = lockedColor;
            uiObjects[i].check.enabled = false;
        }
    }
}
