/*
 * Returns the direct children of a transform in sibling order; a transform with no children yields
 * an empty array.
 */
namespace Zaltanix.IdleMarket.Utils
{
    using UnityEngine;

    public static class TransformExtensions
    {
        public static Transform[] GetAllChildPoints(this Transform transform)
        {
            Transform[] points = new Transform[transform.childCount];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = transform.GetChild(i);
            }

            return points;
        }
    }
}
