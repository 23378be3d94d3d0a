/*
 * Holds one blast level's scene references: objects to scatter, crashed pieces, explosion point,
 * shadow plane and dynamite animator.
 */
using System;
using UnityEngine;

[Serializable]
public class BoomLevelsData
{
    public BoomObject[] boomObjects;
    public IBoomCrashedObjects[] crashedObjects;
    public Transform explosionTransform;
    public GameObject shadowPlaneGo;
    public Animator dynamiteAnimator;
}
