// Stand-in for audio: clips read from WAV (their length is what matters here), sources that play
// for the clip's length in simulated time, the listener's global pause, mixer groups.
using System;
using System.IO;
using System.Text;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN, ACC, AIFF, IT, MOD, MPEG, OGGVORBIS, S3M, WAV, XM, XMA, VAG, AUDIOQUEUE }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        internal float[] data = new float[0];

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, Math.Min(offsetSamples * channels, data.Length), buffer, 0, Math.Min(buffer.Length, Math.Max(0, data.Length - offsetSamples * channels)));
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }

        /// <summary>Reads a PCM WAV file (8, 16 or 32 bit).</summary>
        internal static AudioClip FromWav(byte[] wav, string name)
        {
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
                throw new InvalidDataException($"{name} is not a WAV file");
            int pos = 12, ch = 1, rate = 44100, bits = 16;
            while (pos + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, pos, 4);
                int len = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ")
                {
                    ch = BitConverter.ToInt16(wav, pos + 10);
                    rate = BitConverter.ToInt32(wav, pos + 12);
                    bits = BitConverter.ToInt16(wav, pos + 22);
                }
                else if (id == "data")
                {
                    // Streamed WAVs may give a data size larger than the file.
                    len = Math.Min(len < 0 ? int.MaxValue : len, wav.Length - pos - 8);
                    int bytes = bits / 8, count = len / bytes;
                    var samples = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        int o = pos + 8 + i * bytes;
                        samples[i] = bits == 8 ? (wav[o] - 128) / 128f : bits == 16 ? BitConverter.ToInt16(wav, o) / 32768f : BitConverter.ToInt32(wav, o) / 2147483648f;
                    }
                    var clip = Create(name, count / Math.Max(1, ch), ch, rate, false);
                    clip.data = samples;
                    return clip;
                }
                pos += 8 + len + (len & 1);
            }
            throw new InvalidDataException($"{name} has no data chunk");
        }
    }

    public class AudioSource : Behaviour, IEngineUpdate
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool ignoreListenerPause { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float time { get; set; }

        [EngineState] private bool _playing;
        [EngineState] private bool _paused;
        [EngineState] private bool _awoken;
        [EngineState] private float _oneShotLeft;

        /// <summary>Playing and not paused (by Pause or the listener's pause).</summary>
        public bool isPlaying => (_playing && !_paused || _oneShotLeft > 0) && (!AudioListener.pause || ignoreListenerPause);

        public void Play()
        {
            _playing = clip != null;
            _paused = false;
            if (_playing && !_wasPaused) time = 0;
            _wasPaused = false;
        }

        [EngineState] private bool _wasPaused;

        public void PlayDelayed(float delay) => Engine.Schedule(Time.time + delay, Play);

        public void Pause()
        {
            if (!_playing) return;
            _paused = true;
            _wasPaused = true;
        }

        public void UnPause() { _paused = false; _wasPaused = false; }

        public void Stop()
        {
            _playing = _paused = _wasPaused = false;
            _oneShotLeft = 0;
            time = 0;
        }

        /// <summary>
        /// Only the clip's length is tracked; volumeScale is ignored and nothing is mixed.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1) => _oneShotLeft = Mathf.Max(_oneShotLeft, oneShot?.length ?? 0);

        /// <summary>
        /// Does nothing here; Unity creates a temporary object with an AudioSource that plays the
        /// clip at that point and is then destroyed.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }

        void IEngineUpdate.EngineUpdate()
        {
            if (!_awoken)
            {
                _awoken = true;
                if (playOnAwake && clip != null && !_playing) Play();
            }
            if (AudioListener.pause && !ignoreListenerPause) return;
            float dt = Time.deltaTime * Mathf.Abs(pitch);
            if (_oneShotLeft > 0) _oneShotLeft -= dt;
            if (!_playing || _paused) return;
            time += dt;
            if (clip == null || time < clip.length) return;
            if (loop) time = clip.length > 0 ? time % clip.length : 0;
            else Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _values = new System.Collections.Generic.Dictionary<string, float>();
        /// <summary>
        /// Accepts any name here; Unity returns false for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
