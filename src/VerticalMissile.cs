/*
 * Enemy projectile that rises straight up to height, teleports above a point near the player's
 * predicted position, then falls onto it. CircleRegion marks the landing area: it starts at zero
 * scale and grows back to the scale it had at Shot during the fall. MaxDistanceFromPlayer sets the
 * random spread around the prediction.
 */
using UnityEngine;

namespace Alvimex
{
    public class VerticalMissile : EnemyProjectile
    {
        [SerializeField]
        private float height;
        [SerializeField]
        private float upTime;
        [SerializeField]
        private float downTime;

        [SerializeField]
        private float circleExpandTime;

        private float tmpTime;
        private Vector3 targetScale;
        private bool isTurned;

        public float MaxDistanceFromPlayer { get; set; }

        public override void Shot(Vector3 rayOffset)
        {
            base.Shot(rayOffset);
            // Rise speed is height / upTime; height 10 with upTime 0.5 gives 20 units per second.
            var heightVelocity = height / upTime;
            transform.forward = Vector3.up;
            Velocity = Vector3.up * heightVelocity;
            targetScale = CircleRegion.localScale;
            CircleRegion.localScale = Vector3.zero;
            tmpTime = 0f;
            isTurned = false;
        }

        protected override void Update()
        {
            if (!isDespawnCalled)
            {
                if (!isTurned && transform.position.y >= height)
                {
                    isTurned = true;
                    CircleRegion.transform.position = GetRandomPlayerPos();
                    transform.position = new Vector3(CircleRegion.position.x, transform.position.y, CircleRegion.position.z);
                    // Fall speed is the current y / downTime, so it reaches y = 0 in downTime
                    // seconds: y 10 with downTime 2 gives 5 units per second.
                    Velocity = -Vector3.up * transform.position.y / downTime;
                    prePosition = transform.position;
                }

                if (isTurned && Velocity.y < 0)
                {
                    tmpTime += Time.deltaTime;
                    // The fraction reaches 1 after circleExpandTime, and Lerp clamps it there.
                    CircleRegion.localScale = Vector3.Lerp(Vector3.zero, targetScale, tmpTime / circleExpandTime);
                }
            }

            base.Update();
        }

        private Vector3 GetRandomPlayerPos()
        {
            var player = PlayingManager.Inst.Player;
            // Predicts where the player will be after downTime at current velocity, adds a random
            // offset up to MaxDistanceFromPlayer, and clamps it into the room with a 0.5 margin.
            var predictPos = player.transform.position + player.GetVelocity() * downTime + Utils.GetInsideUnitCircle() * MaxDistanceFromPlayer;
            return PlayingManager.Inst.Room.ClampRoomPos(predictPos, 0.5f);
        }
    }
}
