/*
 * Opens a hyperlink when its TextMeshPro text is clicked. Awake caches the text component and the
 * camera on the object tagged GuiCamera. Each click tests the press position against the text's
 * links and opens the hit link's ID as a URL.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
    private TMP_Text textMeshPro;
    private Camera guiCamera;

    private void Awake()
    {
        textMeshPro = GetComponent<TMP_Text>();
        guiCamera = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<Camera>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.LogError("FFFFF");
        // FindIntersectingLink returns -1 when no link lies under the point, so a click on plain
        // text opens nothing.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, eventData.pressPosition, guiCamera);
        if(linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
