/*
 * Groups the effect definitions for normal, platform and brake hits.
 */
namespace Alvimex
{
    [System.Serializable]
    public class HitEffectSet
    {
        public EffectDefine normalEffect;
        public EffectDefine platformEffect;
        public EffectDefine brakeEffect;
    }
}
