using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
    private TMP_Text pTextMeshPro;
    private Camera pCamera;

    private void Awake()
    {
        pTextMeshPro = GetComponent<TMP_Text>();
        // An active object tagged GuiCamera with a Camera must exist at Awake, or this throws.
        pCamera = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<Camera>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.LogError("FFFFF");
        // Hit-tests where the press began, not where it was released.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, eventData.pressPosition, pCamera);
        if(linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
