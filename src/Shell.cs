/*
 * Pooled ejected shell casing. On spawn it resets its position and colour and schedules the fade
 * start. SetDirByPlayer or SetDir then launches it with velocity and random spin. Update lowers
 * the sprite's alpha after fadeoutStartTime seconds and despawns the shell at zero alpha.
 */
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public class Shell : MonoBehaviour
    {
        [SerializeField] private float speed;
        [SerializeField] private float torque;
        [SerializeField] private float upSpeed;
        [SerializeField] private float torqueRandom;
        [SerializeField] private SpriteRenderer sr;
        [SerializeField] private Rigidbody rigid;
        [SerializeField] private float fadeSpeed;
        [SerializeField] private SyncTransform syncTransform;
        
        [SerializeField] private float fadeoutStartTime = 2f;
        
        private float tmpTime;
        private Color c;
        private SpawnPool pool;

        /// <summary>
        /// limitS is −forward turned 60° about Y, about (−0.87, 0, −0.5). limitN is turned 90°,
        /// giving (−1, 0, 0). limitNUp tilts up 45° toward +Z, giving about (0, 0.71, 0.71).
        /// </summary>
        private static readonly Vector3 limitS = Quaternion.AngleAxis(60f, Vector3.up) * -Vector3.forward;
        private static readonly Vector3 limitN = Quaternion.AngleAxis(90f, Vector3.up) * -Vector3.forward;
        private static readonly Vector3 limitNUp = Quaternion.AngleAxis(45f, Vector3.right) * Vector3.up;

        protected void OnSpawned(SpawnPool pool)
        {
            this.pool = pool;
            rigid.transform.localPosition = Vector3.zero;
            syncTransform.Sync();
            // tmpTime holds the absolute time at which the fade begins, not a duration.
            tmpTime = Time.time + fadeoutStartTime;
            // c is the working colour that the fade lowers each frame.
            sr.color = c = Color.white;
        }

        public void SetDirByPlayer()
        {
            Vector3 dir = PlayingManager.Inst.Player.Aim.AimVector;
            Vector3 up = Vector3.up;
            // The angle from world forward picks the case: at 120° or more, or at 60° or less, a
            // fixed limit replaces the aim. Between those, the raw aim is used.
            float angle = Vector3.Angle(Vector3.forward, dir);
            if (angle >= 120f)
            {
                dir = limitS;
                // Flips x so that, after the negation at launch, the shell moves sideways opposite
                // the aim's x side. An aim with x > 0 gives a velocity x of about −0.87·speed.
                dir.x *= -Mathf.Sign(PlayingManager.Inst.Player.Aim.AimVector.x);
            }
            else if (angle <= 60f)
            {
                dir = limitN;
                dir.x *= -Mathf.Sign(PlayingManager.Inst.Player.Aim.AimVector.x);
                // Aiming forward also tilts the upward push 45° toward world forward.
                up = limitNUp;
            }
            
            rigid.velocity = -dir * speed + up * upSpeed;
            rigid.AddTorque(Vector3.forward * torque * Random.Range(-torqueRandom, torqueRandom));
        }
        
        public void SetDir(Vector3 dir)
        {
            rigid.velocity = dir * speed + Vector3.up * upSpeed;
            rigid.AddTorque(Vector3.forward * torque * Random.Range(-torqueRandom, torqueRandom));
        }

        private void Update()
        {
            // The fade starts only after tmpTime, and alpha drops fadeSpeed per second, so
            // fadeSpeed 2 clears it in 0.5 s.
            if (tmpTime < Time.time)
            {
                c.a -= Time.deltaTime * fadeSpeed;
                sr.color = c;
                if (c.a <= 0f)
                {
                    pool.Despawn(transform);
                }
            }
        }
    }
}
