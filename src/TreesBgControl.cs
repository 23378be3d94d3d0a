/*
 * Moves six background layers vertically for parallax. Each layer's height is the camera-tracking
 * value times that layer's ratio, so a layer with ratio 0.5 travels half as far as one with ratio
 * 1. OnEnable places the layers for the starting height from CameraControl. Move animates all six
 * from where they stand to the new target's heights, timed by the camera's move curve so they keep
 * step with the camera.
 */
using Scripts.Utilities;
using System.Collections;
using UnityEngine;
public class TreesBgControl : Singleton<TreesBgControl>
{
    [SerializeField]
    private Transform bg;
    [SerializeField]
    private float ratioBg;

    [SerializeField]
    private Transform trees;
    [SerializeField]
    private float ratioTrees;

    [SerializeField]
    private Transform backTrees;
    [SerializeField]
    private float ratioBackTrees;

    [SerializeField]
    private Transform hills;
    [SerializeField]
    private float ratioHills;

    [SerializeField]
    private Transform rocks;
    [SerializeField]
    private float ratioRocks;

    [SerializeField]
    private Transform sun;
    [SerializeField]
    private float ratioSun;

    private AnimationCurve curve;
    private float curveLenght;

    private float camY;

    private void Awake()
    {
        TreesBgControl treesBgControlInstance = TreesBgControl.Instance;
        CameraControl cameraControl = ServiceProvider.CameraControl;
        curve = cameraControl.GetMoveCurve();
        camY = cameraControl.GetTreesY();
        curveLenght = curve.keys[curve.length - 1].time;


    }

    private void OnEnable()
    {
        // Only Y is set, and X and Z keep their scene values; for example, camY 10 with ratioBg
        // 0.2 puts the background at Y 2.
        bg.position = new Vector3(bg.position.x, camY * ratioBg, bg.position.z);
        sun.position = new Vector3(sun.position.x, camY * ratioSun, sun.position.z);
        rocks.position = new Vector3(rocks.position.x, camY * ratioRocks, rocks.position.z);
        hills.position = new Vector3(hills.position.x, camY * ratioHills, hills.position.z);
        backTrees.position = new Vector3(backTrees.position.x, camY * ratioBackTrees, backTrees.position.z);
        trees.position = new Vector3(trees.position.x, camY * ratioTrees, trees.position.z);
    }

    public void Move(float target)
    {
        StartCoroutine(Parallax(target));
    }

    private IEnumerator Parallax(float target)
    {
        // Start heights are read when the coroutine begins, so the animation continues from the
        // layers' current positions.
        float treesStartY = trees.position.y;
        float backTreesStartY = backTrees.position.y;
        float hillsStartY = hills.position.y;
        float rocksStartY = rocks.position.y;
        float sunStartY = sun.position.y;
        float bgStartY = bg.position.y;

        // End heights follow the same target-times-ratio rule as OnEnable: target 40 with
        // ratioTrees 0.8 ends the trees at Y 32.
        float treesEndY = target * ratioTrees;
        float backTreesEndY = target * ratioBackTrees;
        float hillsEndY = target * ratioHills;
        float rocksEndY = target * ratioRocks;
        float sunEndY = target * ratioSun;
        float bgEndY = target * ratioBg;

        float starTime = Time.time;

        float lerpTarget;
        float currentYPos;

        while (Time.time - starTime <= curveLenght)
        {
            // One curve value drives every layer, so all six reach the same fraction of their
            // journey on the same frame. No assignment follows the loop, so the curve's late
            // values decide where the layers rest.
            lerpTarget = curve.Evaluate(Time.time - starTime);

            currentYPos = Mathf.Lerp(treesStartY, treesEndY, lerpTarget);
            trees.position = new Vector3(trees.position.x, currentYPos, trees.position.z);

            currentYPos = Mathf.Lerp(backTreesStartY, backTreesEndY, lerpTarget);
            backTrees.position = new Vector3(backTrees.position.x, currentYPos, backTrees.position.z);

            currentYPos = Mathf.Lerp(hillsStartY, hillsEndY, lerpTarget);
            hills.position = new Vector3(hills.position.x, currentYPos, hills.position.z);

            currentYPos = Mathf.Lerp(rocksStartY, rocksEndY, lerpTarget);
            rocks.position = new Vector3(rocks.position.x, currentYPos, rocks.position.z);

            currentYPos = Mathf.Lerp(sunStartY, sunEndY, lerpTarget);
            sun.position = new Vector3(sun.position.x, currentYPos, sun.position.z);

            currentYPos = Mathf.Lerp(bgStartY, bgEndY, lerpTarget);
            bg.position = new Vector3(bg.position.x, currentYPos, bg.position.z);

            yield return null;
        }
    }
}
