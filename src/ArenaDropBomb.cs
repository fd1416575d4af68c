/*
 * A bomb that drops at the point where the player is expected to be when it lands. It falls under
 * GravityScale, and its first collision starts a fuse. While the fuse runs, the sprite's emission
 * blinks faster and faster, and when the fuse reaches zero the bomb calls Kill. Melee hits knock
 * it away with an impulse. OnSpawned resets the state left from an earlier spawn, and
 * OnCollisionEnter arms the timers, so Update counts down only after the bomb is grounded.
 */
using UnityEngine;

namespace Alvimex
{
    public class ArenaDropBomb : TargetObject
    {
        [SerializeField]
        private float startY;
        [SerializeField]
        private float explosionDelay;
        [SerializeField]
        private float blinkTimeStart;
        [SerializeField]
        private float blinkTimeMinus;

        [SerializeField]
        private float hitForce;

        [SerializeField]
        private SpriteRenderer sr;
        [SerializeField, ColorUsage(false, true)]
        private Color blinkColor;

        private bool isGrounded;
        private bool isWhite;
        private float explosionTime;

        private float blinkTimeTmp;
        private float blinkTime;
        private GravityScale gs;
        private Rigidbody rb;

        protected override void Awake()
        {
            base.Awake();
            gs = GetComponent<GravityScale>();
            rb = GetComponent<Rigidbody>();
        }

        protected override void Update()
        {
            base.Update();
            // A dead bomb stops counting, so Kill is not called a second time.
            if (IsDead()) { return; }

            if (isGrounded)
            {
                explosionTime -= Time.deltaTime;

                blinkTimeTmp -= Time.deltaTime;
                if (blinkTimeTmp <= 0)
                {
                    // isWhite is true at grounding, so the first toggle after blinkTimeStart sets
                    // blinkColor, and the next toggle sets black.
                    sr.material.SetColor(Consts.emissionColorId, isWhite ? blinkColor : Color.black);
                    isWhite = !isWhite;
                    // Each toggle shortens the interval by blinkTimeMinus, clamped to 0.04–5
                    // seconds. With a start of 0.5 and a minus of 0.1, the intervals are 0.4, 0.3,
                    // 0.2, 0.1, then 0.04 from there on.
                    blinkTime = Mathf.Clamp(blinkTime - blinkTimeMinus, 0.04f, 5);
                    blinkTimeTmp = blinkTime;
                }

                if (explosionTime <= 0)
                {
                    Kill();
                }
            }
        }

        protected override void OnHit(HitInfo hitInfo)
        {
            base.OnHit(hitInfo);
            if (HasDamageSourceFlag(DamageSourceFlags.Melee))
            {
                // The impulse is pushed against the hit normal, so the bomb moves away from the
                // melee strike.
                rb.AddForce(-hitInfo.normal * hitForce, ForceMode.Impulse);
            }
        }

        protected override void OnSpawned(PathologicalGames.SpawnPool pool)
        {
            base.OnSpawned(pool);
            //プレイヤーに攻撃してくる爆弾
            //グラウンドプレイヤーと同じ地点に落とす
            float duration = Mathf.Sqrt(2 * startY / (-Physics.gravity.y * gs.gravityScale));
            // duration is the free-fall time from startY, sqrt(2h/g). With gravity.y of -10,
            // gravityScale 1 and startY 5, it is 1 second. The player's position is pushed forward
            // by their velocity over that time and then clamped inside the room.
            Vector3 spawnPos = SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPos(player.transform.position + player.GetVelocity() * duration);
            // OnSpawned receives a spawn pool, so a reused bomb may still hold velocity, grounded
            // state and emission color from its last life. These are cleared here.
            rb.velocity = Vector3.zero;
            spawnPos.y = startY;
            transform.position = spawnPos;
            isGrounded = false;
            sr.material.SetColor(Consts.emissionColorId, Color.black);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Only the first contact arms the fuse. Bounces and later contacts do not restart it.
            if (isGrounded) { return; }
            isGrounded = true;
            explosionTime = explosionDelay;
            isWhite = true;
            blinkTimeTmp = blinkTime = blinkTimeStart;
        }

        protected override bool IsEnableNoDamage()
        {
            return true;
        }
    }
}
