/*
 * Defines plain serializable data holders for transform values. The first is a three-float vector
 * that converts implicitly to and from UnityEngine.Vector3. The second is an array wrapper of
 * position, rotation and name records.
 */
using UnityEngine;
using System;
namespace Assets.Scripts.Utilities
{
    [Serializable]
    public struct SerializableVector3
    {
        public SerializableVector3(float rX, float rY, float rZ)
        {
            x = rX;
            y = rY;
            z = rZ;
        }
        public float x;
        public float y;
        public float z;

        public override string ToString()
        {
            return String.Format("[{0}, {1}, {2}]", x, y, z);
        }

        public static implicit operator Vector3(SerializableVector3 rValue)
        {
            return new Vector3(rValue.x, rValue.y, rValue.z);
        }

        public static implicit operator SerializableVector3(Vector3 rValue)
        {
            // The conversions copy components one for one, so a round trip through this struct
            // keeps x, y and z unchanged.
            return new SerializableVector3(rValue.x, rValue.y, rValue.z);
        }
    }
}

[Serializable]
class AllTransformsParametrs
{
    [SerializeField] public TransformParametrs[] parametrs;
    public AllTransformsParametrs(int length)
    {
        // Every slot gets its own fresh record, so callers can write fields at once without null
        // checks; a length of 0 yields an empty array.
        parametrs = new TransformParametrs[length];
        for (int i = 0; i < parametrs.Length; i++)
        {
            parametrs[i] = new TransformParametrs();
        }
    }
}

[Serializable]
class TransformParametrs
{
    [SerializeField] public Vector3 position;
    [SerializeField] public Quaternion rotation;
    [SerializeField] public string name;
}
