/*
 * Pools floating score sprites that are children of this object and moves them through three
 * lists. SpawnText takes one from freePoints into activePoints, sets its sprites, target and start
 * pose, starts its animation and applies the points at once. When the animation reports its end
 * through the finish event, the point moves to movingPoints. One shared coroutine then flies every
 * moving point along the curve to its mode's target, commits its points on arrival and returns it
 * to freePoints. Menu, mode switch and game over send everything back to the free list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EnumSpace;

public class PointsControl : MonoBehaviour
{
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Transform zenPointMovingTarget;
    [SerializeField] private Transform endlessPointMovingTarget;
    [SerializeField] private Transform treesPointMovingTarget;
    [SerializeField] private Transform targetPointMovingTarget;
    [SerializeField] private Transform racePointMovingTarget;
    [SerializeField] private Transform fightPointMovingTarget;
    [SerializeField] private Transform boomPointMovingTarget;

    [SerializeField] private Sprite[] pointsSprite;
    [SerializeField] private Sprite zenTurnSprite;
    [SerializeField] private Sprite zenThrustSprite;
    [SerializeField] private Sprite endlessThrustSprite;
    [SerializeField] private Sprite treesThrustSprite;
    [SerializeField] private Sprite targetThrustSprite;
    [SerializeField] private Sprite raceThrustSprite;

    private float curveLenght;
    private Coroutine moovingTextToTargetCoroutine;
    private GameManager gm;
    private Vector3 spawnScale;
    private Quaternion spawnRotation;
    /// <summary>
    /// A point is meant to sit in exactly one of these three lists; ResetPoints and the coroutine
    /// move points between them.
    /// </summary>
    private List<MovingPoint> freePoints = new List<MovingPoint>();
    private List<MovingPoint> activePoints = new List<MovingPoint>();
    private List<MovingPoint> movingPoints = new List<MovingPoint>();

    private void Awake()
    {
        EventManager.onFinishAnimation += SetAnimationFinishTransform;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onMenu += OnMenu;
        gm = ServiceProvider.GameManager;

        curveLenght = curve.keys[curve.length - 1].time;
        spawnRotation = Quaternion.identity;
        spawnScale = new Vector3(1, 1, 1);

        // Every child becomes a pooled point and starts hidden, so the child count caps how many
        // can show at once.
        foreach (Transform tr in transform)
        {
            MovingPoint mPoint = new MovingPoint(tr);
            freePoints.Add(mPoint);
            tr.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        EventManager.onFinishAnimation -= SetAnimationFinishTransform;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onMenu -= OnMenu;
    }

    private void OnMenu()
    {
        ResetPoints(true);
    }

    private void OnSwitchMode(GameMode mode)
    {
        ResetPoints(true);
    }
    private void OnGameOver(ref Collider col)
    {
        // In Boom mode, game over leaves the points running; they keep flying and are returned
        // normally.
        if (gm.GetGeneratorMode() == GameMode.Boom)
        {
            return;
        }

        foreach (var point in activePoints)
        {
            point.animator.SetTrigger("exit");
        }

        // The points are returned to the pool but left visible, so the "exit" animation triggered
        // above can play out.
        ResetPoints(false);
    }

    public void ResetPoints(bool disable = true)
    {
        if(moovingTextToTargetCoroutine != null)
        {
            StopCoroutine(moovingTextToTargetCoroutine);
            moovingTextToTargetCoroutine = null;
        }

        // Active and moving points are appended, not checked, so each point must be in only one
        // list for the pool to hold no duplicates.
        freePoints.AddRange(activePoints);
        freePoints.AddRange(movingPoints);

        activePoints.Clear();
        movingPoints.Clear();

        if (!disable) return;

        foreach (var point in freePoints)
        {
            point.gameObject.SetActive(false);
        }
    }

    public void SpawnText(Vector3 pivotPos, Vector3 centerPos, float angular, int points, PoinsType type, GameMode mode)
    {
        // When every point is in use, the spawn is dropped and these points are never passed to
        // ApplySinglePoint.
        if(freePoints.Count == 0)
        {
            return;
        }

        MovingPoint mPoint = freePoints[0];
        activePoints.Add(mPoint);
        freePoints.Remove(mPoint);

        Vector3 startPos;
        String triggerName;

        switch(type)
        {
            case PoinsType.Turn:
            startPos = centerPos;
            // A negative angular value picks "turnRight"; zero or positive picks "turnLeft".
            triggerName = angular < 0 ? "turnRight" : "turnLeft";
            break;

            case PoinsType.Thrust:
            startPos = pivotPos;
            triggerName = "thrust";
            break;

            default:
            startPos = Vector3.zero;
            triggerName = String.Empty;
            break;
        }

        mPoint.points = points;
        // The point value is used directly as an index, so it must lie from 0 to
        // pointsSprite.Length - 1.
        mPoint.pointSprite.sprite = pointsSprite[points];

        if (type == PoinsType.Thrust)
        {
            switch(mode)
            {
                case GameMode.Race:
                mPoint.typeSprite.sprite = raceThrustSprite;
                break;

                case GameMode.Endless:
                mPoint.typeSprite.sprite = endlessThrustSprite;
                break;

                case GameMode.Meditation:
                mPoint.typeSprite.sprite = zenThrustSprite;
                break;

                case GameMode.Trees:
                mPoint.typeSprite.sprite = treesThrustSprite;
                break;

                case GameMode.Target:
                mPoint.typeSprite.sprite = targetThrustSprite;
                break;

                case GameMode.Fight:
                mPoint.typeSprite.sprite = endlessThrustSprite;
                break;

                case GameMode.Boom:
                mPoint.typeSprite.sprite = zenThrustSprite;
                break;
            }

            mPoint.typeSprite.flipX = false;
        }
        else if(type == PoinsType.Turn)
        {
            // Only Meditation sets a turn sprite, so other modes keep whatever type sprite the
            // object had from before.
            if (mode == GameMode.Meditation)
            {
                mPoint.typeSprite.sprite = zenTurnSprite;
            }

            // Mirrors the type sprite for the same sign as the trigger: negative angular leaves it
            // unflipped, anything else flips it.
            mPoint.typeSprite.flipX = angular < 0 ? false : true;
        }


        switch(mode)
        {
            case GameMode.Race:
            mPoint.targetTransfrom = racePointMovingTarget;
            break;

            case GameMode.Endless:
            mPoint.targetTransfrom = endlessPointMovingTarget;
            break;

            case GameMode.Meditation:
            mPoint.targetTransfrom = zenPointMovingTarget;
            break;

            case GameMode.Trees:
            mPoint.targetTransfrom = treesPointMovingTarget;
            break;

            case GameMode.Target:
            mPoint.targetTransfrom = targetPointMovingTarget;
            break;

            case GameMode.Fight:
            mPoint.targetTransfrom = fightPointMovingTarget;
            break;

            case GameMode.Boom:
            mPoint.targetTransfrom = boomPointMovingTarget;
            break;
        }

        mPoint.transform.position = startPos;
        mPoint.transform.rotation = spawnRotation;
        mPoint.transform.localScale = spawnScale;

        mPoint.childTransform.rotation = spawnRotation;
        mPoint.childTransform.localScale = spawnScale;

        mPoint.startPosition = startPos;
        mPoint.pointSprite.color = Color.white;
        // Marks movement as not yet started; see the coroutine.
        mPoint.startTime = -1;
        mPoint.gameObject.SetActive(true);
        mPoint.animator.SetTrigger(triggerName);

        // The score is applied at spawn, while SetSinglePoint is called only when the point
        // reaches its target.
        gm.ApplySinglePoint(mPoint.points);
    }

    /// <summary>
    /// Called through the finish event with the transform whose animation ended. A transform that
    /// is not in activePoints is ignored, but the coroutine is still started if it is not running.
    /// </summary>
    public void SetAnimationFinishTransform(Transform tr)
    {
        foreach (var mPoint in activePoints)
        {
            if (mPoint.transform == tr)
            {
                // Changing the list inside foreach is allowed here only because the loop breaks at
                // once.
                activePoints.Remove(mPoint);
                movingPoints.Add(mPoint);

                mPoint.animator.SetTrigger("fade");

                break;
            }
        }

        // One coroutine serves all moving points; it clears this handle when the list empties.
        if(moovingTextToTargetCoroutine == null)
        {
            moovingTextToTargetCoroutine = StartCoroutine(MooveTextToTarget());
        }
    }

    private IEnumerator MooveTextToTarget()
    {
        // Exits once no points are left, which also happens on the first check if the finish event
        // matched nothing.
        while(movingPoints.Count != 0)
        {
            for (int i = 0; i < movingPoints.Count; i++)
            {
                var point = movingPoints[i];

                if (point.startTime < 0)
                {
                    point.startTime = Time.time;
                }

                // The curve is sampled at the seconds since this point started; its value 0 is the
                // start and 1 is the target, and values outside that overshoot because the lerp is
                // unclamped. Example: if the curve reads 0.5 at 0.25 s, the point is halfway at
                // that moment.
                point.transform.position = Vector3.LerpUnclamped(point.startPosition, point.targetTransfrom.position, curve.Evaluate(Time.time - point.startTime));

                // Arrival relies on Unity's approximate Vector3 equality, so the curve must settle
                // on 1 for a point ever to be returned.
                if (point.transform.position == point.targetTransfrom.position)
                {
                    point.gameObject.SetActive(false);
                    gm.SetSinglePoint(point.points);
                    // Removing at index i shifts the next point into i, and the loop then skips it
                    // for this frame; it moves on the next frame.
                    movingPoints.Remove(point);
                    freePoints.Add(point);
                }
            }

            yield return null;
        }

        // Cleared so the next finish event starts a new coroutine.
        moovingTextToTargetCoroutine = null;
    }
}
