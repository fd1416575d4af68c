/*
 * Spawns random PathMoveObject prefabs that travel along the WayPoints path. Awake places one at
 * each interior waypoint so the belt starts out filled. After that, Update spawns one at the path
 * start each time a random timer runs out. The spawner listens to KdSubject while enabled and
 * deactivates itself when the battle room ends.
 */
using UnityEngine;

namespace Alvimex
{
    public class BeltConveyorSpawner : MonoBehaviour, IObserver<SystemEventData>
    {
        [SerializeField]
        private PathMoveObject[] objects;
        [SerializeField]
        private float interval;
        [SerializeField]
        private float intevalRandomMulti;
        [SerializeField]
        private float speed;

        private float tmpTime;

        private Vector3[] path;

        private void Awake()
        {
            var w = GetComponent<WayPoints>();
            // The loop skips the first point and the last point. New spawns enter at index 0, and
            // the last point is the end of the path.
            path = w.points;
            //途中にもスポーンさせておく
            for (int i = 1; i < path.Length - 1; i++)
            {
                Spawn(i);
            }
        }
        void Update()
        {
            // tmpTime starts at 0, so the first Update spawns right away.
            tmpTime -= Time.deltaTime;
            if (tmpTime <= 0)
            {
                Spawn();
                // The next delay is drawn between interval / multi and interval * multi. With
                // interval 2 and multi 1.5, that is 1.33 to 3 seconds.
                tmpTime = Random.Range(interval / intevalRandomMulti, interval * intevalRandomMulti);
            }
        }

        private void Spawn(int index = 0)
        {
            var spawnObject = objects.PickRandom();
            var obj = Instantiate(spawnObject, transform.parent);
            obj.StartPath(path, index, speed);
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType == SystemEventTypes.BattleRoomEnd)
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void OnEnable()
        {
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }
    }
}
