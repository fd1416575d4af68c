/*
 * Central audio player. Two BGM channels crossfade through coroutines, a pool of twenty SE sources
 * plays throttled effects, and one extra source plays overlapping one-shots. Awake must run before
 * any play call, since it builds the preload lookup, takes the object's first two AudioSources as
 * BGM channels and adds the SE sources. PlaySE keeps recent start times per clip to cap and soften
 * repeats; PlayBGM fades out what plays and fades the new clip into a free or fading-out channel,
 * optionally resuming from a position saved by ReserveBGMTime.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
namespace Alvimex
{
    public class SoundManager : SingletonMonoBehaviour<SoundManager>, IObserver<SystemEventData>
    {
        public AudioMixerGroup seGroup;
        [SerializeField]
        private AudioMixer audioMixer;

        [SerializeField]
        private AudioClip[] preloadClips;

        /// <summary>
        /// Two channels let an outgoing and an incoming BGM overlap during a crossfade;
        /// GetBGMSource picks which one a new clip gets.
        /// </summary>
        private BGMSet[] bgmSets = { new BGMSet(), new BGMSet() };
        /// <summary>
        /// Sized by a constant declared further down, which C# allows for consts.
        /// </summary>
        private AudioSource[] seSources = new AudioSource[generateSeSourceNum];
        private AudioSource seOneShotSource;
        private Dictionary<string, AudioClip> preloadedClips;
        /// <summary>
        /// Per clip, true while a PlaySENotOverlap playback has not yet been cleared by its delayed
        /// callback.
        /// </summary>
        private Dictionary<AudioClip, bool> overlapClips = new Dictionary<AudioClip, bool>(1);

        private const float MUTE = -80;
        private const int maxPlaySEs = 4;
        /// <summary>
        /// Indexed by how many starts of the same clip are still counted, so its four entries line
        /// up with maxPlaySEs.
        /// </summary>
        private readonly float[] simulSEVolumeMultis = { 1f, 0.6f, 0.25f, 0.1f };
        /// <summary>
        /// Per clip, the Time.timeAsDouble of each recent start, oldest at the front.
        /// </summary>
        private Dictionary<AudioClip, Queue<double>> playingClips
            = new Dictionary<AudioClip, Queue<double>>(200);
        /// <summary>
        /// Saved playback positions per BGM clip, filled by ReserveBGMTime and used once by
        /// PlayBGM.
        /// </summary>
        private Dictionary<AudioClip, float> playingBGMTimes = new Dictionary<AudioClip, float>(3);
        /// <summary>
        /// A start older than 0.1 s stops counting toward the limit, and a new start within 0.017 s
        /// of the last one of the same clip is dropped.
        /// </summary>
        private const double dequeueSETime = 0.1;
        private const double skipSETime = 0.017;

        class BGMSet
        {
            public AudioSource source;
            public Coroutine coroutine;
            public FadeState state;
        }

        private enum FadeState { None, FadeOut, FadeIn }
        private const int generateSeSourceNum = 20;

        protected override void Awake()
        {
            base.Awake();
            preloadedClips = new Dictionary<string, AudioClip>(preloadClips.Length);
            foreach (var item in preloadClips)
            {
                // Keyed by asset name, so a later clip with the same name replaces an earlier one.
                preloadedClips[item.name] = item;
            }

            // Needs at least two AudioSources on the object before the SE sources are added; the
            // first two in component order become the BGM channels.
            var components = GetComponents<AudioSource>();
            bgmSets[0].source = components[0];
            bgmSets[1].source = components[1];

            for (int i = 0; i < seSources.Length; i++)
            {
                seSources[i] = gameObject.AddComponent<AudioSource>();
                seSources[i].outputAudioMixerGroup = seGroup;
            }

            seOneShotSource = gameObject.AddComponent<AudioSource>();
            seOneShotSource.outputAudioMixerGroup = seGroup;
        }

        void Start()
        {
            UpdateAudioMixerVolume();
        }

        /// <summary>
        /// Saved volumes are halved before conversion, so a saved 100 becomes 50 and maps to about
        /// -6 dB.
        /// </summary>
        public void UpdateAudioMixerVolume()
        {
            // max0db
            audioMixer.SetFloat("BGMVolume", LinearToDecibel(SaveManager.Inst.Global.volume.bgm / 2));
            audioMixer.SetFloat("SEVolume", LinearToDecibel(SaveManager.Inst.Global.volume.se / 2));
        }

        /// <summary>
        /// Treats the input as a percent: 100 gives 0 dB and 10 gives -20 dB, while 0 returns the
        /// -80 dB floor instead of the negative infinity Log10(0) would give.
        /// </summary>
        private float LinearToDecibel(float linear)
        {
            if (linear == 0)
            {
                return MUTE;
            }
            return 20 * Mathf.Log10(linear / 100);
        }

        /// <summary>
        /// Play OneShot
        /// disappear when duplicated ~ 
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="volume"></param>
        public void PlaySE(AudioClip clip, float volume = 1f, float pitch = 1f)
        {
            if (clip == null) { return; }

            // A clip's first use creates its queue, and queues are never removed, so the
            // dictionary grows with each distinct clip played.
            var playingCountPerClip = playingClips.ContainsKey(clip) ? playingClips[clip] : playingClips[clip] = new Queue<double>();

            // The queue stays in time order because each push uses the current time, so expired
            // starts are always at the front.
            while (playingCountPerClip.Count != 0 && Time.timeAsDouble - playingCountPerClip.Peek() > dequeueSETime)
            {
                playingCountPerClip.Dequeue();
            }
            var playingCount = playingCountPerClip.Count;
            // Four starts of one clip within the last 0.1 s block a fifth.
            if (playingCount >= maxPlaySEs)
            {
                return;
            }
            // Last() is LINQ over the queue and returns the newest start, so two requests within
            // about one frame collapse into one.
            if (playingCount > 0 && Time.timeAsDouble - playingCountPerClip.Last() <= skipSETime)
            {
                return;
            }
            var source = GetEmptySESource();
            if (source != null)
            {
                source.pitch = pitch;
                // Repeats get quieter: the second counted start plays at 0.6 of the volume, the
                // third at 0.25 and the fourth at 0.1.
                source.volume = volume * simulSEVolumeMultis[playingCount];
                source.clip = clip;
                source.Play();

                // Recorded only when a source was free, so a request dropped for lack of a source
                // does not count toward the cap.
                playingCountPerClip.Enqueue(Time.timeAsDouble);
            }
        }

        /// <summary>
        /// Skips all throttling, plays at pitch and volume 1, and takes over source 0 when every
        /// pooled source is busy.
        /// </summary>
        public void PlaySEForce(AudioClip clip)
        {
            if (clip == null) { return; }
            var source = GetEmptySESource();
            // 空きがなければ0を上書き
            if (source == null) 
            { 
                source = seSources[0];
                source.Stop();
            }
            source.pitch = 1f;
            source.volume = 1f;
            source.clip = clip;
            source.Play();
        }

        /// <summary>
        /// A source counts as free only when stopped with its position at zero; a paused source
        /// keeps a non-zero time and is skipped.
        /// </summary>
        AudioSource GetEmptySESource()
        {
            foreach (var s in seSources)
            {
                if (!s.isPlaying && s.time == 0f) { return s;}
            }
            return null;
        }

        /// <summary>
        /// Play OneShot　Force
        /// overlap when same SE 
        /// </summary>
        /// <param name="clip"></param>
        public void PlayOneShot(AudioClip clip)
        {
            // The dedicated source lets clips overlap, and Pause, UnPause and StopSE leave it
            // alone because they only touch the pool.
            if (clip == null) { return; };
            seOneShotSource.PlayOneShot(clip);
        }

        public void PlayPreloadSE(string seName)
        {
            // The indexer throws KeyNotFoundException for a name not in preloadClips.
            var clip = preloadedClips[seName];
            PlayOneShot(clip);
        }

        public void Pause()
        {
            foreach (var s in seSources)
            {
                s.Pause();
            }
        }

        public void UnPause()
        {
            foreach (var s in seSources)
            {
                s.UnPause();
            }
        }

        public void StopSE()
        {
            foreach (var s in seSources)
            {
                s.Stop();
            }
        }

        /// <summary>
        /// Play BGM
        /// waring two same clips are played and volume Fade
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="fadeTime"></param>
        /// <param name="volume"></param>
        public void PlayBGM(AudioClip clip, float fadeTime = 1f, float volume = 1f)
        {
            // A clip already playing and not fading out is left alone, so repeated calls do not
            // restart the music.
            if (clip == null || IsPlayingSameBGM(clip)) { return; }

            // Fading out first means a busy channel is in FadeOut by the time GetBGMSource looks
            // for one to reuse.
            FadeOutBGM(fadeTime);

            var index = GetBGMSource();
            if (index == -1) { return; };

            BGMSet set = bgmSets[index];
            set.source.clip = clip;
            // FadeBGM reads this as its fade-in target, so it must be set before the coroutine
            // starts.
            set.source.volume = volume;

            // UI切替時に音を途切れさせない
            if (playingBGMTimes.ContainsKey(clip))
            {
                // Resumes where ReserveBGMTime left the clip; the entry is removed, so the saved
                // position is used only once.
                set.source.time = playingBGMTimes[clip];
                playingBGMTimes.Remove(clip);
            }

            set.source.Play();
            set.coroutine = StartCoroutine(FadeBGM(set, fadeTime, FadeState.FadeIn));
        }

        /// <summary>
        /// Channels already fading out keep their own fade and duration; a fade-in is stopped, and
        /// the fade-out starts from the volume it had reached.
        /// </summary>
        public void FadeOutBGM(float time = 2f)
        {
            foreach (var set in bgmSets)
            {
                if (set.source.isPlaying && set.state != FadeState.FadeOut)
                {
                    // Finish FadeIn
                    if (set.state == FadeState.FadeIn)
                    {
                        this.StopCoroutineNullOK(set.coroutine);
                    }
                    set.coroutine = StartCoroutine(FadeBGM(set, time, FadeState.FadeOut));
                }
            }
        }

        public void StopBGM()
        {
            foreach (var set in bgmSets)
            {
                if (set.source.isPlaying)
                {
                    set.source.Stop();
                    set.source.clip = null;
                    set.state = FadeState.None;
                    this.StopCoroutineNullOK(set.coroutine);
                    set.coroutine = null;
                }
            }
        }

        /// <summary>
        /// Uses unscaled time, so fades continue while timeScale is 0; fading in to 0.8 over 1 s
        /// gives a volume of 0.4 after half a second, and Lerp clamps once time passes the
        /// duration.
        /// </summary>
        private IEnumerator FadeBGM(BGMSet set, float duration, FadeState state)
        {
            set.state = state;
            var start = state == FadeState.FadeIn ? 0f : set.source.volume;
            var end = state == FadeState.FadeIn ? set.source.volume : 0f;

            // A zero duration jumps to the end value without yielding, so the whole coroutine
            // finishes inside StartCoroutine.
            if (duration == 0f)
            {
                set.source.volume = end;
            }
            else
            {
                float time = 0f;
                while (time <= duration)
                {
                    time += Time.unscaledDeltaTime;
                    set.source.volume = Mathf.Lerp(start, end, time / duration);
                    yield return null;
                }
            }

            if (state == FadeState.FadeOut)
            {
                // Stopping and clearing the clip makes isPlaying false, which frees the channel
                // for GetBGMSource.
                set.source.Stop();
                set.source.clip = null;
            }
            set.state = FadeState.None;
            set.coroutine = null;
        }

        /// <summary>
        /// Returns the first idle channel, otherwise takes one that is fading out, and returns -1
        /// when neither exists.
        /// </summary>
        private int GetBGMSource()
        {
            for (int i = 0; i < bgmSets.Length; i++)
            {
                if (!bgmSets[i].source.isPlaying)
                {
                    return i;
                }
            }

            // 新規で再生していdrないBGMがなければ、今フェードしているものの中から空きを探す（フェードアウト中のものを探す）
            for (int i = 0; i < bgmSets.Length; i++)
            {
                if (bgmSets[i].state == FadeState.FadeOut)
                {
                    // The old fade must be stopped, or when it ended it would stop and clear the
                    // new clip placed on this channel.
                    this.StopCoroutineNullOK(bgmSets[i].coroutine);
                    bgmSets[i].coroutine = null;
                    return i;
                }
            }
            return -1;
        }

        private bool IsPlayingSameBGM(AudioClip bgm)
        {
            foreach (var set in bgmSets)
            {
                // Fading-out channels are ignored, so a clip on its way out can be requested
                // again.
                if (set.source.isPlaying && set.source.clip == bgm && set.state != FadeState.FadeOut)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the position of every playing channel, fading ones included, keyed by clip, so the
        /// same clip keeps one entry.
        /// </summary>
        public void ReserveBGMTime()
        {
            foreach (var set in bgmSets)
            {
                if (set.source.isPlaying)
                {
                    playingBGMTimes[set.source.clip] = set.source.time;
                }
            }
        }

        public void ClearBGMTimes()
        {
            playingBGMTimes.Clear();
        }

        public void PlaySENotOverlap(string clip)
        {
            // Throws KeyNotFoundException for a name not in preloadClips.
            PlaySENotOverlap(preloadedClips[clip]);
        }

        /// <summary>
        /// Plays through PlaySEForce and refuses the same clip until the delayed callback, set for
        /// clip.length, clears its flag; a 1.5 s clip cannot restart inside that wait even if its
        /// source stops sooner.
        /// </summary>
        public void PlaySENotOverlap(AudioClip clip)
        {
            if (!overlapClips.ContainsKey(clip))
            {
                overlapClips[clip] = false;
            }
            if (overlapClips[clip])
            {
                return;
            }
            overlapClips[clip] = true;
            PlaySEForce(clip);
            this.InvokeDelayRealTime(clip.length, () => overlapClips[clip] = false);
        }

        /// <summary>
        /// Only the pooled SE sources stop; BGM and the one-shot source keep playing.
        /// </summary>
        public void OnTrigger(SystemEventData eventData)
        {
            switch (eventData.eventType)
            {
                case SystemEventTypes.GameOver:
                case SystemEventTypes.MapJump:
                case SystemEventTypes.ToTitleFromPause:
                    StopSE();
                    break;
            }
        }

        protected virtual void OnEnable()
        {
            // Registration follows enable state, so a disabled manager does not receive system
            // events.
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }
    }


}
