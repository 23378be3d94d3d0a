/*
 * Keeps two marker transforms hovering above two player transforms, updating them every frame in
 * one coroutine. StartTracking shows the markers and restarts the loop; StopTracking ends it and
 * hides both markers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerTracker : MonoBehaviour
{
    [SerializeField] private Transform trackerOne;
    [SerializeField] private Transform trackerTwo;
    [SerializeField] private float offsetY;

    private Transform playerOne;
    private Transform playerTwo;
    private Coroutine trackingCoroutine;

    private float playerOneY;
    private float playerTwoY;

    public void StopTracking()
    {
        // Only the markers are hidden; the player references stay set.
        if (trackingCoroutine != null) StopCoroutine(trackingCoroutine);
        trackerOne.gameObject.SetActive(false);
        trackerTwo.gameObject.SetActive(false);
    }

    public void StartTracking(Transform p1, Transform p2)
    {
        playerOne = p1;
        playerTwo = p2;

        // The height of each player's renderer bounds is measured once here, so later size changes
        // are not followed. Example: a pivot at y 2 with bounds height 1.5 and offsetY 0.5 puts
        // the marker at y 4.
        playerOneY = playerOne.GetComponent<Renderer>().bounds.size.y;
        playerTwoY = playerTwo.GetComponent<Renderer>().bounds.size.y;

        trackerOne.gameObject.SetActive(true);
        trackerTwo.gameObject.SetActive(true);

        // Stops any earlier loop, so two coroutines never write the markers at once.
        if (trackingCoroutine != null) StopCoroutine(trackingCoroutine);
        trackingCoroutine = StartCoroutine(Tracking());
    }

    private IEnumerator Tracking()
    {
        // Runs until StopTracking, or until Unity stops the coroutine when this object is
        // disabled.
        do
        {
            trackerOne.position = new Vector3(playerOne.position.x, playerOne.position.y + playerOneY + offsetY, playerOne.position.z);
            trackerTwo.position = new Vector3(playerTwo.position.x, playerTwo.position.y + playerTwoY + offsetY, playerTwo.position.z);

            yield return null;
        }
        while (true);
    }
}
