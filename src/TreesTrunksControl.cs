/*
 * Shakes the tree trunks near each thrust. NewThrust records the side that was hit by matching the
 * collider against leftColliders and keeps the collider's transform as the tree. Thrust then
 * collects that side's trunks whose world Y lies within offset of the thrust point and starts
 * Vibrate, putting back any earlier shake first. Vibrate moves each trunk by the curve value along
 * randomly signed axes and adds the same value to the tree's Euler angles for the curve's length.
 * Vibrate reads curTree, so onNewThrust must fire before a thrust that finds trunks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreesTrunksControl : MonoBehaviour
{
    public enum TrunksSide { Left, Right }

    [SerializeField] private Collider[] leftColliders;
    [SerializeField] private Transform[] leftTrunks;
    [SerializeField] private Transform[] rightTrunks;
    [SerializeField] private AnimationCurve curve;

    private Transform curTree;
    private Coroutine vibrateCoroutine;
    // The running shake's trunks and tree, and where it found them.
    private Transform[] shakenTrunks = new Transform[0];
    private Vector3[] curTrunksPos;
    private Transform shakenTree;
    private Vector3 curTreeEuler;
    /// <summary>
    /// Left by default until the first NewThrust sets it.
    /// </summary>
    private TrunksSide side;
    /// <summary>
    /// Time of the curve's last key; the shake runs until the elapsed time passes it.
    /// </summary>
    private float curveLenght;
    /// <summary>
    /// Half-height of the Y window: a trunk at y = 200 matches thrusts with 150 &lt; y &lt; 250,
    /// both borders excluded.
    /// </summary>
    private const float offset = 50f;

    private List<Transform> curTrunks = new List<Transform>();

    private void Awake()
    {
        // The curve needs at least one key.
        curveLenght = curve.keys[curve.length - 1].time;
    }

    private void OnEnable()
    {
        EventManager.onNewThrust += NewThrust;
        EventManager.onKnifeThrusted += Thrust;
    }

    private void OnDisable()
    {
        EventManager.onNewThrust -= NewThrust;
        EventManager.onKnifeThrusted -= Thrust;

        // A shake the disable cuts short puts its trunks and tree back too.
        if (vibrateCoroutine != null)
        {
            PutBack();
            vibrateCoroutine = null;
        }
    }

    private void Thrust(Vector3 pos, bool newThrust)
    {
        curTrunks.Clear();

        var trunks = side == TrunksSide.Left ? leftTrunks : rightTrunks;

        foreach (var trunk in trunks)
        {
            if ((trunk.position.y - offset < pos.y) && (trunk.position.y + offset > pos.y))
            {
                curTrunks.Add(trunk);
            }
        }

        // A new thrust cancels a running shake and puts back the trunks and the tree it moved, so
        // the next shake starts from their rest positions.
        if (vibrateCoroutine != null)
        {
            StopCoroutine(vibrateCoroutine);
            PutBack();
        }
        if (curTrunks.Count > 0) vibrateCoroutine = StartCoroutine(Vibrate());
    }

    private void NewThrust(ref Collider col, bool flag)
    {
        // Any collider not in leftColliders counts as the right side.
        side = TrunksSide.Right;

        foreach (var leftCol in leftColliders)
        {
            if (leftCol == col)
            {
                side = TrunksSide.Left;
                break;
            }
        }

        curTree = col.transform;
    }

    private IEnumerator Vibrate()
    {
        // Rest values are taken from the objects as they are now; Thrust has already put back the
        // previous shake, so these are true rest positions.
        curTrunksPos = new Vector3[curTrunks.Count];
        shakenTrunks = curTrunks.ToArray();
        shakenTree = curTree;
        curTreeEuler = curTree.eulerAngles;

        for (int i = 0; i < curTrunks.Count; ++i)
            curTrunksPos[i] = curTrunks[i].position;

        var startTime = Time.time;

        var signs = new Vector3[curTrunks.Count];

        for (int i = 0; i < curTrunks.Count; ++i)
        {
            // Random.Range(0, 2) on ints returns 0 or 1, so each axis sign is -1 or +1 with equal
            // chance, fixed for the whole shake.
            signs[i].x = Random.Range(0, 2) != 0 ? -1 : 1;
            signs[i].y = Random.Range(0, 2) != 0 ? -1 : 1;
            signs[i].z = Random.Range(0, 2) != 0 ? -1 : 1;
        }

        while (Time.time - startTime <= curveLenght)
        {
            var shake = curve.Evaluate(Time.time - startTime);

            for (int i = 0; i < curTrunks.Count; ++i)
            {
                // With shake 0.3 and signs (-1, 1, 1), a trunk resting at (10, 200, 5) moves to
                // (9.7, 200.3, 5.3).
                curTrunks[i].position = new Vector3(
                    curTrunksPos[i].x + shake * signs[i].x,
                    curTrunksPos[i].y + shake * signs[i].y,
                    curTrunksPos[i].z + shake * signs[i].z);
            }

            // The tree tilts by the same amount on all three axes.
            curTree.eulerAngles = new Vector3(curTreeEuler.x + shake, curTreeEuler.y + shake, curTreeEuler.z + shake);

            yield return null;
        }

        // The last evaluated frame can leave a small offset, so everything snaps back to its exact
        // rest values.
        PutBack();

        vibrateCoroutine = null;
    }

    /// <summary>
    /// Returns the trunks and the tree of the last shake to the places and angles it started from.
    /// </summary>
    private void PutBack()
    {
        // Index i of curTrunksPos matches shakenTrunks, since Vibrate filled both from curTrunks
        // in the same order.
        for (int i = 0; i < shakenTrunks.Length; ++i)
            shakenTrunks[i].position = curTrunksPos[i];

        shakenTree.eulerAngles = curTreeEuler;
    }
}
