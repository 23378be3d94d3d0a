/*
 * Serializable pairing of a transform with its list of rigidbodies.
 */
using System;
using UnityEngine;

[Serializable]
public class BoomObject
{
    public Transform transform;    
    public Rigidbody[] rigidbodys;
}
