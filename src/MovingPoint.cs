/*
 * Caches the parts of one pooled floating score object: its transform, GameObject, the sprite
 * renderers on it and on its first child, and its Animator. PointsControl fills in the movement
 * data per spawn.
 */
using UnityEngine;

internal class MovingPoint
{
    public Transform transform;
    public Transform childTransform;
    public GameObject gameObject;
    public Vector3 startPosition;
    public Transform targetTransfrom;
    public SpriteRenderer pointSprite, typeSprite;
    public Animator animator;
    /// <summary>
    /// Set to -1 at spawn; the first frame of movement replaces it with Time.time, so the curve is
    /// sampled from zero.
    /// </summary>
    public float startTime;
    public int points;

    public MovingPoint(Transform tr)
    {
        transform = tr;
        gameObject = tr.gameObject;
        pointSprite = tr.GetComponent<SpriteRenderer>();
        // Needs at least one child; the type sprite is read from that first child.
        childTransform = transform.GetChild(0);
        typeSprite = childTransform.GetComponent<SpriteRenderer>();
        animator = tr.GetComponent<Animator>();
    }
}
