/*
 * Extension helpers for the direction enums. They fold west-side directions onto their east-side
 * mirror, classify a direction as north-facing, and convert one to a cross vector. The
 * FastToString overloads use a switch instead of Enum.ToString, and each returns null for a value
 * outside its listed cases.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 八方向　カメラが見ている方向・カメラの矢印と同じ方向　
    /// </summary>
    internal static class DirEnumEx
    {
        /// <summary>
        /// Mirrors west-side values across the north-south axis: SW→SE, W→E, NW→NE. The eight named
        /// values therefore come back as N, NE, E, SE or S.
        /// </summary>
        public static Dir8 Normalize(this Dir8 d)
        {
            if (d == Dir8.SW)
            {
                return Dir8.SE;
            }

            if (d == Dir8.W)
            {
                return Dir8.E;
            }

            if (d == Dir8.NW)
            {
                return Dir8.NE;
            }
            
            return d;
        }

        
        /// <summary>
        /// カメラの矢印と同じどっち方向？
        /// </summary>
        public static bool IsNType(this Dir8 d)
        {
            // True for the three north-side values, so diagonals count with north.
            return d == Dir8.N || d == Dir8.NE || d == Dir8.NW;
        }
        
        /// <summary>
        /// Snaps to one of four axis vectors, with north and south taking the diagonals: NE and NW
        /// give forward, SE and SW give back.
        /// </summary>
        public static Vector3 ToCrossVector3(this Dir8 d)
        {
            if (d == Dir8.N || d == Dir8.NE || d == Dir8.NW)
            {
                return Vector3.forward;
            }
            
            if (d == Dir8.S || d == Dir8.SE || d == Dir8.SW)
            {
                return -Vector3.forward;
            }
            
            if (d == Dir8.E)
            {
                return Vector3.right;
            }
            
            if (d == Dir8.W)
            {
                return -Vector3.right;
            }
            
            //ここには来ない
            return Vector3.zero;
        }

        /// <summary>
        /// The same mirroring for the four diagonals: SW→SE and NW→NE, so only NE or SE remain.
        /// </summary>
        public static Dir4 Normalize(this Dir4 d)
        {
            if (d == Dir4.SW)
            {
                return Dir4.SE;
            }
            if (d == Dir4.NW)
            {
                return Dir4.NE;
            }
            
            return d;
        }
        
        /// <summary>
        /// Returns string literals from a switch, so no new string is allocated per call as
        /// Enum.ToString would do.
        /// </summary>
        public static string FastToString(this Dir8 d)
        {
            return d switch
            {
                Dir8.N => "N",
                Dir8.NE => "NE",
                Dir8.E => "E",
                Dir8.SE => "SE",
                Dir8.S => "S",
                Dir8.SW => "SW",
                Dir8.W => "W",
                Dir8.NW => "NW",
                _ => null
            };
        }
        
        
        public static string FastToString(this Dir4 d)
        {
            return d switch
            {
                Dir4.NE => "NE",
                Dir4.SE => "SE",
                Dir4.NW => "NW",
                Dir4.SW => "SW",
                _ => null
            };
        }
        
        public static string FastToString(this DirCross d)
        {
            return d switch
            {
                DirCross.N => "N",
                DirCross.E => "E",
                DirCross.W => "W",
                DirCross.S => "S",
                _ => null
            };
        }

    }
}
