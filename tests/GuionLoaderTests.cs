/*
 * Exercises GuionLoader's controls and the scene's sound manager through GuionTest's helpers. Each
 * test builds guion steps as JSON strings with Step, Wait, Walk and Spawn. It loads or starts them
 * with Load, Start or Play, or through the UI buttons. It then runs the engine until Ended turns
 * true or a time limit passes, and it checks positions, logs, files and audio state.
 */
using System.IO;
using System.Linq;
using Director;
using Director.Manager;
using Newtonsoft.Json.Linq;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>GuionLoader's controls (load, pause, skip, reset, save, remove, end) and the sound
    /// manager the Test scene plays through.</summary>
    public class GuionLoaderTests : GuionTest
    {
        /// <summary>
        /// Relative to the working directory, unlike the Root-based path of the director tests.
        /// </summary>
        private static string CustomActions => Path.Combine("Assets", "Resources", "CustomActions");

        [Fact]
        public void LoadReadsTheTextFieldAndAMissingFileShowsAnError()
        {
            var subtitle = GameObject.FindGameObjectWithTag("SugerenciaGL").GetComponent<TextMeshProUGUI>();
            var field = Ui("InputGuion").GetComponent<InputField>();
            field.text = "NoExiste";
            Ui("BtnCargar").GetComponent<Button>().onClick.Invoke();
            // A missing name shows the error in the SugerenciaGL subtitle and clears the field.
            Assert.Equal("Error, el guion especificado no existe", subtitle.text);
            Assert.Equal("", field.text);

            // Write returns the guion's name, which is typed into the field before Cargar.
            field.text = Write(Wait(0.5f));
            Ui("BtnCargar").GetComponent<Button>().onClick.Invoke();
            // While a guion is loaded the name field is hidden and the pause button shown; the
            // field returns once the guion ends.
            Assert.False(field.gameObject.activeSelf);
            Assert.True(Ui("Btn_Pausar").activeSelf);
            Loader.PlayScript();
            Assert.True(Engine.RunUntil(() => Ended, 1));
            Assert.True(field.gameObject.activeSelf);

            // A step of an unknown key ends the preload too: the steps before it play.
            Start(Wait(0.5f), Step("Accion_Desconocida", "{}"));
            // Passes once the loader logs that it found no action for the unknown key.
            Assert.True(Engine.RunUntil(() => Logs.Contains("No se encontro la accion"), 2));
        }

        [Fact]
        public void PauseHoldsTheStepAndItsCameraUntilResumed()
        {
            var pause = Ui("Btn_Pausar").GetComponent<Button>();
            var view = Player.transform.Find("Camera").GetComponent<Camera>();
            // Pressed while the speech still preloads, it leaves the guion to start after it.
            Start(Step("Accion_Hablar", "{\"avatar\":\"Director\",\"texto\":\"Hola\",\"genero\":\"Hombre\"}"));
            // Pressed during the speech preload, pause does not stop the guion, which ends in real
            // time.
            pause.onClick.Invoke();
            Assert.True(RunUntilReal(() => Ended));
            Start(Walk("Director", "Escritorio", 2, 3));
            Engine.RunFor(0.5f);
            // Pausing half a second into the walk keeps the player still for 2 seconds, turns off
            // its camera and shows the Reanudar sprite.
            pause.onClick.Invoke();
            Assert.Equal("Reanudar", pause.GetComponent<Image>().sprite.name);
            Vector3 stopped = Player.transform.position;
            Engine.RunFor(2);
            Assert.Equal(stopped, Player.transform.position);
            Assert.False(view.enabled);
            Assert.False(Ended);

            pause.onClick.Invoke();
            Assert.Equal("Pausar", pause.GetComponent<Image>().sprite.name);
            Assert.True(view.enabled);
            Assert.True(Engine.RunUntil(() => Ended, 5));
            // After resuming, the walk ends roughly 1 unit from Escritorio.
            Assert.InRange(Vector3.Distance(Player.transform.position, Find("Escritorio").transform.position), 0.9f, 1.1f);
        }

        [Fact]
        public void SkipPassesOverTheFirstStepsBringingTheSceneToTheirEnd()
        {
            Load(Wait(30), Step("Accion_MoverObjeto", "{\"objeto\":\"Carpeta\",\"ubicacion\":\"Puerta\",\"tiempo\":5}"), Wait(30), Wait(0.5f));
            // A counter of 3 passes over Wait(30), MoverObjeto and Wait(30), so Carpeta is placed
            // at Puerta at once and only Wait(0.5) is left to play.
            Loader.SetSkippingCounter(3);
            Loader.Skip();
            Engine.Step();
            Assert.Equal(Find("Puerta").transform.position, Find("Carpeta").transform.position);
            Loader.PlayScript();
            Assert.True(Engine.RunUntil(() => Ended, 0.6f));

            // A skip past the end only logs its error: play works again.
            Loader.SetSkippingCounter(7);
            Loader.Skip();
            Assert.True(Play(1, Wait(0.5f)));

            // Steps whose avatar, object, machine, phone or playlist is missing are skipped past too.
            Load(Step("Accion_Agarrar", "{\"avatar\":\"Nadie\",\"objeto\":\"Carpeta\"}"), Step("Accion_Cajero", "{\"cajero\":\"Nadie\",\"operacion\":\"CambiarPantalla\"}"),
                Step("Accion_DarObjeto", "{\"avatarA\":\"Nadie\",\"avatarB\":\"Director\"}"), Step("Accion_Aplicacion", "{\"avatar\":\"Nadie\",\"accion\":\"CambiarAMenu\"}"),
                Step("Accion_Dejar", "{\"avatar\":\"Nadie\",\"ubicacion\":\"Mesa\"}"), Step("Accion_Musica", "{\"nombrePlaylist\":\"Nadie\"}"),
                Walk("Nadie", "Mesa"), Step("Accion_MoverObjeto", "{\"objeto\":\"Nada\",\"ubicacion\":\"Mesa\",\"tiempo\":0}"),
                Step("Accion_Posicionar", "{\"avatar\":\"Nadie\",\"accion\":\"Mover\",\"ubicacionMover\":\"Mesa\"}"),
                Step("Accion_ReproducirAnimacion", "{\"avatar\":\"Nadie\",\"animacion\":\"Bailar\"}"),
                Step("Accion_Sentarse", "{\"avatar\":\"Nadie\",\"objeto\":\"Silla\"}"),
                Step("Accion_Seguimiento", "{\"avatar\":\"Nadie\",\"objetivo\":\"Carpeta\"}"), Wait(0.5f));
            // 12 is the number of steps before the final Wait(0.5), each naming a target that does
            // not exist.
            Loader.SetSkippingCounter(12);
            Loader.Skip();
            Engine.RunFor(0.2f);
            // Reset after the skip so that only the played Wait can set Ended.
            Ended = false;
            Loader.PlayScript();
            Assert.True(Engine.RunUntil(() => Ended, 0.6f));
        }

        [Fact]
        public void LoadingTheSameGuionAgainReplaysItWithAvatarsBackAtTheirStartAndNoRebuild()
        {
            string rebake = Step("Accion_DinamicRoom", "{\"accion\":\"UpdateNavMesh\"}");
            string id = Load(Spawn("Cliente", "{\"x\":-12,\"y\":0,\"z\":-11}"), Walk("Cliente", "Puerta"), rebake,
                Step("Accion_SpawnObjeto", "{\"nombre\":\"Maceta\",\"path\":\"Prefabs/Objetos/Carpeta\",\"posicion\":{\"x\":1,\"y\":0,\"z\":1}}"));
            Loader.PlayScript();
            Assert.True(Engine.RunUntil(() => Ended, 10));
            Transform cliente = Find("Cliente").transform;
            Assert.True(Vector3.Distance(cliente.position, Find("Puerta").transform.position) < 1.1f);

            Ended = false;
            // Reloading the same id moves Cliente back to its spawn point. It neither spawns a
            // second Cliente nor bakes the NavMesh again, so bakeCount stays 1.
            Loader.LoadGuion(id);
            Engine.Step();
            Assert.True(Vector3.Distance(cliente.position, new Vector3(-12, 0, -11)) < 0.1f);
            Assert.True(Engine.RunUntil(() => Ended, 10));
            Assert.True(Vector3.Distance(cliente.position, Find("Puerta").transform.position) < 1.1f);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Cliente");
            Assert.Equal(1, Find("PlayGuion").GetComponent<NavMeshSurface>().bakeCount);
            Assert.Equal(new Vector3(1, 0, 1), Find("Maceta").transform.position);

            // The next, different guion spawns and builds again.
            Assert.True(Play(1, Spawn("Pablo", "{\"x\":-6,\"y\":0,\"z\":-7}"), rebake));
            Assert.Equal(2, Find("PlayGuion").GetComponent<NavMeshSurface>().bakeCount);
        }

        [Fact]
        public void SaveWritesTheGuionNamedOrUnderANewName()
        {
            string[] before = Directory.GetFiles(CustomActions);
            Load(Wait(0.5f), Step("Accion_Musica", "{\"nombrePlaylist\":\"Suspenso\"}"));
            Owns(Path.Combine(CustomActions, "TestGuardado.json"));
            Loader.SaveGuion("TestGuardado");
            // Without a name the guion is saved as a new Guion_ file, found as the only new file
            // with that prefix.
            Loader.SaveGuion();
            string unnamed = Directory.GetFiles(CustomActions).Except(before).Single(f => f.EndsWith(".json") && Path.GetFileName(f).StartsWith("Guion_"));
            Owns(unnamed);
            var saved = JArray.Parse(File.ReadAllText(unnamed));
            Assert.Equal(new[] { "Accion_Esperar", "Accion_Musica" }, saved.Select(a => (string)a["key"]));
            Assert.Equal("Suspenso", (string)saved[1]["data"]["nombrePlaylist"]);

            Ended = false;
            // The named save loads and plays to the end.
            Loader.LoadGuion("TestGuardado");
            Loader.PlayScript();
            Assert.True(Engine.RunUntil(() => Ended, 1));
        }

        [Fact]
        public void RemoveScriptEmptiesALoadedGuionButNotAPlayingOne()
        {
            Start(Wait(0.5f));
            // RemoveScript during play leaves the running guion to finish.
            Loader.RemoveScript();
            Assert.True(Engine.RunUntil(() => Ended, 1));

            Ended = false;
            // Once the guion has ended, RemoveScript empties it, so play only logs "El guion esta
            // vacio" and never ends.
            Loader.RemoveScript();
            Loader.PlayScript();
            Engine.RunFor(1);
            Assert.Contains("El guion esta vacio", Logs);
            Assert.False(Ended);
        }

        [Fact]
        public void TheEndRewindsTheSpeechClipsSoPlayingAgainSpeaksTheSameLines()
        {
            var voice = Player.GetComponent<AudioSource>();
            string Say(string text) => Step("Accion_Hablar", $"{{\"avatar\":\"Director\",\"texto\":\"{text}\",\"genero\":\"Hombre\"}}");
            Start(Say("Primera línea"), Say("Segunda línea del guion"));
            Assert.True(RunUntilReal(() => voice.isPlaying));
            AudioClip first = voice.clip;
            Assert.True(Engine.RunUntil(() => Ended, 20));
            // The two speech steps leave two clips in the AudioClipManager.
            Assert.Equal(2, GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<AudioClipManager>().GetAmountClips());

            // With nothing playing the pause button plays the guion again, from its first clip.
            Ended = false;
            // With nothing playing, the pause button plays the guion again, and its first clip is
            // the very same object as before.
            Ui("Btn_Pausar").GetComponent<Button>().onClick.Invoke();
            Engine.Step();
            Assert.Same(first, voice.clip);
            Assert.True(Engine.RunUntil(() => Ended, 20));
        }

        [Fact]
        public void SoundManagerPlaysSoundsAndMusicAndTheToggleSilencesAll()
        {
            var sound = AudioManagerSequence.audManager;
            AudioSource[] sources = Find("AudioManager").GetComponents<AudioSource>();
            // Index 2 plays TarjetaEntra on the first source; index 6 only logs "Invalid index".
            sound.ReproduceSound(2);
            Assert.Equal("TarjetaEntra", sources[0].clip.name);
            Assert.True(sources[0].isPlaying);
            sound.ReproduceSound(6);
            Assert.Contains("Invalid index", Logs);

            // Playing a guion starts the room's music and shows the sound button; the end stops both.
            Start(Wait(0.5f));
            Assert.Equal("Ambiente", sources[1].clip.name);
            Assert.True(sources[1].isPlaying && sound.btnSound.gameObject.activeSelf);
            // Turning sound off stores 1 in sound_state, pauses AudioListener and the music, and
            // shows Reanudar; turning it back on stores 0.
            sound.btnSound.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, PlayerPrefs.GetInt("sound_state"));
            Assert.True(AudioListener.pause);
            Assert.False(sources[1].isPlaying);
            Assert.Equal("Reanudar", sound.btnSound.sprite.name);
            sound.btnSound.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(0, PlayerPrefs.GetInt("sound_state"));
            Assert.True(sources[1].isPlaying);
            // Sound turned off stays off through the end and the next guion.
            sound.btnSound.GetComponent<Button>().onClick.Invoke();
            Assert.True(Engine.RunUntil(() => Ended, 1));
            // The end stops the music and hides the button; the next guion keeps AudioListener
            // paused.
            Assert.False(sources[1].isPlaying || sound.btnSound.gameObject.activeSelf);
            Start(Wait(0.5f));
            Assert.True(AudioListener.pause);

            // Started again with sound saved off, the music stays off until the toggle turns it on.
            PlayerPrefs.SetString("nombreapellido", "Ana");
            // The engine is reset and entered again through the menu, but the stored sound_state
            // still keeps the music off until the toggle is pressed.
            Engine.Reset();
            MenuScene.Open();
            MenuScene.Click("titleMenu/Entrar");
            Assert.True(Engine.RunUntil(() => GameObject.FindGameObjectWithTag("Player") != null, 5));
            sound = AudioManagerSequence.audManager;
            sources = sound.GetComponents<AudioSource>();
            Start(Wait(0.5f));
            Assert.False(sources[1].isPlaying);
            sound.btnSound.GetComponent<Button>().onClick.Invoke();
            Assert.True(Engine.RunUntil(() => Ended, 1));
            Start(Wait(0.5f));
            Assert.True(sources[1].isPlaying);
        }
    }
}
