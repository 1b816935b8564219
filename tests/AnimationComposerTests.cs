/*
 * Drives the animation composer end to end in the scene opened from the title menu, with the test
 * registered as the avatar's Observer so that `ends` counts each finished block. Small helpers
 * find composer parts by path, send pointer clicks that must be handled, pick animation buttons by
 * label, and read which buttons are hidden and which labels are picked. The single fact walks
 * through filtering, picking, playback options, Stop, Limpiar, saving compositions as JSON under
 * Root, and a restart with Engine.Reset that replays every listed animation. The finally block
 * deletes every saved file, whether or not the asserts pass.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ACTool;
using ACUI;
using Director.Scripts;
using TMPro;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AnimationComposerTests : EngineTest, IObserver
    {
        /// <summary>
        /// Composition names the fact saves; each one is deleted in the finally block, so the list
        /// must name every composition the test writes.
        /// </summary>
        static readonly string[] Saved = { "Prueba_Guardada", "Prueba_Segunda", "Prueba_Otra" };
        /// <summary>
        /// Path where a saved composition is expected on disk, e.g. "Prueba_Guardada" gives
        /// Root/Assets/Resources/ScriptableObjects/AC_Anims_data/Compuest/Base/Prueba_Guardada.json.
        /// </summary>
        static string File_(string name) => Path.Combine(Root, "Assets/Resources/ScriptableObjects/AC_Anims_data/Compuest/Base", name + ".json");

        AnimatorComposerUI ui;
        Animator animator;
        /// <summary>
        /// Number of Notify calls heard so far; the restart loop sets it back to 0 before each
        /// animation so that each one must end exactly once.
        /// </summary>
        int ends;

        void IObserver.Notify() => ends++;

        /// <summary>The composer scene, opened from the title menu; the test hears the end of each block.</summary>
        void Scene()
        {
            MenuScene.Open();
            MenuScene.Click("titleMenu/Compositor");
            ui = AnimatorComposerUI.interfaceController;
            // Set before any block runs; without it Notify is never called and every wait on
            // `ends` times out.
            ui.animCompAvatar.Observer = this;
            animator = ui.animCompAvatar.GetComponent<Animator>();
            // One frame runs before the test reads buttons or sets options.
            Engine.Step();
        }

        /// <summary>
        /// Looks the path up under the composer's own transform; a wrong path makes Find return
        /// null and the call throws.
        /// </summary>
        T Get<T>(string path) => ui.transform.Find(path).GetComponent<T>();
        /// <summary>
        /// Assert.True needs Execute to report a click handler, so clicking an object that takes no
        /// clicks fails the test instead of doing nothing.
        /// </summary>
        static void Click(Component c) => Assert.True(ExecuteEvents.Execute(c.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler));
        void Click(string path) => Click(ui.transform.Find(path));
        /// <summary>
        /// Inactive buttons are included, which is what lets Hidden see them and Pick click a
        /// button whose layer is hidden.
        /// </summary>
        AnimationDataButton[] Buttons() => ui.animDataContent.GetComponentsInChildren<AnimationDataButton>(true);
        /// <summary>
        /// Labels of the inactive buttons, in child order, which Names must reproduce exactly.
        /// </summary>
        string[] Hidden() => Buttons().Where(b => !b.gameObject.activeSelf).Select(b => b.animNameTxt.text).ToArray();
        /// <summary>
        /// Each name clicks the first button with that label; First throws when no button carries
        /// it.
        /// </summary>
        void Pick(params string[] names) { foreach (string n in names) Click(Buttons().First(b => b.animNameTxt.text == n)); }
        /// <summary>
        /// Label of each entry in the picked list, in pick order, read from the first
        /// TextMeshProUGUI under it.
        /// </summary>
        string[] Picked() => ui.animSelectInfoContent.Cast<Transform>().Select(t => t.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
        bool In(int layer, string state) => animator.GetCurrentAnimatorStateInfo(layer).IsName(state);
        /// <summary>
        /// Flattens the library lists of the given layer keys in key order, e.g. ("LegsLayer",
        /// "RightArmLayer") gives all legs clips and then all right-arm clips.
        /// </summary>
        static IEnumerable<string> Names(params string[] layers) => layers.SelectMany(l => AnimationLibrary.instanceLibrary.animations[l]).Select(a => a.nombre);

        void Save(string name)
        {
            // The name is typed into the save field before the Guardar button is clicked.
            Get<TMP_InputField>("Guardar/Nombre").text = name;
            Click("Guardar/Guardar");
        }

        [Fact]
        public void FiltersPicksPlaysStopsClearsAndSavesTwoCompositions()
        {
            try
            {
                Scene();
                var library = AnimationLibrary.instanceLibrary.animations;
                // One button per library clip, in the same order as the library's lists are
                // enumerated.
                Assert.Equal(library.Values.SelectMany(l => l).Select(a => a.nombre), Buttons().Select(b => b.animNameTxt.text));
                Assert.Equal(13, library.Values.Take(9).Sum(l => l.Count));
                // Each filter toggle shows and hides the buttons of its layer only.
                for (int i = 0; i < ui.filtersBtn.Count; i++)
                {
                    // Turning filter i off must hide exactly the buttons of the i-th library key;
                    // the second click turns it back on before the next filter.
                    Click(ui.filtersBtn[i]);
                    Assert.Equal(Names(library.Keys.ElementAt(i)), Hidden());
                    Click(ui.filtersBtn[i]);
                }
                Save(Saved[0]);
                // With nothing picked, saving writes no file.
                Assert.False(File.Exists(File_(Saved[0])));

                // A pick hides its layer.
                Pick("Legs_Neutral_Sentarse", "RightArm_Neutral_Saludar");
                Assert.Equal(new[] { "Legs_Neutral_Sentarse", "RightArm_Neutral_Saludar" }, Picked());
                // Picking a clip hides every button of its layer, the picked ones included.
                Assert.Equal(Names("LegsLayer", "RightArmLayer"), Hidden());
                Click("Opciones/Loop");
                // One repeat; with the speed of 2 the checks below time a block of two passes.
                Get<TMP_InputField>("Opciones/Loops").text = "1";
                Get<Slider>("Opciones/Velocidad").value = 2;
                Get<Slider>("Opciones/Intensidad").value = 0.5f;
                Click("Ejecutar");
                // Two frames let the animator enter the picked states before they are read.
                Engine.Step();
                Engine.Step();
                Assert.True(In(5, "Legs_Neutral_Sentarse") && In(6, "RightArm_Neutral_Saludar"));
                // Both picked layers take the intensity as weight and the animator takes the
                // speed.
                Assert.Equal((0.5f, 0.5f, 2f), (animator.GetLayerWeight(5), animator.GetLayerWeight(6), animator.speed));
                // Two passes (one repeat) of the longer clip, 1.5 s at speed 2, as one block.
                Engine.RunFor(1.3f);
                // At 1.3 s no end has been heard; the next assert requires it before 1.7 s,
                // bracketing the expected 1.5 s.
                Assert.Equal(0, ends);
                Assert.True(Engine.RunUntil(() => ends == 1, 0.4f));
                // When the block ends, the layer weights go back to 0 and the speed to 1.
                Assert.Equal((0f, 0f, 1f), (animator.GetLayerWeight(5), animator.GetLayerWeight(6), animator.speed));

                // Locked (without loop), the pose holds after its end.
                Click("Opciones/Loop");
                Click("Opciones/Lock");
                Click("Ejecutar");
                // Without loop, one pass ends within 0.9 s and is reported as the second end.
                Assert.True(Engine.RunUntil(() => ends == 2, 0.9f));
                Engine.RunFor(1);
                // After the end the weight stays at the intensity while speed 0 freezes the pose.
                Assert.Equal((0.5f, 0f), (animator.GetLayerWeight(5), animator.speed));
                // The frozen state is still the picked clip, stopped before its normalized end.
                Assert.True(In(5, "Legs_Neutral_Sentarse") && animator.GetCurrentAnimatorStateInfo(5).normalizedTime < 1);

                // -1 loops until Stop; Stop ends it without telling the Observer.
                Click("Opciones/Loop");
                Click("Opciones/Lock");
                Get<TMP_InputField>("Opciones/Loops").text = "-1";
                Click("Ejecutar");
                Engine.RunFor(4);
                // Four seconds of an endless loop report no end and keep weight and speed.
                Assert.Equal((2, 0.5f, 2f), (ends, animator.GetLayerWeight(5), animator.speed));
                Click("Detener");
                Engine.RunFor(2);
                // Stop restores weight 0 and speed 1 while `ends` stays at 2.
                Assert.Equal((2, 0f, 1f), (ends, animator.GetLayerWeight(5), animator.speed));

                Click("Limpiar");
                Engine.Step();
                // Limpiar empties the picks, shows every button and turns every filter back on.
                Assert.Empty(Picked());
                Assert.Empty(Hidden());
                Assert.All(ui.filtersBtn, t => Assert.True(t.isOn));

                // A state left running by the replaced block does not end the next one.
                Click("Opciones/Loop");
                Get<Slider>("Opciones/Velocidad").value = 1;
                Get<Slider>("Opciones/Intensidad").value = 1;
                Pick("Torso_Enojo_Inclinar");
                Click("Ejecutar");
                // The torso clip is left running for 0.3 s before Limpiar replaces the block.
                Engine.RunFor(0.3f);
                Click("Limpiar");
                Pick("Legs_Neutral_Sentarse");
                Click("Ejecutar");
                Engine.RunFor(1.2f);
                // At 1.2 s into the second block the count has not moved, so the replaced torso
                // state did not end it; the weight is 1 from the intensity of 1.
                Assert.Equal((2, 1f), (ends, animator.GetLayerWeight(5)));
                Assert.True(Engine.RunUntil(() => ends == 3, 0.5f));

                // Two compositions saved one after the other, each listed under Compuest.
                Click("Limpiar");
                Pick("Face_Tristeza_Llorar", "Torso_Enojo_Inclinar");
                Click("Ejecutar");
                Save(Saved[0]);
                // Saving closes the save panel.
                Assert.False(ui.animSaveContent.activeSelf);
                // Saved again under another name, the first keeps its own button and library entry.
                Click("AbrirGuardar");
                // AbrirGuardar reopens the panel so the same composition can be saved under a
                // second name.
                Save(Saved[2]);
                Click("Limpiar");
                Engine.Step();
                // A saved composition is listed as its own button and can be picked like a clip.
                Pick(Saved[0]);
                Assert.Equal(new[] { Saved[0] }, Picked());
                Assert.Equal(Saved[0], AnimationLibrary.instanceLibrary.GetAnimationData(Saved[0])?.nombre);
                Click("AbrirGuardar");
                Click("Limpiar");
                Pick("RightArm_Neutral_Saludar");
                Click("Ejecutar");
                Click("Limpiar");
                // Saved after Limpiar, following a run of one clip, the composition still produces
                // a file.
                Save(Saved[1]);
                Assert.True(File.Exists(File_(Saved[0])) && File.Exists(File_(Saved[1])));
                Click(ui.filtersBtn[9]);
                // Turning filter 9 off hides the composed entries: one already in the library and
                // then the three saves in the order they were made.
                Assert.Equal(new[] { "Saludo_Sentado", Saved[0], Saved[2], Saved[1] }, Hidden());

                Click("Menu");
                // Menu returns to the title within 5 s.
                Assert.True(Engine.RunUntil(() => GameObject.Find("titleMenu") != null, 5));

                // After a restart, every listed animation plays to its end (at speed 3).
                Engine.Reset();
                // After Engine.Reset the composer reloads the library, so the saved files are read
                // back from disk.
                Scene();
                // The saved composition keeps its clips as trigger and layer pairs, in pick order.
                Assert.Equal(new[] { ("Llorar", 2), ("InclinarTorso", 8) },
                    AnimationLibrary.instanceLibrary.GetAnimationData(Saved[0]).GetAtomicAnimations().Select(a => (a.trigger, a.layer)));
                Get<Slider>("Opciones/Velocidad").value = 3;
                // ToList takes the labels once, before any pick changes which buttons are shown.
                foreach (string name in Buttons().Select(b => b.animNameTxt.text).ToList())
                {
                    ends = 0;
                    Pick(name);
                    Click("Ejecutar");
                    Engine.Step();
                    Engine.Step();
                    // Every clip of the entry, one or many, is the current state on its own layer.
                    Assert.All(AnimationLibrary.instanceLibrary.GetAnimationData(name).GetAtomicAnimations(), a => Assert.True(In(a.layer, a.name), a.name));
                    Assert.True(Engine.RunUntil(() => ends == 1, 0.6f), name);
                    Click("Limpiar");
                }
                ends = 0;

                // Picked with a clip of another layer, a composition's clips play with it as one block.
                Pick(Saved[0], "Legs_Neutral_Agacharse");
                Click("Ejecutar");
                Engine.Step();
                Engine.Step();
                Assert.True(In(2, "Face_Tristeza_Llorar") && In(8, "Torso_Enojo_Inclinar") && In(5, "Legs_Neutral_Agacharse"));
                Assert.True(Engine.RunUntil(() => ends == 1, 0.6f));
            }
            finally
            {
                // File.Delete does not throw for a file that does not exist, so names never saved
                // are skipped.
                foreach (string s in Saved) File.Delete(File_(s));
            }
        }
    }
}
