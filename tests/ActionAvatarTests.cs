/*
 * Drives avatar steps through the running scene and checks their effects: speech, walking,
 * turning, sitting, body animation, spawning and camera modes. Each test builds step strings from
 * an action name and JSON arguments, starts or plays them, then advances the engine and polls
 * Ended, reading the player's AudioSource, NavMeshAgent, Animator layers, transform and cameras.
 * Most tests also add a step naming an absent avatar, place or clip to check that it ends at once
 * instead of holding up the run.
 */
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests
{
    /// <summary>The steps that make an avatar speak, walk, turn, sit, appear or move its body, and
    /// the cameras the steps' "modo" chooses.</summary>
    public class ActionAvatarTests : GuionTest
    {
        /// <summary>
        /// Unit vector from a transform to a named object; a dot product above 0.999 with the
        /// forward axis means the two are under about 2.6 degrees apart, since the arc cosine of
        /// 0.999 is near 2.56 degrees.
        /// </summary>
        private static Vector3 Toward(Transform from, string place) => (Find(place).transform.position - from.position).normalized;

        [Fact]
        public void HablarPlaysTheLineOnTheAvatarWhileTheSubtitleShows()
        {
            // A missing avatar's line still uses up its clip.
            Start(Step("Accion_Hablar", "{\"avatar\":\"Nadie\",\"texto\":\"Hola\",\"genero\":\"Hombre\"}"),
                Step("Accion_Hablar", "{\"avatar\":\"Director\",\"texto\":\"Buenos días, soy la abogada\",\"genero\":\"Mujer\"}"));
            var voice = Player.GetComponent<AudioSource>();
            var subtitle = GameObject.FindGameObjectWithTag("SugerenciaGL").GetComponent<TextMeshProUGUI>();
            Assert.True(RunUntilReal(() => voice.isPlaying));
            // Index 1, not 0, because the missing avatar's line took clip 0.
            Assert.Same(GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<Director.AudioClipManager>()._audioClips[1], voice.clip);
            float start = Time.time, length = voice.clip.length;
            // The samples prove the clip holds real audio: it must be over a second long, with at
            // least one sample past 0.05 in magnitude, so a silent clip fails.
            var samples = new float[voice.clip.samples];
            voice.clip.GetData(samples, 0);
            Assert.True(length > 1 && samples.Max(Mathf.Abs) > 0.05f);
            Assert.Equal("Director: Buenos días, soy la abogada", subtitle.text);

            Assert.True(Engine.RunUntil(() => Ended, 10));
            // The step ends between the clip length and 1.1 seconds more: a 2.4 second clip must
            // end 2.4 to 3.5 seconds after playback began.
            Assert.InRange(Time.time - start, length, length + 1.1f);
            Assert.Equal("", subtitle.text);
        }

        [Fact]
        public void MoverAvatarWalksToItsTargetAndEndsOnArrival()
        {
            var agent = Player.GetComponent<NavMeshAgent>();
            var animator = Player.GetComponent<Animator>();
            // The 3 passed to Walk shows as the agent's velocity half a second in, within 0.1
            // either way.
            Start(Spawn("Cliente", "{\"x\":-10,\"y\":0,\"z\":-8}"), Walk("Director", "Cliente", 3));
            Engine.RunFor(0.5f);
            Assert.InRange(agent.velocity.magnitude, 2.9f, 3.1f);
            Assert.True(animator.GetFloat("VelY") > 0);
            // On arrival the avatar stands about one unit from Cliente, VelY is back to 0, and the
            // agent's speed is 2 again, not the 3 of this walk.
            Assert.True(Engine.RunUntil(() => Ended, 10));
            Transform cliente = Find("Cliente").transform;
            Assert.InRange(Vector3.Distance(Player.transform.position, cliente.position), 0.9f, 1.1f);
            Assert.Equal(0, animator.GetFloat("VelY"));
            Assert.Equal(2, agent.speed);
            // An avatar walked up to turns to face the walker.
            Assert.True(Vector3.Dot(cliente.forward, (Player.transform.position - cliente.position).normalized) > 0.99f);

            // A missing avatar or place, or an avatar already within the step's distance on the
            // ground, ends the step at once.
            Assert.True(Play(0.2f, Walk("Nadie", "Escritorio"), Walk("Director", "Ninguna"), Spawn("Pablo", "{\"x\":-8.96,\"y\":0,\"z\":-6}"),
                Walk("Pablo", "Mesa"), Step("Accion_MoverAvatar", "{\"avatar\":\"Pablo\",\"ubicacion\":\"Escritorio\",\"velocidad\":2,\"distancia\":3}")));
        }

        [Fact]
        public void PosicionarTurnsMovesOrBoth()
        {
            Transform avatar = Player.transform;
            // An empty place name marks the half of the action that is not used.
            string Place(string accion, string mover, string rotar) => Step("Accion_Posicionar",
                $"{{\"avatar\":\"Director\",\"accion\":\"{accion}\",\"ubicacionMover\":\"{mover}\",\"ubicacionRotar\":\"{rotar}\"}}");
            Vector3 start = avatar.position;
            Assert.True(Play(1, Place("Rotar", "", "Escritorio")));
            Assert.Equal(start, avatar.position);
            Assert.True(Vector3.Dot(avatar.forward, Toward(avatar, "Escritorio")) > 0.999f);

            // Mover leaves the avatar at identity rotation, so the facing set by the Rotar just
            // before does not carry over.
            Assert.True(Play(1, Place("Mover", "Mesa", "")));
            Assert.Equal(new Vector3(-8, 0, -6), avatar.position);
            Assert.Equal(Quaternion.identity, avatar.rotation);

            // Toward is measured from the new position on Puerta, so MoverRotar moves first and
            // turns second.
            Assert.True(Play(1, Place("MoverRotar", "Puerta", "Escritorio")));
            Assert.Equal(Find("Puerta").transform.position, avatar.position);
            Assert.True(Vector3.Dot(avatar.forward, Toward(avatar, "Escritorio")) > 0.999f);
            // A missing avatar ends the step at once.
            Assert.True(Play(0.2f, Step("Accion_Posicionar", "{\"avatar\":\"Nadie\",\"accion\":\"Mover\",\"ubicacionMover\":\"Mesa\"}")));
        }

        [Fact]
        public void SentarsePlaysTheSitClipsWithTheAvatarOnTheChair()
        {
            var animator = Player.GetComponent<Animator>();
            float t0 = Time.time;
            Start(Step("Accion_Sentarse", "{\"avatar\":\"Director\",\"objeto\":\"Silla\",\"rotacion\":{\"x\":0,\"y\":90,\"z\":0}}"));
            // Layer 5 holds the leg clips; within a second the sit clip plays, with the avatar
            // already on the chair at the yaw of 90 from rotacion.
            Assert.True(Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(5).IsName("Legs_Neutral_Sentarse"), 1));
            Assert.Equal(Find("Silla").transform.position, Player.transform.position);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), Player.transform.rotation) < 0.1f);
            Assert.True(Engine.RunUntil(() => Ended, 5));
            // The step lasts at least 1.45 seconds, and two seconds after it the leg layer has
            // passed on to the seated state.
            Assert.True(Time.time - t0 >= 1.45f);
            Engine.RunFor(2);
            Assert.True(animator.GetCurrentAnimatorStateInfo(5).IsName("Legs_Neutral_Sentado"));
        }

        [Fact]
        public void ReproducirAnimacionPlaysThroughTheComposerAndEnlazarEndsInTheRestPose()
        {
            var animator = Player.GetComponent<Animator>();
            // This local Play hides the inherited one, hence base.Play below.
            string Play(string anim, string more) => Step("Accion_ReproducirAnimacion", $"{{\"avatar\":\"Director\",\"animacion\":\"{anim}\"{more}}}");
            float t0 = Time.time;
            Start(Play("RightArm_Neutral_Saludar", ",\"loopear\":true,\"loops\":1"));
            Assert.True(Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(6).IsName("RightArm_Neutral_Saludar"), 1));
            Assert.Equal(1, animator.GetLayerWeight(6));
            // Two passes of a one-second clip, then the arm layer is let go.
            Assert.True(Engine.RunUntil(() => Ended, 5));
            Assert.InRange(Time.time - t0, 1.9f, 2.2f);
            Assert.Equal(0, animator.GetLayerWeight(6));

            // With enlazar the leg layer stays at weight 1, held in Agachado two seconds later.
            Assert.True(base.Play(3, Play("Legs_Neutral_Agacharse", ",\"enlazar\":true")));
            Engine.RunFor(2);
            Assert.True(animator.GetCurrentAnimatorStateInfo(5).IsName("Agachado"));
            Assert.Equal(1, animator.GetLayerWeight(5));
            // An unknown animation ends the step at once.
            Assert.True(base.Play(0.2f, Play("Bailar", "")));
        }

        [Fact]
        public void SpawnAvatarPlacesTheAvatarAndTheCameramanIsUnseen()
        {
            // The new avatar is ready for the next step.
            Assert.True(Play(1, Spawn("Cliente", "{\"x\":-6,\"y\":0,\"z\":-7},\"rotacion\":{\"x\":0,\"y\":90,\"z\":0}"), Spawn("Camarografo", "{\"x\":0,\"y\":0,\"z\":0}"),
                Step("Accion_Agarrar", "{\"avatar\":\"Cliente\",\"objeto\":\"Carpeta\",\"parteDelCuerpo\":\"ManoDerecha\",\"escala\":{\"x\":1,\"y\":1,\"z\":1}}")));
            GameObject cliente = Find("Cliente"), camarografo = Find("Camarografo");
            Assert.Equal(new Vector3(-6, 0, -7), cliente.transform.position);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), cliente.transform.rotation) < 0.1f);
            // All of Cliente's skinned mesh renderers stay on, while exactly 11 of the cameraman's
            // are off.
            Assert.All(cliente.GetComponentsInChildren<SkinnedMeshRenderer>(), r => Assert.True(r.enabled));
            Assert.Equal(11, camarografo.GetComponentsInChildren<SkinnedMeshRenderer>().Count(r => !r.enabled));
        }

        [Fact]
        public void CameraModesOneToFiveShowTheAvatarFromItsViewpoints()
        {
            var steps = new List<string>();
            // One walk per camera mode 1 to 5, each followed by half a second's wait.
            for (int m = 1; m <= 5; m++) steps.AddRange(new[] { Walk("Director", "Entrada", 2, m), Wait(0.5f) });
            Start(steps.ToArray());
            var view = Player.transform.Find("Camera").GetComponent<Camera>();
            var own = Player.transform.Find("CameraHolder/Camera").GetComponent<Camera>();
            // Child order sets the expectation: mode m puts the view camera exactly on the m-th
            // child of PosicionesCamaras while the camera under CameraHolder is off, and after the
            // run the two swap back.
            foreach (Transform point in Player.transform.Find("PosicionesCamaras"))
            {
                Assert.True(Engine.RunUntil(() => view.enabled && view.transform.position == point.position && view.transform.rotation == point.rotation, 1));
                Assert.False(own.enabled);
            }
            Assert.True(Engine.RunUntil(() => Ended, 1));
            Assert.False(view.enabled);
            Assert.True(own.enabled);
        }
    }
}
