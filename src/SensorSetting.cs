/*
 * Holds five independent bool switches for a sensor; because this is a struct, a default instance
 * has every switch set to false.
 */
namespace Alvimex
{
    /// <summary>
    /// A value type, so assigning it copies all five flags and changing the copy leaves the source
    /// unchanged.
    /// </summary>
    public struct SensorSetting
    {
        // true->距離を測る。
        public bool useDistance;

        // true->角度を測る。
        public bool useAngle;

        // true->符号付き角度を測る。
        public bool useSignedAngle;

        // true->自機を中心に、自分の足から見た対象物の相対位置の角度を取る。
        public bool useGroundAngle;

        // true->Raycastを飛ばす。
        public bool useRaycast;
    }
}
