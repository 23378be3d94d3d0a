/*
 * At start, checks the reported device model against a fixed list, or the emulation flag, and if
 * either matches applies the safe-zone layout once: it moves the top edge of each listed rect,
 * hides the background images and notifies GuiManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class IphoneXOptimizations : MonoBehaviour
{
    [SerializeField] bool emulationIphoneX;
    [SerializeField] float safeZoneValue;
    [SerializeField] RectTransform[] adaptationRects;
    [SerializeField] Image[] bgImages;

    void Start()
    {
        string deviceModel = SystemInfo.deviceModel;
        if (deviceModel == "iPhone10,3" || 
            deviceModel == "iPhone10,6" ||
            deviceModel == "iPhone11,8" ||
            deviceModel == "iPhone11,2" ||
            deviceModel == "iPhone11,4" ||
            deviceModel == "iPhone11,6" ||
            emulationIphoneX)
        {
            AdaptScreen();
        }
    }

    void AdaptScreen()
    {
        foreach (var rect in adaptationRects)
        {
            // Only the y of offsetMax changes, so each rect's top edge sits safeZoneValue from its
            // anchors.
            rect.offsetMax = new Vector2(rect.offsetMax.x, safeZoneValue);
        }
        foreach (var image in bgImages)
            image.enabled = false;
        ServiceProvider.GuiManager.SetXSafeZone();
    }
}
