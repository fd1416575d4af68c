/*
 * A damage area whose uniform scale grows from zero at expandSpeed per second after it spawns; for
 * example, a speed of 4 gives a scale of about 2 after half a second.
 */
using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    public class ExpandWave : DamageArea
    {
        [SerializeField] private float expandSpeed = default;
        private float expand = default;

        protected override void OnSpawned(SpawnPool pool)
        {
            base.OnSpawned(pool);

            expand = 0;
            transform.SetLocalScale(expand, expand, expand);
        }

        protected override void Update()
        {
            base.Update();

            transform.SetLocalScale(expand, expand, expand);

            expand += expandSpeed * Time.deltaTime;
        }
    }
}
