/*
 * Slides the object in local space toward a fixed end position at a constant speed, and returns it
 * to its starting position when Move is called after the end has been reached.
 */
using System.Collections;
using UnityEngine;

public class CaterpillarMove : MonoBehaviour
{
    [SerializeField] Vector3 endPos;
    [SerializeField] float speed;

    private Vector3 startPos;

    private Transform thisTransform;

    private void Awake()
    {
        thisTransform = transform;
        startPos = thisTransform.localPosition;
    }

    public void Move()
    {
        if (thisTransform.localPosition == endPos)
        {
            thisTransform.localPosition = startPos;
        }

        StartCoroutine(Moving());
    }

    IEnumerator Moving()
    {
        // The loop never ends by itself; once endPos is reached it keeps the object there until
        // Stop or OnDisable ends it.
        while (true)
        {
            thisTransform.localPosition = Vector3.MoveTowards(thisTransform.localPosition, endPos, speed * Time.deltaTime);
            yield return null;
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
    }

    private void OnDisable()
    {
        Stop();
    }
}
