using UnityEngine;

namespace Scripts.Utilities
{
    public static class ObjectPool
    {
        /// <summary>
        /// Gives the object back to the pool: it stays hidden until it is taken again.
        /// </summary>
        public static void Recycle(this GameObject obj)
        {
            obj.SetActive(false);
        }
    }
}
