/*
 * Plays sound effects from Resources under Audios/SE on ten one-shot AudioSources and ten looping
 * AudioSources, all created as children in Awake. Clips are loaded on first use and cached by file
 * name, and StopAndUnloadAudioClip keeps only the preloaded ones. Loop channels are changed by the
 * FadeStopAndPlay coroutine, which sets clip and play state but changes loudness only through a
 * per-channel fade rate. Update multiplies that rate into each loop source's volume and sets every
 * pitch from Time.timeScale each frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TelvaBex
{
    public class SEPlayer : SingletonMonoBehaviour<SEPlayer>
    {
        //AudioClipの頭につける文字列
        static readonly string SEDir = "Audios/SE/";

        /// <summary>
        /// Named one-shot channels.
        /// </summary>
        public static class PlayId
        {
            public const int PLAY_ID_0 = 0;
        }

        /// <summary>
        /// Sound variations; each value is the one-shot channel it plays on.
        /// </summary>
        public enum Variation
        {
            Default
        }

        static readonly int ChannelNum = 10;
        static readonly int LoopChannelNum = 10;

        [SerializeField]
        private string[] preLoadClipFileName;

        AudioSource[] audioSources = new AudioSource[ChannelNum];
        AudioSource[] loopAudioSources = new AudioSource[LoopChannelNum];
        /// <summary>
        /// Per-loop-channel multiplier from 0 to 1, written by FadeStopAndPlay; Update turns it
        /// into volume as GetSEVolume() × rate, e.g. 0.8 × 0.5 = 0.4.
        /// </summary>
        float[] loopAudioVolumeFadeRate = new float[LoopChannelNum];

        Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Hash codes of loop AudioSources that have a fade coroutine running; a second fade
        /// request for the same source is dropped while one is active.
        /// </summary>
        HashSet<int> audioStopRequests = new HashSet<int>();

        private float seMasterVolume = 1f;
        private bool isMute = false;

        public float SEMasterVolume
        {
            get {return seMasterVolume;}
            set { if (seMasterVolume != value) {seMasterVolume = value;}}
        }

        public bool IsMute
        {
            get {return isMute;}
            set { if (isMute != value) {isMute = value;}}
        }

        StringBuilder stringBuilder = new StringBuilder();

        public void PlayOneShot(int channel, string fileName)
        {
            // LoadAudioClip finishes before returning, so a clip missing from Resources leaves no
            // cache entry and the lookup below throws KeyNotFoundException.
            LoadAudioClip(fileName);

            audioSources[channel].volume = GetSEVolume();
            audioSources[channel].loop = false;
            // Unlike PlayClipSetOneShot, this leaves the source's clip unchanged and can overlap
            // earlier sounds on the same channel.
            audioSources[channel].PlayOneShot(audioClips[fileName]);
        }

        public void PlayClipSetOneShot(int channel, string fileName)
        {
            LoadAudioClip(fileName);

            audioSources[channel].volume = GetSEVolume();
            audioSources[channel].loop = false;
            audioSources[channel].clip = audioClips[fileName];
            audioSources[channel].Play();
        }

        //即座に止める
        public void StopInstant(int channel)
        {
            audioSources[channel].Stop();
        }

        public void PlayLoop(int channel, string fileName, float fadeinDuration = 1f, float fadeoutDuration = 1f)
        {
            LoadAudioClip(fileName);
            // If a fade is already running on this loop channel, this request is dropped and the
            // new clip does not play.
            StartCoroutine(FadeStopAndPlay(fadeinDuration, fadeoutDuration, loopAudioSources[channel], audioClips[fileName], channel));
        }

        public void StopLoopPlay(int channel, float fadeoutDuration = 1f)
        {
            if(IsLoopPlaying(channel) == false)
            {
                return;
            }
            StartCoroutine(FadeStopAndPlay(0f, fadeoutDuration, loopAudioSources[channel], null, channel));
        }

#region SEPlayManager_Add

        public bool IsPlaying(int channel)
        {
            // A paused source keeps a non-zero time, so it still counts as playing.
            return audioSources[channel].isPlaying || audioSources[channel].time > 0;
        }

        public bool IsLoopPlaying(int channel)
        {
            return loopAudioSources[channel].isPlaying || loopAudioSources[channel].time > 0;
        }

        public bool LoadAudioClip(string fileName)
        {
            // SyncLoadAudioClip has no yield before Resources.Load, so StartCoroutine runs it to
            // completion right here and the check below already sees the loaded clip.
            StartCoroutine(SyncLoadAudioClip(fileName));
            if (audioClips.ContainsKey(fileName))
            {
                return true;
            }
            return false;
        }

        public void StopAndUnloadAudioClip()
        {
            // Running fades are ended first, so the stops below are not dropped as repeats.
            StopAllCoroutines();
            audioStopRequests.Clear();
            foreach (var audioSource in audioSources)
            {
                audioSource.clip = null;
            }
            for (int i = 0; i < loopAudioSources.Length; i++)
            {
                if (IsLoopPlaying(i))
                {
                    // With a zero fade-out the coroutine stops the source and ends within this
                    // call, before the clip is cleared below.
                    StopLoopPlay(i, 0f);
                }
                loopAudioSources[i].clip = null;
            }

            // The keys are copied to a list because entries are removed while iterating.
            foreach (var key in new List<string>(audioClips.Keys))
            {
                var isSkip = false;
                foreach (var preClip in this.preLoadClipFileName)
                {
                    if (key == preClip)
                    {
                        isSkip = true;
                        break;
                    }
                }
                if (isSkip)
                {
                    continue;
                }

                if (audioClips[key])
                {
                    audioClips[key].UnloadAudioData();
                    audioClips.Remove(key);
                }
            }

            audioStopRequests.Clear();
            Resources.UnloadUnusedAssets();
        }

        public void SetupParam()
        {
        }

#endregion
        #region
        private float GetSEVolume()
        {
            // Muting, or disabling SE in settings, silences every channel on the next Update
            // without changing seMasterVolume.
            if (isMute || !PandaInu.GameData.Instance.SettingData.EnableSE)
            {
                return 0f;
            }
            return seMasterVolume;
        }

        private void UpdateVolume()
        {
            for (int i = 0; i < ChannelNum; i++)
            {
                audioSources[i].volume = GetSEVolume();
            }
            for (int i = 0; i < LoopChannelNum; i++)
            {
                loopAudioSources[i].volume = GetSEVolume() * loopAudioVolumeFadeRate[i];
            }
        }

        private void UpdatePitch()    
        {
            for (int i = 0; i < ChannelNum; i++)
            {
                // Pitch follows the game speed, e.g. 0.5 at half speed; at timeScale 0 the pitch
                // is set to 1 rather than 0.
                audioSources[i].pitch = Time.timeScale > 0 ? Time.timeScale : 1;
            }
            for (int i = 0; i < LoopChannelNum; i++)
            {
                loopAudioSources[i].pitch = Time.timeScale > 0 ? Time.timeScale : 1;
            }
        }

        private IEnumerator FadeStopAndPlay(float fadeInDuration, float fadeOutDuration, AudioSource audioSource, AudioClip nextClip, int channel)
        {
            // The source's hash code is the key in audioStopRequests. Each normal exit below
            // removes it, but an exit through StopAllCoroutines does not, which is why
            // StopAndUnloadAudioClip clears the set.
            var hash = audioSource.GetHashCode();
            if (audioStopRequests.Contains(hash))
            {
                // 二重に呼ばれた
                yield break;
            }
            audioStopRequests.Add(hash);

            // 停止
            if (IsLoopPlaying(channel))
            {
                //ループサウンドのフェードアウト
                if(channel >= 0)
                {
                    float currentTime = 0;
                    var firstVol = loopAudioVolumeFadeRate[channel];
                    while (fadeOutDuration > currentTime)
                    {
                        // Time advances by Time.fixedDeltaTime per rendered frame, so a fade takes
                        // duration / fixedDeltaTime frames; e.g. 1 second at 0.02 takes 50 frames,
                        // whatever the frame rate.
                        currentTime += Time.fixedDeltaTime;
                        // Scales down from the rate at the start of the fade; e.g. starting at 1
                        // with a 1-second fade, the rate is 0.5 halfway through and clamps to 0 at
                        // the end.
                        loopAudioVolumeFadeRate[channel] = Mathf.Clamp01(firstVol * (fadeOutDuration - currentTime) / fadeOutDuration);
                        yield return null;
                    }
                }                
                audioSource.Stop();
            }

            if (nextClip == null)
            {
                audioStopRequests.Remove(hash);
                yield break;
            }

            // 再生
            audioSource.clip = nextClip;
            audioSource.loop = true;
            audioSource.Play();

            if(channel >= 0)
            {
                //ループサウンドのフェードイン
                float currentTime = 0;
                while (fadeInDuration > currentTime)
                {
                    currentTime += Time.fixedDeltaTime;
                    // Ramps up from near 0 to 1 whatever the rate was before; a zero duration
                    // skips the loop, and the line after it sets the rate to 1 at once.
                    loopAudioVolumeFadeRate[channel] = Mathf.Clamp01(currentTime / fadeInDuration);
                    yield return null;
                }
                loopAudioVolumeFadeRate[channel] = 1;
            }
            audioStopRequests.Remove(hash);
        }

        //指定したファイル名のAudioクリップを読み込んで連想配列に追加する
        private IEnumerator SyncLoadAudioClip(string fileName)
        {
            if(audioClips.ContainsKey(fileName))
            {
                yield break;
            }

            stringBuilder.Length = 0;
            // Builds e.g. Audios/SE/click for the file name click; the format specifier has no
            // effect on strings.
            stringBuilder.AppendFormat("{0:s}{1:s}", SEDir, fileName);
            var path = stringBuilder.ToString();

            // The cast throws if the asset at this path is not an AudioClip; a missing asset gives
            // null, and nothing is cached.
            var clip = (AudioClip)Resources.Load(path);

            if (clip != null)
            {
                audioClips.Add(fileName, clip);
            }
        }
#endregion
#region Mono

        protected override void Awake()
        {
            base.Awake();
            // Template object that each channel clones; it is destroyed right after the loops, so
            // only the twenty children remain.
            var gameObjectSoundManager = new GameObject("AudioSource", typeof(AudioSource));

            for (int i = 0; i < ChannelNum; i++)
            {
                var go = Object.Instantiate(gameObjectSoundManager, transform);
                audioSources[i] = go.GetComponent<AudioSource>();
                audioSources[i].volume = GetSEVolume();
                audioSources[i].loop = false;
            }

            for (int i = 0; i < LoopChannelNum; i++)
            {
                var go = Object.Instantiate(gameObjectSoundManager, transform);
                loopAudioSources[i] = go.GetComponent<AudioSource>();
                loopAudioSources[i].volume = GetSEVolume();
                loopAudioSources[i].loop = true;
                loopAudioVolumeFadeRate[i] = 1;
            }

            DestroyImmediate(gameObjectSoundManager);

            foreach (var clip in this.preLoadClipFileName)
            {
                LoadAudioClip(clip);
            }

            audioStopRequests.Clear();
        }

        void Start()
        {
        }
#endregion
        void Update() 
        {
            // Applied every frame, so fade rates, mute, settings and time scale take effect
            // without callers touching the sources.
            UpdateVolume();
            UpdatePitch();
        }
    }


}
