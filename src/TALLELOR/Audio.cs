/*
 * Runs one persistent audio object that holds a looping music source and a few sound-effect
 * sources; it is created before the first scene loads and reached through static methods. Music
 * changes go through a fade. A TimeAnimation runs toward -1 to fade the current track out, and
 * OnAnimationComplete stops the source at the end. A waiting coroutine then sees the source idle
 * with no load pending, assigns the new clip, plays it, and runs the animation forward to fade in.
 * Clips load from Resources or, when bLoadFromResources is false, as MPEG from streaming assets.
 * Sound effects must be preloaded into a path-keyed cache before PlaySFX can find them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using Zalrarix;
using Resources = UnityEngine.Resources;

namespace TALLELOR
{
    public class Audio : MonoBehaviour
    {

        /// <summary>
        /// Path of the most recently requested track (a preloaded one once it starts playing).
        /// FadeMusicInInternal compares against it to skip reloading, and it is cleared when its
        /// load produced no clip.
        /// </summary>
        string currentClipPath = string.Empty;
        /// <summary>
        /// Path given to PreloadMusic. FadeMusicIn with this same path plays preloadClip instead of
        /// loading the track again.
        /// </summary>
        string preloadClipPath = string.Empty;

        /// <summary>
        /// Volume reached at the end of a fade in. Fades interpolate between 0 and this value.
        /// </summary>
        public  static float musicVolume = 0.25f;

        TimeAnimation timeAnimation;
        AudioClip currentClip;

        /// <summary>
        /// True while LoadCurrentClip runs, which keeps the wait coroutines from starting playback
        /// too early.
        /// </summary>
        bool bLoadingNewClip;

        AudioClip preloadClip;
        AudioSource musicAudioSource;

        bool bLoadFromResources = true;

        List<AudioSource> sfxChannels;
        Dictionary<string, AudioClip> sfxClips;

        /// <summary>
        /// Set by Instance before the first scene loads. Every static method dereferences it.
        /// </summary>
        private static Audio instance = null;

        /// <summary>
        /// Read only in Awake, so changing it later adds or removes no channels.
        /// </summary>
        int sfxChannelCount = 3;

        /// <summary>
        /// Coroutines cannot return values, so LoadMusicClip leaves its result in clip. Each load
        /// uses a new loader so that parallel loads do not overwrite each other's result.
        /// </summary>
        class ClipLoader
        {
            public AudioClip clip;

            public AudioClip LoadInstant(string localURL, bool bLoadFromResources)
            {
                AudioClip clip = null;

                if (bLoadFromResources)
                {
                    if (localURL.Contains("."))
                    {
                        int idx = localURL.IndexOf(".");
                        string part1 = localURL.Substring(0, idx - 1);
                    }
                    // Resources.Load returns null when nothing exists at the path, and callers
                    // treat that as a failed load.
                    clip = Resources.Load<AudioClip>(localURL);
                   
                }
                else
                {
                    string url = Zalrarix.Filef.GetStreamingAssetsUrlAsWWW(localURL, false);

                    using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
                    {
                        www.SendWebRequest();
                        if (string.IsNullOrEmpty(www.error))
                        {
                            clip = DownloadHandlerAudioClip.GetContent(www);
                        }
                    }
                }

                return clip;
            }

            public IEnumerator LoadMusicClip(string localURL, bool bLoadFromResources)
            {
                clip = null;

                if (bLoadFromResources)
                {
                    if (localURL.Contains("."))
                    {
                        int idx = localURL.IndexOf(".");
                        string part1 = localURL.Substring(0, idx - 1);
                    }
                    clip = Resources.Load<AudioClip>(localURL);
                }
                else
                {
                    string url = Zalrarix.Filef.GetStreamingAssetsUrlAsWWW(localURL, false);

                    using (var www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
                    {
                        // Yields until the request finishes. Any request error leaves clip null.
                        yield return www.SendWebRequest();
                        if (string.IsNullOrEmpty(www.error))
                        {
                            clip = DownloadHandlerAudioClip.GetContent(www);
                        }
                    }
                }
            }
        }

        private void Awake()
        {
            sfxClips = new Dictionary<string, AudioClip>();
            musicAudioSource = gameObject.AddComponent<AudioSource>();
            musicAudioSource.playOnAwake = false;
            musicAudioSource.loop = true;
            musicAudioSource.volume = musicVolume;

            sfxChannels = new List<AudioSource>();
            for(int i = 0; i < sfxChannelCount; i++)
            {
                AudioSource audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
                audioSource.loop = false;
                sfxChannels.Add(audioSource);
            }

            timeAnimation = gameObject.AddComponent<TimeAnimation>();
            timeAnimation.AnimationUpdateCallback += OnAnimationUpdate;
            timeAnimation.AnimationCompleteCallback += OnAnimationComplete;
            timeAnimation.bUseUnscaledDeltaTime = true;
            // Moves the animation to its silent end at once, so music starts at zero volume.
            timeAnimation.SetDirection(-1, true);
        }

        public static void FadeMusicIn(string localPath, float fadeLength = 0.5f)
        {
            instance.FadeMusicInInternal(localPath, fadeLength);
        }

        void FadeMusicInInternal(string localPath, float fadeLength)
        {
            timeAnimation.SetLengthInSeconds(fadeLength);

            // There are three cases: a preloaded path, the current path, or a new path. Each one
            // starts fading out whatever is playing now, then a coroutine waits for silence before
            // starting the chosen clip.
            if(localPath == preloadClipPath)
            {
                timeAnimation.SetDirection(-1, false);
                StartCoroutine(WaitForClipOrAnimationSwapPreloaded());
                return;
            }

            if(currentClipPath == localPath)
            {
                timeAnimation.SetDirection(-1, false);
                StartCoroutine(WaitForClipOrAnimation());
                return;
            }

            // LoadCurrentClip is started before the waiter because StartCoroutine runs it up to
            // its first yield immediately. That sets bLoadingNewClip before WaitForClipOrAnimation
            // first checks it.
            currentClipPath = localPath;
            StartCoroutine(LoadCurrentClip(currentClipPath));
            StartCoroutine(WaitForClipOrAnimation());
            timeAnimation.SetDirection(-1, false);
        }

        public static void PreloadMusic(string localPath)
        {
            instance.preloadClipPath = localPath;
            instance.StartCoroutine(instance.PreloadClipCoroutine(instance.preloadClipPath));
        }

        public static void FadeMusicOut(bool bInstant = false)
        {
            instance.timeAnimation.SetDirection(-1, bInstant);
        }

        public static bool IsMusicPlaying(string localPath = "")
        {
            // An empty path asks whether any music is playing at all. Otherwise the path must also
            // match the current track.
            if(localPath == string.Empty)
            {
                return instance.musicAudioSource.isPlaying;
            }

            return localPath == instance.currentClipPath && instance.musicAudioSource.isPlaying;
        }

        public static void SetMusicLooping(bool bLooping)
        {
            instance.musicAudioSource.loop = bLooping;
        }

        public delegate void Event();
        public static Event OnMusicLoop;
        float lastMusicTime;

        private void LateUpdate()
        {
            // Fires OnMusicLoop when playback time wraps back below where it was last frame, as a
            // looping track does on reaching the clip length. It needs both a subscriber and a
            // playing clip.
            float musicTime = musicAudioSource.time;
            if (OnMusicLoop != null && musicAudioSource.clip != null && musicAudioSource.isPlaying && musicTime < lastMusicTime)
            {
                OnMusicLoop();
            }
            lastMusicTime = musicTime;
        }

        void OnAnimationUpdate()
        {
            float normalizedTime = timeAnimation.GetNormalizedTime();
            // Normalized time 0 is silent and 1 is musicVolume. For example, halfway through a
            // fade with the default 0.25, the volume is 0.125.
            musicAudioSource.volume = UnityEngine.Mathf.Lerp(0f, musicVolume, normalizedTime);
        }

        void OnAnimationComplete()
        {
            // Only the end of a fade out stops the source, and that is what releases the isPlaying
            // check in the wait coroutines.
            if(timeAnimation.GetDirection() == -1)
            {
                musicAudioSource.Stop();
            }
        }

        IEnumerator LoadCurrentClip(string localURL)
        {
            bLoadingNewClip = true;
            Audio.ClipLoader loader = new Audio.ClipLoader();
            yield return loader.LoadMusicClip(localURL, bLoadFromResources);
            currentClip = loader.clip;
            bLoadingNewClip = false;
        }

        IEnumerator PreloadClipCoroutine(string localURL)
        {
            Audio.ClipLoader loader = new Audio.ClipLoader();
            yield return loader.LoadMusicClip(localURL, bLoadFromResources);
            preloadClip = loader.clip;
        }
        
        IEnumerator WaitForClipOrAnimationSwapPreloaded()
        {
            // Waits until no load is pending and the source has stopped, which normally means the
            // fade out has completed.
            while (bLoadingNewClip || musicAudioSource.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            if(preloadClip != null)
            {            
                musicAudioSource.clip = preloadClip;
                musicAudioSource.Play();
                timeAnimation.SetDirection(1, false);

                // The preloaded track becomes the current one. Then the preload state is cleared,
                // so a later request for the same path takes the current-path branch.
                currentClip = preloadClip;
                currentClipPath = preloadClipPath;
                preloadClip = null;
                preloadClipPath = string.Empty;
            }
            else
            {
                // If the preload has not produced a clip by this point, nothing plays and the
                // current path is cleared.
                currentClipPath = string.Empty;
            }
        }

        IEnumerator WaitForClipOrAnimation()
        {
            while(bLoadingNewClip || musicAudioSource.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }

            if(currentClip != null)
            {
                musicAudioSource.clip = currentClip;
                musicAudioSource.Play();
                timeAnimation.SetDirection(1, false);
            }
            else
            {
                // A failed load clears the path, so a later request for it loads again instead of
                // taking the same-path branch.
                currentClipPath = string.Empty;
            }
        }

        public static void PreloadSFX(string localPath, bool bLoadInstantly = false, bool bReplaceIfExists = true)
        {
            // The argument order differs between the two methods: the public order is instant then
            // replace, while the internal order is replace then instant.
            instance.PreloadSFXInt(localPath, bReplaceIfExists, bLoadInstantly);
        }

        void PreloadSFXInt(string localPath, bool bReplaceIfExists, bool bInstant)
        {
            // When bReplaceIfExists is false, an already cached clip is kept and nothing is
            // loaded.
            if (!bReplaceIfExists && sfxClips.ContainsKey(localPath))
            {
                return;
            }

            if (bInstant)
            {
                Audio.ClipLoader loader = new Audio.ClipLoader();
                AudioClip clip = loader.LoadInstant(localPath, bLoadFromResources);

                // A failed load leaves any earlier clip cached under this path in place.
                if (clip == null)
                {
                    return;
                }

                if (sfxClips.ContainsKey(localPath))
                {                   
                    sfxClips[localPath] = clip;
                }
                else
                {
                    sfxClips.Add(localPath, clip);
                }
            }
            else
            {
                // Asynchronous loads reuse the music loader, and PlaySFX will not find the clip
                // until this finishes.
                StartCoroutine(PreloadSFXCoroutine(localPath));
            }
        }

        IEnumerator PreloadSFXCoroutine(string localPath)
        {
            Audio.ClipLoader loader = new Audio.ClipLoader();
            yield return loader.LoadMusicClip(localPath, bLoadFromResources);

            if (loader.clip == null)
            {
                yield break;
            }

            if (sfxClips.ContainsKey(localPath))
            {
                sfxClips[localPath] = loader.clip;
            }
            else
            {
                sfxClips.Add(localPath, loader.clip);
            }
        }

        public static void PlaySFX(string localPath, int channelIndex = 0)
        {
            AudioClip audioClip = null;
            instance.sfxClips.TryGetValue(localPath, out audioClip);

            // Indexes past the last channel fall back to the last one. For example, with three
            // channels, 7 becomes 2.
            if(channelIndex >= instance.sfxChannels.Count)
            {
                channelIndex = instance.sfxChannels.Count - 1;
            }

            if(audioClip != null)
            {
                // Stopping first means a new effect cuts off whatever that channel was playing.
                // Sounds only overlap when they use different channels.
                instance.sfxChannels[channelIndex].Stop();
                instance.sfxChannels[channelIndex].clip = audioClip;
                instance.sfxChannels[channelIndex].Play();
            }
            else
            {
                Debug.Log("Could not play clip " + localPath + " because it wasn't preloaded.");
            }
        }

        public static void UnloadSFX(string localPath)
        {
            if (instance.sfxClips.ContainsKey(localPath))
            {
                instance.sfxClips.Remove(localPath);
            }
        }

        /// <summary>
        /// Runs automatically before the first scene loads, so instance is set before any static
        /// call. The object survives scene changes through DontDestroyOnLoad.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static Audio Instance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Lorlelor.Music");
                instance = go.AddComponent<Audio>();
                DontDestroyOnLoad(instance.gameObject);
            }

            return instance;
        }
    }
}
