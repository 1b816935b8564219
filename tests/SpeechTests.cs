/*
 * Runs TextToSpeech on two Spanish lines, one man's voice and one woman's. It checks that
 * AudioClipManager gets one clip per line and hands them back in the order generated, then null,
 * and that one file per clip sits in TextToSpeech.OutputFilePath. ClearClips must empty both the
 * list and that folder.
 */
using System.IO;
using Director;
using Photon.Pun;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SpeechTests : EngineTest
    {
        [Fact]
        public void LinesBecomeClipsHandedOutInOrderThenCleared()
        {
            var go = new GameObject("AudioClipManager") { tag = "AudioClipManager" };
            go.AddComponent<PhotonView>();
            var tts = go.AddComponent<TextToSpeech>();
            var clips = go.AddComponent<AudioClipManager>();
            Engine.Step();
            // As the director's preload does first: no clips from before.
            tts.DeleteAudioClips();

            tts.StartCoroutine(tts.GenerateAudioClip("Buenos días", TextToSpeech.Language.es, "Hombre"));
            // Generation runs outside the engine clock, so frames are stepped against real time
            // until the generator is idle and the count has risen.
            Assert.True(RunUntilReal(() => !tts.IsActive() && clips.GetAmountClips() == 1));
            tts.StartCoroutine(tts.GenerateAudioClip("Hasta luego, nos vemos mañana", TextToSpeech.Language.es, "Mujer"));
            Assert.True(RunUntilReal(() => !tts.IsActive() && clips.GetAmountClips() == 2));

            AudioClip first = clips.GetNextClip(), second = clips.GetNextClip();
            // The longer text yields the longer clip, which confirms the two came back in order.
            Assert.True(first.length > 0.3f && second.length > first.length);
            Assert.Null(clips.GetNextClip());
            Assert.Equal(2, Directory.GetFiles(TextToSpeech.OutputFilePath).Length);

            clips.ClearClips();
            Assert.Equal(0, clips.GetAmountClips());
            Assert.Empty(Directory.GetFiles(TextToSpeech.OutputFilePath));
        }
    }
}
