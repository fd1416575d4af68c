/*
 * Moves the object along a list of points at a fixed speed and destroys it after the last point.
 * StartPath must be called before the first Update.
 */
using UnityEngine;


namespace Alvimex
{
    /// <summary>
    /// パス通りに動き、ゴールしたら消滅
    /// </summary>
    public class PathMoveObject : MonoBehaviour
    {
        private Vector3[] path;
        private int nextIndex;
        private Vector3 dir;
        private float speed;

        public void StartPath(Vector3[] path, int startIndex, float speed)
        {
            this.path = path;
            this.speed = speed;

            // Starts at path[startIndex] and heads for the next point, so startIndex must be below
            // the last index.
            nextIndex = startIndex + 1;
            transform.position = path[startIndex];
        }

        private void Update()
        {
            dir = (path[nextIndex] - transform.position).normalized;
            transform.Translate(dir * speed * Time.deltaTime);

            if (IsReach())
            {
                transform.position = path[nextIndex];
                nextIndex++;

                if (nextIndex > path.Length - 1)
                {
                    Destroy(gameObject);
                    return;
                }
            }
        }

        private bool IsReach()
        {
            // A dot product of zero or less means the point was reached or passed this frame;
            // Update then snaps the object onto it.
            return Vector3.Dot(dir, path[nextIndex] - transform.position) <= 0;
        }
    }
}
