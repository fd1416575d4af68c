/*
 * Lets an inherited damage area strike the same objects again by emptying the hit record each time
 * cooldown seconds of frame time pass; a cooldown of zero or less disables this reset.
 */
using UnityEngine;

namespace Alvimex
{
    public class ContinuousDamageArea : DamageArea
    {
        [SerializeField] [Header("ContinuousDamageArea")]
        protected float cooldown;

        float cooldownTmpTime;

        protected override void Update()
        {
            base.Update();

            if (cooldown <= 0f)
            {
                return;
            }

            cooldownTmpTime += Time.deltaTime;
            if (cooldownTmpTime >= cooldown)
            {
                hittedGameObjects.Clear();
                cooldownTmpTime = 0f;
            }
        }
    }
}
