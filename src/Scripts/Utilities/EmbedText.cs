/*
 * Shows one string on a text label and its shadow label, and can float it upward while fading it
 * out. Awake caches both labels' starting colors, alpha-zero copies of them, and the shadow
 * transform's local position, so it must run before FloatAndFadeOut. The coroutine lerps colors
 * and position each frame, then restores the shadow's position and calls Recycle on the game
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Scripts.Utilities
{
    public class EmbedText : MonoBehaviour
    {
        [SerializeField]
        private Text textLabel;
        [SerializeField]
        private Text textShadowLabel;
        [HideInInspector]
        public RectTransform rectTransform;

        private Color defaultTextColor;
        private Color defaultShadowTextColor;
        private Color defaultTextColorFadeout;
        private Color defaultShadowTextColorFadeout;
        private RectTransform textShadowRectTransform;
        private Vector3 defaultPosition;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();

            defaultTextColor = textLabel.color;
            defaultShadowTextColor = textShadowLabel.color;
            // Fade targets copy the start colors with alpha set to zero, so the lerp changes only
            // transparency.
            defaultTextColorFadeout = defaultTextColor;
            defaultShadowTextColorFadeout = defaultShadowTextColor;
            defaultTextColorFadeout.a = 0;
            defaultShadowTextColorFadeout.a = 0;

            textShadowRectTransform = textShadowLabel.rectTransform;
            defaultPosition = textShadowRectTransform.localPosition;
        }

        public void SetText(string text)
        {
            textLabel.text = text;
            textShadowLabel.text = text;
        }

        public void FloatAndFadeOut()
        {
            StartCoroutine(FloatAndFadeOutCoroutine());
        }

        private IEnumerator FloatAndFadeOutCoroutine()
        {
            float progress = 0;
            Vector3 startPosition = textShadowRectTransform.position;
            Vector3 endPosition = startPosition;
            // The target is 3 units above the start in world space.
            endPosition.y += 3;

            while (progress <= 1)
            {
                textLabel.color = Color.Lerp(defaultTextColor, defaultTextColorFadeout, progress);
                textShadowLabel.color = Color.Lerp(defaultShadowTextColor, defaultShadowTextColorFadeout, progress);
                textShadowRectTransform.position = Vector3.Lerp(startPosition, endPosition, progress);
                // Unscaled time keeps the fade running when the time scale is zero; at 0.4 per
                // second the animation lasts about 2.5 seconds.
                progress += Time.unscaledDeltaTime * 0.4f; //delta time * speed

                yield return null;
            }

            textShadowRectTransform.localPosition = defaultPosition;
            gameObject.Recycle();
        }
    }
}
