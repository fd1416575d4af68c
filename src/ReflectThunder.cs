using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class ReflectThunder : MonoBehaviour
    {
        [SerializeField] int lastLineCount;
        [SerializeField] float reflectDistance;
        [SerializeField] float reflectDistanceToPlayer;
        [SerializeField] float reflectStopDuration;
        [SerializeField] float reflectStopLastDuration;
        [SerializeField] float lastAngle;
        [SerializeField] float lineWidthMulti;
        [SerializeField] EffectDefine reflectThunderEffect;
        [SerializeField] EffectDefine reflectSecondEffect;
        [SerializeField] EffectDefine reflectLastEffect;
        [SerializeField] LineRenderer electLinePrefab;
        [SerializeField] LineRenderer bottomToStartLine;
        [SerializeField] Transform bottomPoint;
        [SerializeField] Transform startPoint;
        [SerializeField] Transform bulletPrefab;
        List<LineRenderer> lineRenderers;
        bool isCharging;
        Transform player;
        int shotPhase;
        WaitForSeconds waitSecond;
        WaitForSeconds waitLast;
        protected void Awake()
        {
            waitLast = new WaitForSeconds(reflectStopLastDuration);
            waitSecond = new WaitForSeconds(reflectStopDuration);
            
            // Index 0 is the start-to-first segment, index 1 is first-to-second, and indices 2 and
            // up are the fan.
            lineRenderers = new List<LineRenderer>(lastLineCount + 2);
            for (int i = 0; i < lastLineCount + 2; i++)
            {
                var line = Instantiate(electLinePrefab, transform);
                line.enabled = false;
                lineRenderers.Add(line);
            }
            bottomToStartLine.widthMultiplier = lineWidthMulti;
            // Only the two bounce segments and the charge line get the width multiplier; the fan
            // lines keep the prefab width.
            lineRenderers[0].widthMultiplier = lineWidthMulti;
            lineRenderers[1].widthMultiplier = lineWidthMulti;
            bottomToStartLine.enabled = false;
            // The player transform is cached once, so PlayingManager must already have a Player
            // when this Awake runs.
            player = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform;
        }
        public void Ready()
        {
            isCharging = true;
            bottomToStartLine.enabled = true;
            for (int i = 0; i < lineRenderers.Count; i++)
            {
                lineRenderers[i].enabled = true;
            }
            Vector3 pos1 = GetPos(startPoint.position, false);
            lineRenderers[0].SetPosition(0, startPoint.position);
            lineRenderers[0].SetPosition(1, pos1);

            lineRenderers[1].SetPosition(0, pos1);
            Vector3 pos2 = GetPos(pos1, true);
            lineRenderers[1].SetPosition(1, pos2);
            var playerDir = (player.GetXZPosition() - pos2).normalized;
            for (int i = 0; i < lastLineCount; i++)
            {
                // Spreads the fan evenly across lastAngle, centred on the player direction. For
                // example, lastAngle 60 with 4 lines gives -30, -10, 10 and 30 degrees.
                var dir = Quaternion.AngleAxis(-lastAngle / 2 + lastAngle / (lastLineCount - 1) * i, Vector3.up) * playerDir;
                var line = lineRenderers[i + 2];
                line.SetPosition(0, pos2);
                // The end point comes from Utils.GetBoundaryPoint, given the fan direction as a
                // signed angle from +X around the down axis and the fan's origin.
                line.SetPosition(1, Utils.GetBoundaryPoint(Vector3.SignedAngle(Vector3.right, dir, Vector3.down), pos2));
            }
            // Update runs once so the charge line is placed in the same frame as the other lines.
            Update();
        }
        /// <summary>
        /// Tries up to 20 random room positions and accepts the first one at least reflectDistance
        /// from prePos. If none is far enough, it keeps the last candidate it tried. For the last
        /// point, candidates within reflectDistanceToPlayer of the player are skipped entirely; if
        /// all 20 are skipped, Vector3.zero is returned.
        /// </summary>
        Vector3 GetPos(Vector3 prePos, bool isLast)
        {
            var pos = Vector3.zero;
            var random = 20;
            for (int i = 0; i < random; i++)
            {
                var next = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetRandomRoomPos();
                if (isLast && Vector3.Distance(next, player.position) < reflectDistanceToPlayer)
                {
                    continue;
                }
                pos = next;
                if (!(Vector3.Distance(next, prePos) < reflectDistance))
                {
                    break;
                }
            }
            return pos;
        }
        public void Shot()
        {
            isCharging = false;
            bottomToStartLine.enabled = false;
            reflectThunderEffect.Play();
            shotPhase = 0;
            SpawnBullet(lineRenderers[shotPhase].GetPosition(0), lineRenderers[shotPhase].GetPosition(1), lineRenderers[shotPhase]);
        }
        void SpawnBullet(Vector3 from, Vector3 to, LineRenderer line)
        {
            // The bullet spawns 0.2 units above its line start and faces the line end.
            var bulletObj = Pool.EnemyAttacks.Spawn(bulletPrefab, from + Vector3.up * 0.2f, Quaternion.LookRotation(to - from));
            var reflect = bulletObj.GetComponent<ThunderProjectile>();
            reflect.SetInfo(to, line, this);
            reflect.Shot(from);

        }
        /// <summary>
        /// Counts arrivals: the first arrival starts the second segment and the second starts the
        /// fan. Fan projectiles call back too, but they push shotPhase past 2, and those values do
        /// nothing.
        /// </summary>
        public void OnReachPoint()
        {
            shotPhase += 1;
            if (shotPhase == 1)
            {
                StartCoroutine(SecondShot(lineRenderers[shotPhase].GetPosition(0)));
            }
            else if (shotPhase == 2)
            {
                StartCoroutine(LastShot(lineRenderers[shotPhase].GetPosition(0)));
            }
        }
        IEnumerator SecondShot(Vector3 from)
        {
            reflectSecondEffect.Play(from, Vector3.forward);
            // The cached WaitForSeconds objects are reused on every shot, so their durations are
            // fixed at Awake.
            yield return waitSecond;
            SpawnBullet(lineRenderers[shotPhase].GetPosition(0), lineRenderers[shotPhase].GetPosition(1), lineRenderers[shotPhase]);

        }
        IEnumerator LastShot(Vector3 from)
        {
            reflectLastEffect.Play(from, Vector3.forward);

            yield return waitLast;
            // Every fan line fires in the same frame, each with its own projectile that shortens
            // its own line.
            for (int i = 0; i < lastLineCount; i++)
            {
                var line = lineRenderers[i + 2];
                SpawnBullet(line.GetPosition(0), line.GetPosition(1), line);
            }
        }
        private void Update()
        {
            if (isCharging)
            {
                bottomToStartLine.SetPosition(0, bottomPoint.position);
                bottomToStartLine.SetPosition(1, startPoint.position);
                lineRenderers[0].SetPosition(0, startPoint.position);
            }
        }
    }
}
