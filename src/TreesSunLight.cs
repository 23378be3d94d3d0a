/*
 * Fades the sun ray sprites and a lens sprite with camera height while moving the ray group. Each
 * frame the camera spends between minLighThreshold and maxLightThreshold, alpha climbs linearly
 * from 0 to a peak at the midpoint and falls back to 0 at the top. Outside that range the last
 * values stay as they are. Disabling the component, or a restart event, clears every sprite to
 * transparent.
 */
using UnityEngine;
using System.Collections;

public class TreesSunLight : MonoBehaviour
{
    [SerializeField]
    private Transform camTr;
    [SerializeField]
    private Transform lightsTr;
    [SerializeField]
    private SpriteRenderer[] lightSprites;
    [SerializeField]
    private SpriteRenderer lens;
    [SerializeField]
    private float minLighThreshold;
    [SerializeField]
    private float maxLightThreshold;
    [SerializeField]
    private float maxLightAlpha;
    [SerializeField]
    private float minLightsTrPos;
    [SerializeField]
    private float maxLightTrPos;

    private float middleLightThreshold;
    private float lightAlphaSlope;
    private float lensAlphaSlope;

    private Coroutine lightCoroutine;

    private void Awake()
    {
        middleLightThreshold = (maxLightThreshold - minLighThreshold) * 0.5f + minLighThreshold;
        lightAlphaSlope = maxLightAlpha / (middleLightThreshold - minLighThreshold);
        // The lens peaks at full opacity, which is 255 in Color32 terms.
        lensAlphaSlope = 255.0f / (middleLightThreshold - minLighThreshold);
    }

    private void OnEnable()
    {
        EventManager.onRestart += ResetLight;

        if (lightCoroutine != null)
        {
            StopCoroutine(lightCoroutine);
        }

        lightCoroutine = StartCoroutine(LightCoroutine());
    }

    private void OnDisable()
    {
        EventManager.onRestart -= ResetLight;

        if (lightCoroutine != null)
        {
            StopCoroutine(lightCoroutine);

        }

        ResetLight();
    }

    private void ResetLight()
    {
        foreach(SpriteRenderer sr in lightSprites)
        {
            sr.color = new Color32(255, 255, 255, 0);
        }

        lens.color = new Color32(255, 255, 255, 0);
    }

    private IEnumerator LightCoroutine()
    {
        while(true)
        {
            // Because the yield comes first, the first update happens one frame after enabling.
            yield return null;

            if(camTr.position.y < minLighThreshold || camTr.position.y > maxLightThreshold)
            {
                continue;
            }

            float alpha = lightAlphaSlope * (Mathf.Clamp(camTr.position.y, minLighThreshold, maxLightThreshold) - minLighThreshold);

            if (alpha > maxLightAlpha)
            {
                // Mirrors the rise past the midpoint: with min 0, max 100 and maxLightAlpha 200,
                // the slope is 4, so a camera at 75 gives 300, which folds to 100.
                alpha = maxLightAlpha - (alpha - maxLightAlpha);
            }

            foreach (SpriteRenderer sr in lightSprites)
            {
                // The byte cast drops fractions, so 99.9 becomes 99.
                sr.color = new Color32(255, 255, 255, (byte)alpha);
            }

            float lensAlpha = lensAlphaSlope * (Mathf.Clamp(camTr.position.y, minLighThreshold, maxLightThreshold) - minLighThreshold);
            if (lensAlpha > 255)
            {
                lensAlpha = 255 - (lensAlpha - 255);
            }
            lens.color = new Color32(255, 255, 255, (byte)lensAlpha);


            // Progress runs from 0 to 1 across the threshold range and places the ray group
            // linearly between minLightsTrPos and maxLightTrPos. The early continue keeps it
            // within that span.
            float progress = (camTr.position.y - minLighThreshold) / (maxLightThreshold - minLighThreshold);
            float posY = Mathf.LerpUnclamped(minLightsTrPos, maxLightTrPos, progress);
            lightsTr.localPosition = new Vector3(lightsTr.localPosition.x, posY, lightsTr.localPosition.z);
        }
    }
}
