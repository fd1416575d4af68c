/*
 * Fires a ground beam that shows a warning line, then turns on collisions with the laser visual,
 * then turns collisions off again; it is resized on each Play to reach the room boundary along its
 * facing.
 */
using DG.Tweening;
using MyBox;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class GroundLaser : DamageArea
    {
        [Header("GroundLaser")]
        [SerializeField] private GameObject laser;
        [SerializeField] private GameObject line;

        public void Play()
        {
            // The boundary point comes from the facing's signed angle from world right around
            // Vector3.down, and Z scale is set to the distance to that point.
            var endpoint = Utils.GetBoundaryPoint(Vector3.SignedAngle(Vector3.right, transform.forward, Vector3.down),transform.position);
            transform.SetLocalScaleZ(Vector3.Distance(transform.position, endpoint));

            // The hit list is cleared so targets hit by a previous shot can be hit again.
            hittedGameObjects.Clear();
            rigidbody3d.detectCollisions = false;
            StartCoroutine(PlayDamageField());
        }

        protected override IEnumerator PlayDamageField()
        {
            line.SetActive(true);
            laser.SetActive(false);
            if (colOnDuration > 0)
                yield return new WaitForSeconds(colOnDuration);

            rigidbody3d.detectCollisions = true;
            line.SetActive(false);
            laser.SetActive(true);
            // offWait comes from DamageArea; the laser visual stays on after collisions end until
            // the object is deactivated.
            if(offWait != null)
            yield return offWait;
            
            rigidbody3d.detectCollisions = false;
        }
    }
}
