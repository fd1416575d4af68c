/*
 * Stateless helpers for gameplay code. They cover arc launch velocities, lead-target aim points,
 * camera-plane and viewport tests, random draws, time and text formatting, and conversions between
 * degrees and the Dir8, Dir4 and DirCross enums. Others clamp vectors or intersect lines with the
 * room boundary and the screen edge. The only static fields are three fixed viewport rectangles;
 * otherwise methods work from their arguments plus, for some, the camera, room, screen or Unity's
 * random generator.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Alvimex
{
    public static class Utils
    {
        // 必要な初速上下角度を求める
        public static Vector3 GetParabolaVelocityAngleFix(Vector3 from, Vector3 to, float degree, float gravity)
        {
            // Solves v0² = -g·d² / (2·cos²θ·(d·tanθ + h)) for a fixed elevation θ, so gravity is
            // expected to be negative, and h = from.y - to.y makes a lower target need less speed.
            var rad = degree * Mathf.Deg2Rad;
            //2次元上の距離
            var disDis = Vector2.Distance(new Vector2(from.x, from.z), new Vector2(to.x, to.z));
            //b地点とc地点での高低差
            var height = from.y - to.y;
            //初速を求める
            var v0 = Mathf.Sqrt((-gravity * Mathf.Pow(disDis, 2)) /
                                (2f * Mathf.Pow(Mathf.Cos(rad), 2) * (disDis * Mathf.Tan(rad) + height)));
            // NaN means no real speed reaches the target at this angle, for example when a target
            // high above makes d·tanθ + h negative; the caller then gets a zero vector.
            if (float.IsNaN(v0))
            {
                return Vector3.zero;
            }

            //求めた初速で射出する力ベクトルを
            var vv0 = v0 * new Vector3(to.x - from.x, disDis * Mathf.Tan(rad), to.z - from.z).normalized;
            return vv0;
        }

        // 必要な初速を求める
        public static Vector3 GetParabolaVelocitySpeedFix(Transform from, Vector3 to, float speed, float gravity)
        {
            // 原点→目標位置の距離
            var dist_x = Vector3.Distance(from.position, to);
            // initSpeed = 一定とした時の時間;
            var t = dist_x / speed;

            // 一定の速さで飛ばした時のY軸の移動距離
            var dist_y = Mathf.Abs(0.5f * gravity * t * t);
            // 移動距離を考慮した位置に仮のターゲットを作る
            var target2 = to + Vector3.up * dist_y;
            // 原点→ターゲットの距離
            var distToTarget = Vector3.Distance(from.position, target2);

            // 余弦定理で三角形を求める
            var cos = (Mathf.Pow(distToTarget, 2) + Mathf.Pow(dist_x, 2) - Mathf.Pow(dist_y, 2)) /
                      (2 * distToTarget * dist_x);
            // The law of cosines gives the angle between the straight line to the target and the
            // line to the raised aim point; it is negated because a positive turn about local
            // right pitches forward downward.
            var rad = -Mathf.Acos(cos);

            // The passed transform is changed: it is left facing the target and then pitched up by
            // that angle, and its forward becomes the launch direction.
            from.LookAt(to);

            from.Rotate(Vector3.right, rad * Mathf.Rad2Deg, Space.Self);

            // 射出ベクトル
            var distY = distToTarget / t;
            // Speed along the raised line over flight time t; example: distance 10 at speed 5
            // gives t = 2, and with gravity -9.8 the aim point sits 19.6 above the target.
            var vv0 = from.forward * distY;
            return vv0;
        }

        public static Vector3 GetLinePredictionPos(Vector3 shotPosition, Vector3 targetPos, Vector3 targetVelocity,
            float bulletSpeed)
        {
            Vector3 targetToPlayer = targetPos - shotPosition;

            // Flight time t solves |targetToPlayer + targetVelocity·t| = bulletSpeed·t, which
            // squares to a·t² + b·t + c = 0 with these coefficients.
            float a = Vector3.Dot(targetVelocity, targetVelocity) - (bulletSpeed * bulletSpeed);
            float b = 2 * Vector3.Dot(targetToPlayer, targetVelocity);
            float c = Vector3.Dot(targetToPlayer, targetToPlayer);

            float d = (b * b) - 4 * a * c;
            // No real root means the bullet can never meet the target, so it aims at the current
            // position.
            if (d < 0f)
            {
                return targetPos;
            }

            float sqrt = Mathf.Sqrt(d);
            float time1 = (-b + sqrt) / (2 * a);
            float time2 = (-b - sqrt) / (2 * a);

            // When both roots are positive the earlier meeting is used; otherwise the larger root
            // is the only one that can be positive.
            float time = time1 > 0 && time2 > 0 ? Mathf.Min(time1, time2) : Mathf.Max(time1, time2);
            // Negative times and times above 5 fall back to the current position.
            if ((time < 0f) || (5 < time))
            {
                return targetPos;
            }

            return targetPos + (targetVelocity * time);
        }

        /// <summary>
        /// Unit aim direction toward the predicted point; a predicted point lying on shotPosition
        /// gives a zero vector.
        /// </summary>
        public static Vector3 GetLinePredictionDir(Vector3 shotPosition, Vector3 targetPosition,
            Vector3 targetVelocity,
            float bulletSpeed)
        {
            return (GetLinePredictionPos(shotPosition, targetPosition, targetVelocity, bulletSpeed) - shotPosition)
                .normalized;
        }

        /// <summary>
        /// Smaller of two values that are not negative, or 0 when both are negative; example: (-1,
        /// 3) gives 3 and (2, 3) gives 2.
        /// </summary>
        private static float PlusMin(float a, float b)
        {
            if (a < 0 && b < 0)
            {
                return 0;
            }

            if (a < 0)
            {
                return b;
            }

            if (b < 0)
            {
                return a;
            }

            return a < b ? a : b;
        }

        // method of prediction coding during travel and guessing the future position and shooting
        // (low Accuracy and low CPU Costs)
        public static Vector3 GetPredictionPosLowCost(Vector3 shotPosition, Vector3 targetPosition,
            Vector3 targetVelocity, float bulletSpeed)
        {
            // calc time. (by dist)
            float time = Vector3.Distance(targetPosition, shotPosition) / bulletSpeed;

            // this positione is prediction position.
            return targetPosition + (targetVelocity * time);
        }

        // 指定したポジションをカメラ平面上の座標に変換
        public static Vector3 GetCameraPoint(this Vector3 pos, float plane)
        {
            Vector3 n = Vector3.up; // 法線
            Vector3 P0 = pos; // 平面上の任意の点
            Vector3 V = P0 - CameraManager.Inst.Camera.transform.position;

            float numer = Vector3.Dot(n, new Vector3(0, plane, 0));
            float denom = Vector3.Dot(n, P0);
            // Intersects the line from the camera through pos with the horizontal plane y = plane;
            // example: camera y 10, pos y 5 and plane 0 give s = (0 - 5) / (5 - 10) = 1, one more
            // camera-to-pos step beyond pos.
            float s = (numer - denom) / Vector3.Dot(n, V);

            Vector3 P = P0 + s * V;

            return P;
        }

        /// <summary>
        /// The full view, a view widened by 0.2 on every side and a view inset by 0.1 on every
        /// side, all in viewport units.
        /// </summary>
        private static Rect baseRect = new Rect(0f, 0f, 1f, 1f);
        private static Rect expandRect = new Rect(-0.2f, -0.2f, 1.4f, 1.4f);
        private static Rect shrinkRect = new Rect(0.1f, 0.1f, 0.8f, 0.8f);

        public static bool IsInsideCamera(Vector3 pos)
        {
            return IsInsideCamera(pos, baseRect);
        }

        public static bool IsInsideCamera(Vector3 pos, Rect rect)
        {
            // Viewport x and y run from 0 to 1 across the screen; Rect.Contains reads only x and
            // y, so depth is not tested.
            var viewPortPos = CameraManager.Inst.Camera.WorldToViewportPoint(pos);
            if (rect.Contains(viewPortPos))
            {
                return true;
            }

            return false;
        }

        public static bool IsInsideShrinkCamera(Vector3 pos)
        {
            return IsInsideCamera(pos, shrinkRect);
        }

        public static bool IsInsideExpandCamera(Vector3 pos)
        {
            return IsInsideCamera(pos, expandRect);
        }

        /// <summary>
        /// Random.Range(0, 100) yields 0 to 99, so percent 30 passes for 30 of the 100 values, and
        /// negative percents never pass.
        /// </summary>
        public static bool Lottery(int percent)
        {
            if (percent == 0)
            {
                return false;
            }

            if (percent >= 100)
            {
                return true;
            }

            return Random.Range(0, 100) < percent;
        }

        /// <summary>
        /// Per-mille version: Random.Range(0, 1000) yields 0 to 999, so 25 gives a 2.5 percent
        /// chance.
        /// </summary>
        public static bool Lottery1000(int percent)
        {
            if (percent == 0)
            {
                return false;
            }

            if (percent >= 1000)
            {
                return true;
            }

            return Random.Range(0, 1000) < percent;
        }

        /// <summary>
        /// Integer Range excludes its upper bound, so 0 and 1 come up equally often.
        /// </summary>
        public static bool Lottery01()
        {
            return Random.Range(0, 2) == 0;
        }

        public static int GetRandomDir()
        {
            if (Random.Range(0, 2) != 0)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// TextMeshPro rich-text tag for a named sprite; name is inserted as is, without escaping.
        /// </summary>
        public static string TMPSprite(string name)
        {
            return "<sprite name=\"" + name + "\">";
        }

        /// <summary>
        /// t is in milliseconds; example: 83456 gives 1:23.45, and under a minute the minutes are
        /// left out, so 5070 gives 05.07.
        /// </summary>
        public static string ToTimeString(int t)
        {
            var tt = t / 1000;
            var ms = t % 1000 / 10;

            int minutes = tt / 60;
            int seconds = tt % 60;

            string timerText = (minutes != 0 ? minutes + ":" : "") + seconds.ToString("00") + "." + ms.ToString("D2");

            return timerText;
        }

        /// <summary>
        /// Milliseconds as mm:ss, with hours prefixed only when present; example: 3725000 gives
        /// 1:02:05 and 65000 gives 01:05.
        /// </summary>
        public static string ToTotalPlayTimeString(int t)
        {
            var tt = t / 1000;
            int hours = tt / 3600;
            int minutes = tt % 3600 / 60;
            int seconds = tt % 60;

            string timerText = minutes.ToString("00") + ":" + seconds.ToString("00");
            if (hours > 0)
            {
                timerText = hours + ":" + timerText;
            }

            return timerText;
        }

        /// <summary>
        /// Degrees from north, positive toward E, split into 45-degree sectors centred on each
        /// direction; 22.5 falls to NE and -22.5 to NW, while anything past ±157.5, values outside
        /// -180 to 180 and NaN are all S.
        /// </summary>
        public static Dir8 GetDir8(float angle)
        {
            if (angle < 22.5f && angle > -22.5f)
            {
                return Dir8.N;
            }
            else if (angle >= 22.5f && angle < 67.5f)
            {
                return Dir8.NE;
            }
            else if (angle >= 67.5f && angle < 112.5f)
            {
                return Dir8.E;
            }
            else if (angle >= 112.5f && angle < 157.5f)
            {
                return Dir8.SE;
            }
            else if (angle >= 157.5f || angle <= -157.5f)
            {
                return Dir8.S;
            }
            else if (angle <= -22.5f && angle > -67.5f)
            {
                return Dir8.NW;
            }
            else if (angle <= -67.5f && angle > -112.5f)
            {
                return Dir8.W;
            }
            else if (angle <= -112.5f && angle > -157.5f)
            {
                return Dir8.SW;
            }

            return Dir8.S;
        }

        /// <summary>
        /// Centre angle of each GetDir8 sector; N and any value not listed give 0.
        /// </summary>
        public static int GetAngle(Dir8 d)
        {
            if (d == Dir8.E)
            {
                return 90;
            }
            else if (d == Dir8.SE)
            {
                return 135;
            }
            else if (d == Dir8.S)
            {
                return 180;
            }
            else if (d == Dir8.SW)
            {
                return -135;
            }
            else if (d == Dir8.W)
            {
                return -90;
            }
            else if (d == Dir8.NW)
            {
                return -45;
            }
            else if (d == Dir8.NE)
            {
                return 45;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 0 through 90 is NE, above 90 through 180 is SE, below 0 through -90 is NW and below -90
        /// through -180 is SW; anything else, such as 200, is SE.
        /// </summary>
        public static Dir4 GetDir4(float angle)
        {
            if (angle >= 0 && angle <= 90f)
            {
                return Dir4.NE;
            }
            else if (angle > 90 && angle <= 180)
            {
                return Dir4.SE;
            }
            else if (angle <= 0 && angle >= -90f)
            {
                return Dir4.NW;
            }
            else if (angle < -90 && angle >= -180)
            {
                return Dir4.SW;
            }

            return Dir4.SE;
        }

        /// <summary>
        /// -45 through 45 is N, above 45 through 135 is E, above 135 or at most -135 is S, and the
        /// rest, meaning -135 to -45 exclusive and NaN, is W.
        /// </summary>
        public static DirCross GetCross(float angle)
        {
            if (angle >= -45f && angle <= 45f)
            {
                return DirCross.N;
            }
            else if (angle > 45 && angle <= 135)
            {
                return DirCross.E;
            }
            else if (angle > 135 || angle <= -135)
            {
                return DirCross.S;
            }
            else
            {
                return DirCross.W;
            }
        }

        /// <summary>
        /// Any nonzero x decides E or W even when y is larger, so (1, 5) gives E; a zero vector
        /// gives S.
        /// </summary>
        public static Dir8 ConvertVector2ToDir8(Vector2 dir)
        {
            if (dir.x > 0)
            {
                return Dir8.E;
            }
            else if (dir.x < 0)
            {
                return Dir8.W;
            }
            else if (dir.y > 0)
            {
                return Dir8.N;
            }
            else if (dir.y < 0)
            {
                return Dir8.S;
            }

            return Dir8.S;
        }

        /// <summary>
        /// A random point in the unit disc, laid on the XZ plane with y at 0.
        /// </summary>
        public static Vector3 GetInsideUnitCircle()
        {
            var v =UnityEngine.Random.insideUnitCircle;
            return new Vector3(v.x,0,v.y);
        }

        /// <summary>
        /// Subtracting 0.01 keeps float noise just above a whole number from adding one; example:
        /// 3.004 gives 3 and 3.2 gives 4.
        /// </summary>
        public static int CeilToInt(float n)
        {
            return Mathf.CeilToInt(n - 0.01f);
        }

        /// <summary>
        /// Digits of the absolute value, capped at 3; example: -45 gives 2 and 1234 gives 3.
        /// </summary>
        public static int Get3Digit(int n)
        {
            n = Mathf.Abs(n);
            if (n >= 100)
            {
                return 3;
            }
            else
            {
                if (n >= 10)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        // 360度表現の角度を求める
        public static float Angle360(Vector3 from, Vector3 to, Vector3 right)
        {
            // Vector3.Angle stays within 0 to 180, so when to is more than 90 degrees from right
            // the result becomes 360 minus it; example: from forward, a vector pointing left gives
            // 270.
            float angle = Vector3.Angle(from, to);
            return (Vector3.Angle(right, to) > 90.0f) ? 360 - angle : angle;
        }

        /// <summary>
        /// Compares the headings of forward and of pos toward toPos, both 0 to 360 around y, and
        /// picks the shorter turn: 1 toward larger angles, -1 toward smaller. Example: headings 350
        /// and 10 differ by 340, so it returns 1 and turns through 360; equal headings also return
        /// 1.
        /// </summary>
        public static int CalcRotationDir(Vector3 forward, Vector3 pos, Vector3 toPos)
        {
            float angleA = Angle360(Vector3.forward, forward, Vector3.right);
            var b = toPos - pos;
            float angleB = Angle360(Vector3.forward, b, Vector3.right);
            int rotDirection = 1;
            if (angleB > angleA)
            {
                if (angleB - angleA > 180)
                {
                    rotDirection = -1;
                }
                else
                {
                    rotDirection = 1;
                }
            }

            if (angleB < angleA)
            {
                if (angleA - angleB > 180)
                {
                    rotDirection = 1;
                }
                else
                {
                    rotDirection = -1;
                }
            }

            return rotDirection;
        }

        public static Vector3 ClampAngle(Vector3 vector, Vector3 normal, float maxAngle, float magnitude = float.NaN)

        {
            // Beyond maxAngle, t = maxAngle / angle blends the vector toward the normal scaled by
            // magnitude·t; example: maxAngle 30 and angle 60 give t = 0.5, and a NaN magnitude
            // means the vector's own length is used.
            float angle = Vector3.Angle(normal, vector);
            if (angle > maxAngle)
            {
                if (float.IsNaN(magnitude))
                {
                    magnitude = vector.magnitude;
                }

                float t = maxAngle / angle;
                vector = Vector3.Lerp(normal.normalized * magnitude * t, vector, t);
            }

            return vector;
        }

        // 指定した角度だけベクトルをX軸よりに補正
        // xdirection : 右を正、左を負とする
        // 例）maxAngle:90 magnitude:1 の場合は　レバーをだと(1,0,0)になる
        // 例）maxAngle:45 magnitude:1 傾いていても、レバーを右に倒したら(0.9,1,0.3)になる
        public static Vector3 ClampVectorXDir(Vector3 vector, float maxAngle, int xDirection, float magnitude)
        {
            xDirection = Mathf.Clamp(xDirection, -1, 1);
            if (xDirection == 0)
            {
                xDirection = 1; //0で来たら、横右向きにして計算
            }

            // The angle is measured from the x axis using |x|, so left and right inputs give the
            // same angle and xDirection alone sets the side; y passes through unchanged.
            float angle = Mathf.Clamp(Mathf.Atan2(vector.z, Mathf.Abs(vector.x)) * Mathf.Rad2Deg, -maxAngle, maxAngle);
            Vector3 res = new Vector3(xDirection * Mathf.Cos(angle * Mathf.Deg2Rad) * magnitude, vector.y,
                Mathf.Sin(angle * Mathf.Deg2Rad) * magnitude);
            return res;
        }

        /// <summary>
        /// Rotates baseVector about z by angle clamped to minAngle..maxAngle; example: angle 100
        /// with maxAngle 90 rotates by 90.
        /// </summary>
        public static Vector2 ClampVector(Vector2 baseVector, float angle, float minAngle, float maxAngle)
        {
            float newAngle = Mathf.Clamp(angle, minAngle, maxAngle);

            return Quaternion.Euler(0, 0, newAngle) * baseVector;
        }

        //fromへのベクトルをYを強制的に0にすると、XZ平面上で、fromからtoへのベクトルが分かる
        public static Vector3 GetYZeroDir(Vector3 from, Vector3 to)
        {
            // A zero vector results when from and to differ only in y.
            var d = to - from;
            d.y = 0;
            return d.normalized;
        }

        /// <summary>
        /// Casts from origin at degree, measured from +x toward +z, and returns where the ray meets
        /// a width-by-height rectangle centred on x 0, z 0, sized from the room corners.
        /// </summary>
        public static Vector3 GetBoundaryPoint(float degree, Vector3 origin)
        {
            var rad = degree * Mathf.Deg2Rad;

            var width = PlayingManager.Inst.Room.maxCorner.x - PlayingManager.Inst.Room.minCorner.x;
            var height = PlayingManager.Inst.Room.maxCorner.z - PlayingManager.Inst.Room.minCorner.z;

            var cos = Mathf.Cos(rad);
            var sin = Mathf.Sin(rad);

            // Distance along the ray to the x edge it faces; a zero cosine means the ray runs
            // parallel to those edges. Example: width 20, origin x 0 and degree 0 give 10.
            float normalX = cos == 0 ? float.MaxValue :
                cos > 0 ? (width / 2 - origin.x) / cos : (-width / 2 - origin.x) / cos;
            float normalZ = sin == 0 ? float.MaxValue :
                sin > 0 ? (height / 2 - origin.z) / sin : (-height / 2 - origin.z) / sin;
            // The nearer edge is met first, so the shorter distance gives the boundary point.
            float normalLength = Mathf.Min(normalX, normalZ);

            return new Vector3(origin.x + cos * normalLength, origin.y, origin.z + sin * normalLength);
        }

        /// <summary>
        /// Zero counts as negative here, unlike Mathf.Sign, which returns 1 for 0.
        /// </summary>
        public static int Sign(float n)
        {
            return n > 0 ? 1 : -1;
        }

        /// <summary>
        /// Triangle ramp: 0 at t 0, 1 at t 0.5, back to 0 at t 1, and 0 outside that range; 0.25
        /// and 0.75 both give 0.5.
        /// </summary>
        public static float Lerp010(float t)
        {
            if (t < 0)
            {
                return 0;
            }
            else if (t > 1)
            {
                return 0;
            }
            else if (t < 0.5f)
            {
                return t / 0.5f;
            }
            else
            {
                return (1f - t) / 0.5f;
            }
        }

        /// <summary>
        /// Draws distinct weighted indexes until num have been picked or a draw lands on no index;
        /// the caller's weights array is changed, since each pick is zeroed and its weight removed
        /// from totalWeight so it cannot be drawn again.
        /// </summary>
        public static List<int> Lottery(int[] weights, int totalWeight, int num)
        {
            var indexes = new List<int>(num);
            var count = 0;
            bool isHit;
            do
            {
                float rng = UnityEngine.Random.value * totalWeight;
                int tmpWeight = 0;
                isHit = false;
                for (var i = 0; i < weights.Length; i++)
                {
                    tmpWeight += weights[i];
                    // Cumulative walk: with weights 2, 5, 3 and rng 4.1, the running sums 2 then 7
                    // make index 1 the first to exceed it.
                    if (tmpWeight > rng)
                    {
                        isHit = true;
                        indexes.Add(i);
                        count++;
                        totalWeight -= weights[i];
                        weights[i] = 0;
                        break;
                    }
                }
            } while (count != num && isHit == true);

            return indexes;
        }

        public static int CountChar(string str, char target)
        {
            var n = 0;
            foreach (var c in str)
            {
                if (c == target)
                {
                    n++;
                }
            }

            return n;
        }

        public static string ToPercentage(float num)
        {
            return "+" + Mathf.RoundToInt((num - 1) * 100) + "%";
        }

        //ランダムな順序の整数列をn個作る
        public static int[] MakeRandomIntArray(int n)
        {
            var x = new int[n];
            for (var i = 0; i < n; i++)
            {
                x[i] = i;
            }

            // Swaps each slot with one drawn from the whole array, so the result holds every value
            // from 0 to n-1 once, in random order.
            for (var i = 0; i < n; i++)
            {
                int r = UnityEngine.Random.Range(0, n);
                int t = x[i];
                x[i] = x[r];
                x[r] = t;
            }

            return x;
        }

        /// <summary>
        /// Clips the segment from from to to against the screen rectangle. Each ClipTest narrows
        /// the kept range tMin..tMax, and only when all four edges accept is to moved to from +
        /// direction·tMax. Example: from x 960 to x 2880 on a screen 1920 wide ends at x 1920; a
        /// segment that misses the screen returns to unchanged.
        /// </summary>
        public static Vector2 ClampPointToScreenEdge(Vector2 from, Vector2 to)
        {
            var sr = new Rect(0f, 0f, Screen.width, Screen.height);
            var resultTo = to;
            var direction = to - from;
            float tMin = 0.0f;
            float tMax = 1.0f;
            if (ClipTest(-direction.x, from.x - sr.xMin, ref tMin, ref tMax))
            {
                if (ClipTest(direction.x, sr.xMax - from.x, ref tMin, ref tMax))
                {
                    if (ClipTest(-direction.y, from.y - sr.yMin, ref tMin, ref tMax))
                    {
                        if (ClipTest(direction.y, sr.yMax - from.y, ref tMin, ref tMax))
                        {
                            resultTo = from + direction * tMax;
                        }
                    }
                }
            }

            return resultTo;
        }

        /// <summary>
        /// p is the rate at which the segment moves out past an edge and q the room left inside it.
        /// A zero p with a negative q means the segment runs parallel to the edge and lies outside
        /// it. A negative p raises tMin as an entry bound, a positive p lowers tMax as an exit
        /// bound, and bounds that cross reject the segment.
        /// </summary>
        private static bool ClipTest(float p, float q, ref float tMin, ref float tMax)
        {
            if (Mathf.Abs(p) < Mathf.Epsilon)
            {
                if (q < 0)
                {
                    return false;
                }
            }
            else
            {
                float t = q / p;
                if (p < 0)
                {
                    if (t > tMax)
                    {
                        return false;
                    }

                    if (t > tMin)
                    {
                        tMin = t;
                    }
                }
                else
                {
                    if (t < tMin)
                    {
                        return false;
                    }

                    if (t < tMax)
                    {
                        tMax = t;
                    }
                }
            }

            return true;
        }
    }
}
