/*
 * A debug overlay that scores every enemy near the player for targeting and shows the numbers
 * above each one. Each frame it gathers enemy colliders within 200 units of the player and gives
 * each one a priority from its distance, its angle off the player's facing and, in auto mode,
 * whether an obstacle blocks it. Each target's angle, distance and priority appear in a floating
 * label, and the lowest-priority target's label turns red. Labels are pooled: targetTexts maps
 * each live target to its label, and labels of dead targets are hidden and pushed on a stack for
 * reuse.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class AimChecker : MonoBehaviour
    {   
        [SerializeField] private FloatingText floatingTextPrefab;
        [SerializeField] private bool isAutoSearch = false;
        
        private float autoSearchPriorityAngle;
        private float manualSearchPriorityAngle;

        private Player player;

        /// <summary>
        /// Pool of hidden labels; SetText pops from here before instantiating a new one.
        /// </summary>
        private System.Collections.Generic.Stack<FloatingText> floatingTexts = new System.Collections.Generic.Stack<FloatingText>(10);
        /// <summary>
        /// Each scored target keeps the same label across frames until it dies.
        /// </summary>
        private System.Collections.Generic.Dictionary<TargetBase, FloatingText> targetTexts = new System.Collections.Generic.Dictionary<TargetBase, FloatingText>(10);

        /// <summary>
        /// Shared hit buffer for OverlapSphereNonAlloc; hits beyond 20 colliders are not returned.
        /// </summary>
        private Collider[] cols = new Collider[20];

        private void Awake()
        {
            player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;

            // Reads private instance fields of the aim object by reflection; if no field of that
            // name exists, GetField returns null and Awake throws.
            autoSearchPriorityAngle = (float)player.Aim.GetType().GetField("autoSearchPriorityAngle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player.Aim);
            manualSearchPriorityAngle = (float)player.Aim.GetType().GetField("manualSearchPriorityAngle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player.Aim);
        }

        void Update()
        {
            if(SingletonMonoBehaviour<InputManager>.Inst.Interact.WasPressedThisFrame())
            {
                player.Aim.ResetTarget();
            }

            // Iterates a copied key list because removing entries while enumerating the
            // dictionary's own Keys would throw.
            foreach (var key in targetTexts.Keys.ToList())
            {
                if(key.IsDead())
                {
                    var ft = targetTexts[key];
                    ft.gameObject.SetActive(false);
                    floatingTexts.Push(ft);
                    targetTexts.Remove(key);
                }
            }

            Refresh();
        }


        private void Refresh()
        {
            var pos = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.GetXZPosition();
            float rad = 200f;

            // Cone width used for the three debug rays; GetPriority reads the matching field
            // itself.
            float briorityAngle = isAutoSearch ? autoSearchPriorityAngle : manualSearchPriorityAngle;

            TargetBase lastTarget = null; // 前回

            var dir = player.Direction;

            Debug.DrawRay(pos, dir * rad, Color.red);
            Debug.DrawRay(pos, Quaternion.AngleAxis(briorityAngle / 2, Vector3.up) * dir * rad, Color.red);
            Debug.DrawRay(pos, Quaternion.AngleAxis(-briorityAngle / 2, Vector3.up) * dir * rad, Color.red);

            int count = Physics.OverlapSphereNonAlloc(pos, rad, cols, LayerMasks.enemyMask);
            // Start value of the running minimum: an auto-mode target blocked by an obstacle gets
            // 1000000 added and so can never beat it.
            var max = 1000000f;
            TargetBase minTarget = null;
            for (int i = 0; i < count; i++)
            {
                var tmpTarget = cols[i].GetComponent<TargetBase>();
                
                if (!isAutoSearch && tmpTarget == lastTarget) continue;

                var priority = GetPriority(pos, dir, tmpTarget, isAutoSearch);

                // A strict comparison, so on a tie the collider found first is kept.
                if (max > priority)
                {
                    max = priority;
                    minTarget = tmpTarget;
                }
            }

            if (minTarget != null)
            {
                SetColor(minTarget);
            }
        }

        private float GetPriority(Vector3 basePos, Vector3 baseDir, TargetBase target, bool isAutoSearch)
        {
            // The offset is flattened to the XZ plane before measuring the angle against the
            // facing.
            var targetPos = (target.center.GetXZPosition() - basePos);
            var angle = Vector3.Angle(baseDir, targetPos);
            
            float distance;
            // Off-screen targets get a fixed distance of 100000, so they rank behind any on-screen
            // target inside the cone.
            if(!Utils.IsInsideCamera(target.center.position))
            {
                distance = 100000f;
            } 
            else
            {
                distance = Vector3.Distance(target.transform.GetXZPosition(), basePos);
            }

            var priority = distance;

            if(isAutoSearch)
            {
                // Outside half the cone, the distance is multiplied by the angle in degrees. For
                // example, with a 60° cone, a target 10 units away at 40° scores 400, but at 20°
                // it stays at 10.
                if (angle > autoSearchPriorityAngle / 2)
                {
                    priority *= angle;
                }


                // The sphere cast starts at the player's center, goes along the flattened offset
                // and reaches only as far as the computed distance.
                if (Physics.SphereCast(player.center.position, 0.1f, targetPos, out RaycastHit rh, distance, LayerMasks.obstableMask))
                {
                    priority += 1000000;
                }

            }
            else
            {
                if (angle > manualSearchPriorityAngle / 2)
                {
                    priority *= angle;
                }
            }

            // Every scored target has its label refreshed, which also registers it in targetTexts
            // for SetColor.
            SetText(target, angle, distance, priority);

            return priority;
        }

        private void SetText(TargetBase tmpTarget, float angle, float distance, float priority)
        {
            FloatingText ft;
            if (targetTexts.ContainsKey(tmpTarget))
            {
                ft = targetTexts[tmpTarget];
            }
            else
            {
                // New labels are parented under this object.
                ft = floatingTexts.Count > 0 ? floatingTexts.Pop() : Instantiate(floatingTextPrefab, transform);
            }

            SetFloatingText(ft, tmpTarget, angle, distance, priority);
        }

        private void SetFloatingText(FloatingText ft, TargetBase tb, float angle, float distance, float priority)
        {
            targetTexts[tb] = ft;

            ft.SetTarget(tb.transform);

            // Resets the colour to white each frame, so only the current winner stays red after
            // SetColor.
            ft.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
            ft.SetText(string.Format("{0} | {1} | {2}", (int)angle, (int)distance, (int)priority));
        }

        private void SetColor(TargetBase tb)
        {
            // Assumes GetPriority already put this target in targetTexts during the same Refresh.
            targetTexts[tb].GetComponentInChildren<TextMeshProUGUI>().color = Color.red;
        }
    }
}
