/*
 * Runs the final boss portal's on/off visuals: the particle system, the light effects, the machine
 * and ground emission and fog colours, the circle sprite's alpha and the linked pillar. On and Off
 * fade these over portalFadeDuration, using coroutines for the material colours and a DOTween fade
 * for the circle. OffSoon applies the off state in one frame, and Cancel uses it to skip the
 * fades. The "on" colours are taken from the materials in Awake, so the materials must already
 * hold their lit values when the object wakes.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Alvimex{
    public class LastBossPortal : MonoBehaviour{
        [SerializeField] private SpriteRenderer lightGround = default;
        [SerializeField] private SpriteRenderer portalCircle = default;
        [SerializeField] private SpriteRenderer portalMachine = default;
        [SerializeField] private LastBossPortalPillar pillar = default;
        [SerializeField] private float portalFadeDuration = default;
        [SerializeField, ColorUsage(true,true)] private Color lightGroundOffColor = default;
        [SerializeField, ColorUsage(true,true)] private Color portalMachineOffColor = default;
        [SerializeField, ColorUsage(true,true)] private Color portalMachineOffFogColor = default;
        [SerializeField] private ParticleSystem particle = default;
        [SerializeField] private ParticleSystem[] portalFlares = default;
        [SerializeField] private LightEffect[] lightEffects = default;

        Color lightGroundColor;
        Color portalMachineColor;
        Color portalMachineFogColor;
        
        /// <summary>
        /// Caches the lit emission and fog colours as the fade targets for On. Reading material
        /// gives this renderer its own material instance, so later SetColor calls affect only this
        /// portal.
        /// </summary>
        void Awake(){
            lightGroundColor = lightGround.material.GetColor(Consts.emissionColorId);
            portalMachineColor = portalMachine.material.GetColor(Consts.emissionColorId);
            portalMachineFogColor = portalMachine.material.GetColor(Consts.fogColorId);
        }

        /// <summary>
        /// Switches everything off at once before stopping the fades, so a skip leaves no
        /// half-faded state.
        /// </summary>
        public void Cancel(){
            OffSoon();
            // Stops the fades started by On and Off.
            StopAllCoroutines();
            // Kills the circle's DOFade tween as well, so a fade that is still running cannot
            // raise the alpha again after OffSoon set the colour to clear.
            portalCircle.DOKill();
        }
        /// <summary>
        /// The instant values match the end points of the Off fades: black emission and the off fog
        /// colour for the machine, and the off colour for the ground.
        /// </summary>
        public void OffSoon(){
            particle.Stop();
            foreach(var e in lightEffects){
                e.ManualStart((int)LightState.State.offSoon,-1);
            }
            portalCircle.color = Color.clear;
            portalMachine.material.SetColor(Consts.emissionColorId,Color.black);
            portalMachine.material.SetColor(Consts.fogColorId,portalMachineOffFogColor);
            lightGround.material.SetColor(Consts.emissionColorId,lightGroundOffColor);
            
            pillar.ToggleSoon(false);
        }
        /// <summary>
        /// Each fade starts from whatever the material holds at that moment, so calling On after
        /// OffSoon fades up from the off colours.
        /// </summary>
        public void On(){
            particle.Play();
            foreach(var e in lightEffects){
                e.ManualStart((int)LightState.State.on,-1);
            }
            StartCoroutine(TogglePortalMachine(true,portalFadeDuration));
            TogglePortalCircle(true);
            StartCoroutine(ToggleLightGround(true,portalFadeDuration));

            pillar.Toggle(true,portalFadeDuration);
        }
        public void Off(){
            particle.Stop();
            // Speeds every flare's simulation up to three times normal while the portal powers
            // down.
            foreach(var p in portalFlares){
                var m = p.main;
                m.simulationSpeed = 3f;
            }
            foreach(var e in lightEffects){
                e.ManualStart((int)LightState.State.off,-1);
            }
            
            StartCoroutine(TogglePortalMachine(false,portalFadeDuration));
            TogglePortalCircle(false);
            StartCoroutine(ToggleLightGround(false,portalFadeDuration));

            pillar.Toggle(false,portalFadeDuration);
        }

        /// <summary>
        /// Progress is tmpTime/duration, and tmpTime grows before it is used. With duration 1 and
        /// frames of 0.3 s, t goes 0.3, 0.6, 0.9, 1.2. Color.Lerp clamps 1.2 to 1, so the last
        /// frame lands exactly on the target. When duration is 0 or less the loop never runs and
        /// the colours stay unchanged.
        /// </summary>
        IEnumerator TogglePortalMachine(bool toggle,float duration){
            var tmpColor = portalMachine.material.GetColor(Consts.emissionColorId);
            var tmpFog = portalMachine.material.GetColor(Consts.fogColorId);
            
            float tmpTime = 0;
            while(tmpTime < duration){
                tmpTime += Time.deltaTime;
                portalMachine.material.SetColor(Consts.emissionColorId,Color.Lerp(tmpColor,toggle? portalMachineColor : Color.black,tmpTime/duration));
                portalMachine.material.SetColor(Consts.fogColorId,Color.Lerp(tmpFog,toggle? portalMachineFogColor : portalMachineOffFogColor,tmpTime/duration));
                yield return null;
                // While TimeManager reports a zero time scale, the loop waits frame by frame
                // without advancing the fade.
                while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()){
                    yield return null;
                }
            }
        }
        IEnumerator ToggleLightGround(bool toggle,float duration){
            var tmpColor = lightGround.material.GetColor(Consts.emissionColorId);
            
            float tmpTime = 0;
            while(tmpTime < duration){
                tmpTime += Time.deltaTime;
                lightGround.material.SetColor(Consts.emissionColorId,Color.Lerp(tmpColor,toggle? lightGroundColor : lightGroundOffColor,tmpTime/duration));
                yield return null;
                while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()){
                    yield return null;
                }
            }
        }
        void TogglePortalCircle(bool toggle){
            // SetLink ties the tween to this GameObject, so DOTween kills it when the object is
            // destroyed.
            portalCircle.DOFade(toggle?1:0,portalFadeDuration).SetLink(gameObject);
        }
    }
}
