/*
 * Plays background music on two AudioSource channels, so a new track can fade in while the
 * previous one fades out. Play loads the clip from Resources without blocking and caches it in
 * audioClips. It puts the clip on the channel named by nextChannel, starts a delayed fade-in
 * there, fades out the other channel, then toggles nextChannel. Fade coroutines only write
 * per-channel fade rates; Update multiplies each rate by the master volume (zero when muted or
 * when BGM is disabled in settings) and sets pitch from Time.timeScale. Awake must run first,
 * because it creates both AudioSources that every other method reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TelvaBex.PandaInu;

namespace TelvaBex
{

public class BGMPlayer : SingletonMonoBehaviour<BGMPlayer>
{
    // ========================================
    // 定数定義
    // ========================================
    static readonly string BGMDir      = "Audios/BGM/";
    /// <summary>
    /// Play and Stop switch between channel indices with 1 - n, so the channel logic depends on
    /// exactly two channels.
    /// </summary>
    static readonly int    ChannelNum  = 2;

    // ========================================
    // 変数定義
    // ========================================
    private AudioSource[] audioSources = new AudioSource[ChannelNum];
    /// <summary>
    /// Per-channel fade multiplier in 0..1, written by Fadein and Fadeout and turned into
    /// AudioSource.volume by UpdateVolume on each frame.
    /// </summary>
    private float[] audioVolumeFadeRate = new float[ChannelNum];
    
    /// <summary>
    /// Clips named here are loaded in Awake and are always kept by UnloadUnusedAudioClip.
    /// </summary>
    [SerializeField]
    private string[] preLoadClipFileName;

    /// <summary>
    /// Cache of loaded clips by file name, filled by AsyncLoadAudioClip; an entry stays until
    /// UnloadUnusedAudioClip removes it.
    /// </summary>
    private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

    /// @brief 次の操作を割り当てるべきのチャンネル
    private int nextChannel = 0;

    /// <summary>
    /// Name passed to the last Play that started a load, or empty after Stop; Play ignores a
    /// request for this same name.
    /// </summary>
    private string currentClipName = string.Empty;

    private float masterVolume = 1;

    private Coroutine fadeInCoroutine;

    private Coroutine loadAndPlayCoroutine;
    
    private Coroutine fadeOutCoroutine;
    
    private bool isMute = false;

    private StringBuilder stringBuilder = new StringBuilder();

    public float MasterVolume
    {
        get { return masterVolume; }
        // A change takes effect on the next Update, when UpdateVolume rescales both channels.
        set { if (masterVolume != value) { masterVolume = value; } }
    }

    public bool IsMute
    {
        get { return isMute; }
        set { if (isMute != value) { isMute = value; } }
    }

    public string CurrentClipName
    {
        get { return currentClipName; }
    }

    /// <summary>
    /// Resets the toggle so the next Play puts its track on channel 0.
    /// </summary>
    public void SetupParam()
    {
        nextChannel = 0;
    }

    public void Play(
        string fileName,
        float fadeinDuration  = 1,
        float fadeoutDuration = 1,
        float fadeinDelay     = 1,
        bool  isLoop          = true)
    {
        if(currentClipName == fileName) return;

        // nextChannel holds the channel to reuse, so the other channel carries the current track;
        // e.g. with nextChannel 0, the track on channel 1 fades out and the new one goes to
        // channel 0.
        int prevChannel = 1 - nextChannel;
        if(audioSources[prevChannel] != null && audioSources[prevChannel].isPlaying)
        {
            // A fade-out still running from the previous switch is on nextChannel, the channel
            // about to be reused, so that channel is cut off at once before the new fade-out
            // starts.
            if(fadeOutCoroutine != null)
            {
                // Currentがフェードアウトしている場合
                audioSources[nextChannel].Stop();
                StopCoroutine(fadeOutCoroutine);
                fadeOutCoroutine = null;
            }
            fadeOutCoroutine = StartCoroutine(Fadeout(fadeoutDuration, prevChannel));
        }
        else
        {
            // フェードイン待ちを不要にする
            fadeinDelay = 0.0f;
        }

        int currentChannel = nextChannel;
        // If the target channel is still sounding, the new track is not started, and neither the
        // toggle nor currentClipName changes.
        if(audioSources[currentChannel].isPlaying) { return; }
        // Loading and fade-in run over later frames; the toggle and name below are updated now,
        // before the clip is audible.
        loadAndPlayCoroutine = StartCoroutine(AsyncLoadAndPlayAudio(fileName, fadeinDuration, fadeinDelay, currentChannel, isLoop));

        nextChannel = 1 - nextChannel; // トグル
        currentClipName = fileName;
    }

    public void Stop(float fadeoutDuration = 1)
    {
        // A track still loading or waiting out its fade-in delay never starts.
        if (loadAndPlayCoroutine != null)
        {
            StopCoroutine(loadAndPlayCoroutine);
            loadAndPlayCoroutine = null;
        }
        if (fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine);
            fadeInCoroutine = null;
        }
        int prevChannel = 1 - nextChannel;
        if (audioSources[prevChannel].isPlaying)
        {
            if (fadeOutCoroutine != null)
            {
                // Currentがフェードアウトしている場合
                audioSources[nextChannel].Stop();
                StopCoroutine(fadeOutCoroutine);
                fadeOutCoroutine = null;
            }
            fadeOutCoroutine = StartCoroutine(Fadeout(fadeoutDuration, prevChannel));
        }
        // Clearing the name lets a later Play of the same track pass the check at the top of Play.
        currentClipName = string.Empty;
    }

    public bool IsPlaying()
    {
        // After Play toggles nextChannel, 1 - nextChannel is the channel given the newest track;
        // it reports false until Fadein's delay has passed and the source was started.
        int prevChannel = 1 - nextChannel;
        return audioSources[prevChannel].isPlaying;
    }

    public bool IsLoopPlaying()
    {
        int prevChannel = 1 - nextChannel;
        return audioSources[prevChannel].loop;
    }

    public bool IsLoadedAudioClip(string fileName)
    {
        return audioClips.ContainsKey(fileName);
    }

    public void LoadAudioClip(string fileName)
    {
        StartCoroutine(AsyncLoadAudioClip(fileName));
    }

    private float GetVolume()
    {
        // Reads the BGM setting from GameData on each call, so switching it silences both channels
        // on the next Update without touching the fade state.
        if(isMute || !GameData.Instance.SettingData.EnableBGM) return 0;
        return MasterVolume;
    }

    private void UpdateVolume()
    {
        for (int i = 0; i < ChannelNum; i++)
        {
            audioSources[i].volume = audioVolumeFadeRate[i] * GetVolume();
        }
    }

    private void UpdatePitch()
    {
        for(int i = 0; i < ChannelNum; i++)
        {
            // At timeScale 0 the pitch falls back to 1, so paused music keeps its normal speed;
            // e.g. timeScale 0.5 plays at half speed and pitch.
            audioSources[i].pitch = Time.timeScale > 0 ? Time.timeScale : 1f;
        }
    }

    /// <summary>
    /// Scales the channel's fade rate linearly from its current value down to zero, then stops the
    /// source; elapsed time grows by Time.fixedDeltaTime on each frame. Example: a start rate of 1,
    /// duration 1 and elapsed 0.25 give 0.75. A duration of 0 skips the loop and stops the source
    /// at once.
    /// </summary>
    private IEnumerator Fadeout(float duration, int channel)
    {
        float currentTime = 0;
        float firstVol    = audioVolumeFadeRate[channel];
        while(duration > currentTime)
        {
            currentTime += Time.fixedDeltaTime;
            audioVolumeFadeRate[channel] = Mathf.Clamp01(firstVol * (duration - currentTime) / duration);
            yield return null;
        }
        audioSources[channel].Stop();
    }

    /// <summary>
    /// Waits delay seconds of scaled time, so at timeScale 0 the track never starts. It then starts
    /// the source and raises the rate from 0 toward 1. With duration 0 the loop is skipped, and the
    /// last line sets full volume at once.
    /// </summary>
    private IEnumerator Fadein(float duration, float delay, int channel)
    {
        // フェードイン待ち
        yield return new WaitForSeconds(delay);

        // 再生開始
        audioSources[channel].Play();

        // フェードイン
        float currentTime = 0;
        while(duration > currentTime)
        {
            currentTime += Time.fixedDeltaTime;
            audioVolumeFadeRate[channel] = Mathf.Clamp01(currentTime / duration);
            yield return null;
        }
        audioVolumeFadeRate[channel] = 1.0f;
    }

    private IEnumerator AsyncLoadAndPlayAudio(
        string fileName,
        float duration,
        float delay,
        int channel,
        bool isLoop)
    {
        // Waits for the load, which ends at once when the clip is already cached, before the
        // channel is touched.
        yield return StartCoroutine(AsyncLoadAudioClip(fileName));

        // Only one fade-in is tracked; a fade-in still running on the other channel is stopped and
        // leaves that channel at its partial rate.
        if(fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine);
            fadeInCoroutine = null;
        }
        // Precondition: the clip must exist under BGMDir; if the load produced nothing, this
        // lookup throws KeyNotFoundException.
        audioSources[channel].clip = audioClips[fileName];
        audioSources[channel].loop = isLoop;
        fadeInCoroutine = StartCoroutine(Fadein(duration, delay, channel));
    }

    private IEnumerator AsyncLoadAudioClip(string fileName)
    {
        if(IsLoadedAudioClip(fileName)) { yield break; }

        stringBuilder.Length = 0;
        // Builds the Resources path on the shared builder after resetting it; e.g. "Title" gives
        // "Audios/BGM/Title".
        stringBuilder.AppendFormat("{0:s}{1:s}", BGMDir, fileName);
        ResourceRequest resReq = Resources.LoadAsync(stringBuilder.ToString());
        while (!resReq.isDone) yield return null;

        // The as cast yields null when the asset is missing or is not an AudioClip, and then
        // nothing is cached.
        AudioClip audioClip = resReq.asset as AudioClip;
        if(audioClip != null)
        {
            // Two overlapping loads of one name both arrive here.
            audioClips[fileName] = audioClip;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // 汎用AudioSource
        var audioSourceObject = new GameObject("AudioSource", typeof(AudioSource));

        // チャンネル0用
        // チャンネル1用
        for(int i = 0; i < ChannelNum; i++)
        {
            // Each channel is a clone of a temporary template parented under this player; the
            // template is destroyed after both clones exist.
            var obj = Instantiate(audioSourceObject, this.transform);

            var audioSource = obj.GetComponent<AudioSource>();
            // Calls into GameData, so its instance must already exist when this Awake runs.
            audioSource.volume = GetVolume();
            audioSource.loop   = true;

            audioSources[i]        = audioSource;
            audioVolumeFadeRate[i] = 1f;
        }

        DestroyImmediate(audioSourceObject);

        // ロード
        foreach (string preLoadFileName in preLoadClipFileName)
        {
            // Each preload starts a coroutine that finishes over later frames, so the clips are
            // not yet cached when Awake returns.
            LoadAudioClip(preLoadFileName);
        }
    }

    void Start()
    {
    }

    void Update()
    {
        UpdateVolume();
        UpdatePitch();
    }

    public void UnloadUnusedAudioClip()
    {
        // Iterates over a copy of the keys because entries are removed inside the loop.
        var removeNames = new List<string>(audioClips.Keys);
        foreach (var clipName in removeNames)
        {
            bool usePlayClip = false;
            foreach(var source in audioSources)
            {
                if (audioClips[clipName] == source.clip)
                {
                    usePlayClip = true;
                    break;
                }
            }
            foreach (var fileName in preLoadClipFileName)
            {
                if (clipName == fileName)
                {
                    usePlayClip = true;
                    break;
                }
            }

            // A clip is kept if either channel holds it or it is in the preload list; Unity's
            // object truth test also skips entries whose clip is destroyed.
            if (!usePlayClip && audioClips[clipName])
            {
                audioClips[clipName].UnloadAudioData();
                audioClips.Remove(clipName);
            }
        }
        // Asks Unity to free assets that no longer have any references, including the clips
        // released above.
        Resources.UnloadUnusedAssets();
    }
}
}
