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
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AnimationComposerTests : EngineTest, IObserver
    {
        const string Saved = "Prueba_Guardada";
        static readonly string SavedFile = Path.Combine(Root, "Assets/Resources/ScriptableObjects/AC_Anims_data/Compuest/Base", Saved + ".json");

        AnimatorComposerUI ui;
        AnimationComposer composer;
        Animator animator;
        int ends;

        void IObserver.Notify() => ends++;

        /// <summary>The composer scene (library, preview avatar, UI) with the listeners its controls call.</summary>
        void Scene()
        {
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/AnimationComposer/AnimationComposer"));
            ui = AnimatorComposerUI.interfaceController;
            composer = ui.animCompAvatar;
            animator = composer.GetComponent<Animator>();
            Get<Button>("Ejecutar").onClick.AddListener(ui.ExecuteAnimationSelected);
            Get<Button>("Detener").onClick.AddListener(ui.StopAnimationOnAvatar);
            Get<Button>("Limpiar").onClick.AddListener(ui.ClearSelectedAnims);
            Get<Button>("Guardar/Guardar").onClick.AddListener(ui.SaveCompuestAnimation);
            foreach (Toggle t in ui.filtersBtn) t.onValueChanged.AddListener(_ => ui.UpdateUIAnimData());
            Get<TMP_InputField>("Opciones/Loops").onValueChanged.AddListener(_ => ui.UpdateLoopValue());
            Get<Slider>("Opciones/Velocidad").onValueChanged.AddListener(_ => ui.UpdateSpeedValue());
            Get<Slider>("Opciones/Intensidad").onValueChanged.AddListener(_ => ui.UpdateIntensityValue());
            Engine.Step();
        }

        T Get<T>(string path) => ui.transform.Find(path).GetComponent<T>();
        void Click(string path) => ExecuteEvents.Execute(ui.transform.Find(path).gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        AnimationDataButton[] Buttons() => ui.animDataContent.GetComponentsInChildren<AnimationDataButton>(true);
        string[] Hidden() => Buttons().Where(b => !b.gameObject.activeSelf).Select(b => b.animNameTxt.text).ToArray();
        void Pick(string name) => Buttons().First(b => b.animNameTxt.text == name).SelectAnimationData();
        string[] Picked() => ui.animSelectInfoContent.Cast<Transform>().Select(t => t.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
        bool In(int layer, string state) => animator.GetCurrentAnimatorStateInfo(layer).IsName(state);
        static IEnumerable<string> Names(params string[] layers) => layers.SelectMany(l => AnimationLibrary.instanceLibrary.animations[l]).Select(a => a.nombre);

        [Fact]
        public void ComposerListsByLayerPicksOnePerLayerPlaysStopsAndClears()
        {
            Scene();
            var library = AnimationLibrary.instanceLibrary.animations;
            Assert.Equal(library.Values.SelectMany(l => l).Select(a => a.nombre), Buttons().Select(b => b.animNameTxt.text));
            Assert.Equal(13, library.Values.Take(9).Sum(l => l.Count));
            // Each filter toggle shows and hides the buttons of its layer only.
            for (int i = 0; i < ui.filtersBtn.Count; i++)
            {
                ui.filtersBtn[i].isOn = false;
                Assert.Equal(Names(library.Keys.ElementAt(i)), Hidden());
                ui.filtersBtn[i].isOn = true;
            }

            // A pick hides its layer; a second pick on that layer is ignored.
            Pick("Legs_Neutral_Sentarse");
            Pick("Agachado");
            Pick("RightArm_Neutral_Saludar");
            Assert.Equal(new[] { "Legs_Neutral_Sentarse", "RightArm_Neutral_Saludar" }, Picked());
            Assert.Equal(Names("LegsLayer", "RightArmLayer"), Hidden());

            Get<Toggle>("Opciones/Loop").isOn = true;
            Get<TMP_InputField>("Opciones/Loops").text = "1";
            Get<Slider>("Opciones/Velocidad").value = 2;
            Get<Slider>("Opciones/Intensidad").value = 0.5f;
            composer.Observer = this;
            Click("Ejecutar");
            Engine.Step();
            Engine.Step();
            Assert.True(In(5, "Legs_Neutral_Sentarse") && In(6, "RightArm_Neutral_Saludar"));
            Assert.Equal((0.5f, 0.5f, 2f), (animator.GetLayerWeight(5), animator.GetLayerWeight(6), animator.speed));
            // Two passes (one repeat) of the longer clip, 1.5 s at speed 2, as one block.
            Engine.RunFor(1.3f);
            Assert.Equal(0, ends);
            Assert.True(Engine.RunUntil(() => ends == 1, 0.4f));
            Assert.Equal((0f, 0f, 1f), (animator.GetLayerWeight(5), animator.GetLayerWeight(6), animator.speed));

            // Locked (without loop), the pose holds after its end.
            Get<Toggle>("Opciones/Loop").isOn = false;
            Get<Toggle>("Opciones/Lock").isOn = true;
            Click("Ejecutar");
            Assert.True(Engine.RunUntil(() => ends == 2, 0.9f));
            Engine.RunFor(1);
            Assert.Equal((0.5f, 0f), (animator.GetLayerWeight(5), animator.speed));
            Assert.True(In(5, "Legs_Neutral_Sentarse") && animator.GetCurrentAnimatorStateInfo(5).normalizedTime < 1);

            // -1 loops until Stop; Stop ends it without telling the Observer.
            Get<Toggle>("Opciones/Loop").isOn = true;
            Get<TMP_InputField>("Opciones/Loops").text = "-1";
            Click("Ejecutar");
            Engine.RunFor(4);
            Assert.Equal((2, 0.5f, 2f), (ends, animator.GetLayerWeight(5), animator.speed));
            Click("Detener");
            Engine.RunFor(2);
            Assert.Equal((2, 0f, 1f), (ends, animator.GetLayerWeight(5), animator.speed));
            Assert.True(animator.GetCurrentAnimatorStateInfo(5).normalizedTime > 1);

            Click("Limpiar");
            Engine.Step();
            Assert.Empty(Picked());
            Assert.Empty(Hidden());
            Assert.All(ui.filtersBtn, t => Assert.True(t.isOn));
            Pick("Agachado");
            Assert.Equal(new[] { "Agachado" }, Picked());
        }

        [Fact]
        public void SavedCompositionIsWrittenListedAndPlaysAfterRestart()
        {
            try
            {
                Scene();
                Get<TMP_InputField>("Guardar/Nombre").text = Saved;
                Click("Guardar/Guardar");
                Assert.False(File.Exists(SavedFile));

                Pick("Face_Tristeza_Llorar");
                Pick("Torso_Enojo_Inclinar");
                Click("Ejecutar");
                Click("Limpiar");
                Click("Guardar/Guardar");
                Assert.True(File.Exists(SavedFile));
                Assert.False(ui.animSaveContent.activeSelf);
                Assert.Equal(Saved, Buttons().Last().animNameTxt.text);
                ui.filtersBtn[9].isOn = false;
                Assert.Equal(new[] { "Saludo_Sentado", Saved }, Hidden());

                Engine.Reset();
                Scene();
                var saved = AnimationLibrary.instanceLibrary.GetAnimationData(Saved);
                Assert.Equal(new[] { ("Llorar", 2), ("InclinarTorso", 8) }, saved.GetAtomicAnimations().Select(a => (a.trigger, a.layer)));
                Assert.Contains(Saved, Buttons().Select(b => b.animNameTxt.text));

                // Picked with a clip of another layer, the composition's clips play with it as one block.
                Pick(Saved);
                Pick("Legs_Neutral_Agacharse");
                composer.Observer = this;
                Click("Ejecutar");
                Engine.Step();
                Engine.Step();
                Assert.True(In(2, "Face_Tristeza_Llorar") && In(8, "Torso_Enojo_Inclinar") && In(5, "Legs_Neutral_Agacharse"));
                Assert.True(Engine.RunUntil(() => ends == 1, 1.2f));
            }
            finally
            {
                File.Delete(SavedFile);
            }
        }

        [Fact]
        public void EveryClipAndShippedCompositionPlaysToItsEndAndEnlazarRestsInItsPose()
        {
            Scene();
            foreach (AnimationDataBase anim in AnimationLibrary.instanceLibrary.animations.Values.SelectMany(l => l))
            {
                ends = 0;
                composer.Observer = this;
                composer.ExecuteAnimation(anim.nombre, speed: 4);
                Engine.Step();
                Engine.Step();
                Assert.All(anim.GetAtomicAnimations(), a => Assert.True(In(a.layer, a.name), a.name));
                Assert.True(Engine.RunUntil(() => ends == 1, 0.4f), anim.nombre);
            }

            // Accion_ReproducirAnimacion with Enlazar: a crouch ends in "Agachado", looping until cleared.
            var step = new Accion_ReproducirAnimacion { Data = "{\"avatar\":\"PreviewAvatar\",\"animacion\":\"Legs_Neutral_Agacharse\",\"enlazar\":true}" };
            step.Configure(null, this);
            ends = 0;
            step.Execute().MoveNext();
            Assert.True(Engine.RunUntil(() => ends == 1, 1.1f));
            Engine.RunFor(2.5f);
            Assert.True(In(5, "Agachado") && animator.GetCurrentAnimatorStateInfo(5).normalizedTime < 1);
            Assert.Equal(1, ends);
        }

        [Fact]
        public void BlocksPlayInOrderLockHoldsClearDropsAndLeftoverStatesDoNotEndTheNext()
        {
            Scene();
            composer.Observer = this;
            composer.ExecuteAnimation("Face_Alegria_Sonreir");
            composer.ExecuteAnimation("Legs_Neutral_Sentado", false, -1, true);
            // Another avatar's composer has a queue of its own.
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/AnimationComposer/PreviewAvatar")).GetComponent<AnimationComposer>().ClearAnims();
            Engine.RunFor(0.3f);
            Assert.False(In(5, "Legs_Neutral_Sentado"));
            Assert.True(Engine.RunUntil(() => ends == 1, 0.5f));
            Engine.Step();
            Engine.Step();
            Assert.True(In(5, "Legs_Neutral_Sentado"));

            // The locked pose holds on its last frame until the next block comes.
            Assert.True(Engine.RunUntil(() => ends == 2, 1.1f));
            float held = animator.GetCurrentAnimatorStateInfo(5).normalizedTime;
            Engine.RunFor(2);
            Assert.Equal((2, held, 1f), (ends, animator.GetCurrentAnimatorStateInfo(5).normalizedTime, animator.GetLayerWeight(5)));
            composer.ExecuteAnimation("Torso_Enojo_Inclinar");
            Engine.Step();
            Engine.Step();
            Assert.Equal((1f, 0f, 1f), (animator.speed, animator.GetLayerWeight(5), animator.GetLayerWeight(8)));

            // ClearAnims drops the queue and stops the block, telling no one.
            composer.ExecuteAnimation("Agachado");
            composer.ClearAnims();
            Engine.RunFor(2);
            Assert.Equal((2, 0f), (ends, animator.GetLayerWeight(8)));
            Assert.True(In(5, "Legs_Neutral_Sentado"));

            // The cleared block's state still runs out, and its end signal is not the new block's.
            composer.ExecuteAnimation("Torso_Enojo_Inclinar");
            Engine.RunFor(0.3f);
            composer.ClearAnims();
            composer.ExecuteAnimation("Legs_Neutral_Sentarse");
            Engine.RunFor(1.2f);
            Assert.Equal((2, 1f), (ends, animator.GetLayerWeight(5)));
            Assert.True(Engine.RunUntil(() => ends == 3, 0.5f));
        }
    }
}
