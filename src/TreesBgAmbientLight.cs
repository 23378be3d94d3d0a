/*
 * Tints the scene's ambient light by camera height. Awake reads the camera move curve, the base
 * height y0 and four colors. SetAmbient finds which band, (y0,y1], (y1,y2] or (y2,y3], holds the
 * target and blends that band's two colors by the target's position within it. Targets inside a
 * band fade to the result over the camera curve's duration, while targets outside every band snap
 * at once.
 */
using Scripts.Utilities;
using System.Collections;
using UnityEngine;
public class TreesBgAmbientLight : Singleton<TreesBgAmbientLight>
{
    [SerializeField]
    private float y1;
    [SerializeField]
    private float y2;
    [SerializeField]
    private float y3;

    private Color treesColor0;
    private Color treesColor1;
    private Color treesColor2;
    private Color treesColor3;

    private AnimationCurve curve;
    private float curveLenght;
    private float y0;

    private void Awake()
    {
        TreesBgAmbientLight treesBgAmbientLightInstance = TreesBgAmbientLight.Instance;
        CameraControl cameraControl = ServiceProvider.CameraControl;
        Generator generator = ServiceProvider.Generator;
        curve = cameraControl.GetMoveCurve();
        y0 = cameraControl.GetTreesY();

        curveLenght = curve.keys[curve.length - 1].time;

        generator.GetTreesColors(out treesColor0, out treesColor1, out treesColor2, out treesColor3);
    }

    public void SetAmbient(float target)
    {
        Color result = Color.white;

        if (target > y0 && target <= y1)
        {
            float diff = Mathf.InverseLerp(y0, y1, target);
            result = Color.Lerp(treesColor0, treesColor1, diff);
        }
        else if (target > y1 && target <= y2)
        {
            // Example: with y1 = 10 and y2 = 20, a target of 15 gives diff 0.5, halfway between
            // color1 and color2.
            float diff = Mathf.InverseLerp(y1, y2, target);
            result = Color.Lerp(treesColor1, treesColor2, diff);
        }
        else if (target > y2 && target <= y3)
        {
            float diff = Mathf.InverseLerp(y2, y3, target);
            result = Color.Lerp(treesColor2, treesColor3, diff);
        }
        else
        {
            if (target > y3)
            {
                RenderSettings.ambientLight = treesColor3;
                return;
            }

            // With ascending bands, only targets at or below y0 reach this point, and they take
            // the lowest color.
            if (target <= y3)
            {
                RenderSettings.ambientLight = treesColor0;
                return;
            }
        }

        StartCoroutine(Ambient(result));
    }

    private IEnumerator Ambient(Color target)
    {
        Color startColor = RenderSettings.ambientLight;
        Color endColor = target;

        float starTime = Time.time;

        float currentCurveVal;
        Color currentColor;

        while (Time.time - starTime <= curveLenght)
        {
            // The curve value is the blend factor: a value of 1 gives the target color, and
            // Color.Lerp clamps values outside 0..1.
            currentCurveVal = curve.Evaluate(Time.time - starTime);

            currentColor = Color.Lerp(startColor, endColor, currentCurveVal);

            RenderSettings.ambientLight = currentColor;

            yield return null;
        }
    }
}
