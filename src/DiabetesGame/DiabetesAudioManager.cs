/*
 * Keeps one persistent audio player for the game, with a looping music source and a separate
 * source for one-shot effects. The first instance to wake becomes Instance and survives scene
 * loads, and any later copy destroys itself. Each effect call plays its assigned clip when there
 * is one. Otherwise it plays a generated sine tone at a fixed pitch: 440 Hz for click, 880 Hz for
 * correct, 220 Hz for incorrect and 660 Hz for success. Generated tones are cached by pitch, so
 * each tone is built at most once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiabetesGame
{
    public class DiabetesAudioManager : MonoBehaviour
    {
        public static DiabetesAudioManager Instance { get; private set; }

        [Header("Audio Clips")]
        public AudioClip bgmClip;
        public AudioClip clickSfx;
        public AudioClip correctSfx;
        public AudioClip incorrectSfx;
        public AudioClip successSfx;

        public AudioSource bgmSource;
        public AudioSource sfxSource;

        /// <summary>
        /// Keyed by frequency alone, so a later call with the same pitch reuses the first clip
        /// whatever duration it passes.
        /// </summary>
        private readonly Dictionary<float, AudioClip> synthClips = new Dictionary<float, AudioClip>();

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                // Runs only for the surviving instance, so a duplicate never adds sources before
                // it is destroyed.
                SetupAudioSources();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void SetupAudioSources()
        {
            // A source assigned in the Inspector keeps its own settings; only a missing source is
            // created here with these defaults.
            if (bgmSource == null)
            {
                bgmSource = gameObject.AddComponent<AudioSource>();
                bgmSource.loop = true;
                bgmSource.volume = 0.25f;
            }

            if (sfxSource == null)
            {
                sfxSource = gameObject.AddComponent<AudioSource>();
                sfxSource.volume = 0.6f;
            }
        }

        private void Start()
        {
            // Runs after Awake, so bgmSource is always set by the time music starts.
            PlayBGM();
        }

        public void PlayBGM()
        {
            if (bgmClip != null)
            {
                bgmSource.clip = bgmClip;
                bgmSource.Play();
            }
            else
            {
                // Without a music clip nothing plays; no synthetic tone is generated for the
                // music.
                Debug.LogWarning("No BGM Clip provided, playing synth sound or nothing");
            }
        }

        public void PlayClick()
        {
            if (clickSfx != null) sfxSource.PlayOneShot(clickSfx);
            else PlaySynthTone(440f, 0.05f);
        }

        public void PlayCorrect()
        {
            if (correctSfx != null) sfxSource.PlayOneShot(correctSfx);
            else PlaySynthTone(880f, 0.15f);
        }

        public void PlayIncorrect()
        {
            if (incorrectSfx != null) sfxSource.PlayOneShot(incorrectSfx);
            else PlaySynthTone(220f, 0.25f);
        }

        public void PlaySuccess()
        {
            if (successSfx != null) sfxSource.PlayOneShot(successSfx);
            else PlaySynthTone(660f, 0.3f);
        }

        /// <summary>
        /// Builds a mono clip once per pitch and reuses it: 440 Hz for 0.05 s gives 2205 samples at
        /// 44100 Hz, with peak amplitude 0.15.
        /// </summary>
        private void PlaySynthTone(float frequency, float duration)
        {
            if (synthClips.TryGetValue(frequency, out AudioClip cachedClip))
            {
                sfxSource.PlayOneShot(cachedClip);
                return;
            }

            int sampleRate = 44100;
            // The cast truncates: 0.15 s gives 6615 samples, and 0.05 s gives 2205.
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];
            
            for (int i = 0; i < samples; i++)
            {
                // Simple sine wave with fade-out
                data[i] = Mathf.Sin(2 * Mathf.PI * frequency * i / sampleRate) * 0.15f;
                // The last 999 samples ramp down linearly to avoid a click at the end. For 2205
                // samples the fade starts at i = 1206 at full level and reaches 1/1000 at i =
                // 2204.
                if (i > samples - 1000)
                {
                    data[i] *= (samples - i) / 1000f;
                }
            }

            // Passing false for stream means the whole clip is held in memory, which is why
            // SetData fills it right away.
            AudioClip synthClip = AudioClip.Create("SynthTone", samples, 1, sampleRate, false);
            synthClip.SetData(data, 0);
            synthClips[frequency] = synthClip;
            sfxSource.PlayOneShot(synthClip);
        }
    }
}
