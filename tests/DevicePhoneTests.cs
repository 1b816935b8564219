/*
 * Drives the avatar's phone through its public calls and checks the chats, the menus and when the
 * phone reports to its observer. The test class is itself the observer: each Notify raises _told,
 * so asserts and waits on _told show when and how often the phone reports. The constructor sets up
 * sounds, a tagged AudioClipManager and the avatar before it points the phone's obs at the test.
 * Screen, Chat and Texts read the phone's child objects afresh on each call.
 */
using System.Linq;
using Director;
using Director.Scripts;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DevicePhoneTests : EngineTest, IObserver
    {
        /// <summary>
        /// Counts the Notify calls received from the phone.
        /// </summary>
        private int _told;
        void IObserver.Notify() => _told++;

        private readonly GameObject _avatar;
        private readonly ScriptCelular _phone;
        private readonly AudioClipManager _clips;

        /// <summary>The avatar with its phone in a room whose director holds the speech clips.</summary>
        public DevicePhoneTests()
        {
            Sala.Sounds();
            // Tagged, and given the speech clips later through AddClip.
            _clips = new GameObject("AudioClipManager") { tag = "AudioClipManager" }.AddComponent<AudioClipManager>();
            _avatar = Sala.Avatar(Vector3.zero);
            _phone = _avatar.GetComponent<ScriptCelular>();
            _phone.obs = this;
        }

        private Transform Screen => _avatar.transform.Find("Camera/Celular");
        private Transform Chat(string name) => Screen.Find("Chat" + name);
        /// <summary>
        /// Skips a chat's first five children and lists the rest; a child with a TextMeshPro,
        /// active or not, gives its text, otherwise its name, as image items do. With 8 children it
        /// reads indices 5, 6 and 7.
        /// </summary>
        private static string[] Texts(Transform chat) => Enumerable.Range(5, chat.childCount - 5)
            .Select(i => chat.GetChild(i).GetComponentInChildren<TextMeshPro>(true)?.text ?? chat.GetChild(i).name).ToArray();

        [Fact]
        public void TextsAndImagesAreSentAndReceivedLongTextsInParts()
        {
            TMP_Text input = Screen.Find("Input/Fondo/Texto").GetComponent<TMP_Text>();
            // A 3 s clip, which is 24000 samples at 8000 Hz.
            _clips.AddClip(Sala.Clip(3));
            _phone.ProcesarTexto(true, "Beto", "Hola Beto", true);
            Engine.Step();
            Transform beto = Chat("Beto");
            Assert.True(Screen.gameObject.activeSelf && beto.gameObject.activeSelf);
            Assert.Equal("Beto", beto.Find("ChatNombre/NombreChat").GetComponent<TextMeshPro>().text);
            // The text first shows in the input field, not yet in the chat.
            Assert.True(Engine.RunUntil(() => input.text == "Hola Beto", 1));
            Assert.Empty(Texts(beto));
            Engine.RunFor(1.5f);
            Assert.Equal("", input.text);
            Assert.Empty(Texts(beto));                      // still speaking: posted when the clip ends
            // The message is posted as MsgEnviado around the time the 3 s clip ends; after that
            // comes one report, and the screen hides.
            Assert.True(Engine.RunUntil(() => Texts(beto).Length == 1, 1.5f));
            Assert.Equal("MsgEnviado(Clone)", beto.GetChild(5).name);
            Assert.True(Engine.RunUntil(() => _told == 1, 2));
            Assert.False(Screen.gameObject.activeSelf);

            const string largo = "Llego tarde a la reunión porque el tren se detuvo media hora entre dos estaciones del centro";
            // The text is 92 characters long; two parts of at most 40 hold only 80, so it needs
            // three.
            _phone.ProcesarTexto(false, "Beto", largo, false);
            Engine.RunFor(6);
            Assert.Equal((1, 3), (_told, Texts(beto).Length));  // the second part shows after the first one's wait
            // One report follows the last part, within 15 more seconds.
            Assert.True(Engine.RunUntil(() => _told == 2, 15));
            string[] parts = Texts(beto).Skip(1).ToArray();
            Assert.True(parts.Length == 3 && parts.All(p => p.Length <= 40), string.Join("|", parts));
            // Joined back together, the parts give the whole text, so the splits lose or add
            // nothing.
            Assert.Equal(largo, string.Concat(parts));

            var foto = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one / 2);
            // A sent image becomes the chat's newest child, an ImgEnviada.
            _phone.ProcesarImagen(true, "Beto", foto, false);
            Engine.Step();
            Assert.Equal("ImgEnviada(Clone)", beto.GetChild(beto.childCount - 1).name);
            Assert.True(Engine.RunUntil(() => _told == 3, 6));
            // A name with no chat yet gets a new chat, and the received image keeps the very same
            // sprite object.
            _phone.ProcesarImagen(false, "Carla", foto, false);
            Engine.Step();
            Transform carla = Chat("Carla");
            Assert.Equal("Carla", carla.Find("ChatNombre/NombreChat").GetComponent<TextMeshPro>().text);
            Assert.Same(foto, carla.GetChild(5).Find("Marco/Imagen").GetComponent<Image>().sprite);
            Assert.True(Engine.RunUntil(() => _told == 4, 6));
            // Six more seconds bring no further report: four calls, four reports.
            Engine.RunFor(6);
            Assert.Equal(4, _told);
        }

        [Fact]
        public void OldItemsGoPastFourAndPauseHoldsTheObserver()
        {
            // With obs null the calls still run; they just report to no one.
            _phone.obs = null;
            for (int i = 1; i <= 6; i++)
            {
                _phone.ProcesarTexto(false, "Beto", "m" + i, false);
                Engine.Step();
            }
            Transform beto = Chat("Beto");
            // Of six messages, five remain and m1 is gone.
            Assert.Equal(new[] { "m2", "m3", "m4", "m5", "m6" }, Texts(beto));
            // Each item sits 0.21 below the one before, from 0.79 down to -0.05, rounded to two
            // places.
            Assert.Equal(new[] { 0.79f, 0.58f, 0.37f, 0.16f, -0.05f }, Enumerable.Range(5, 5).Select(i => Mathf.Round(beto.GetChild(i).localPosition.y * 100) / 100));

            var foto = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2);
            _phone.ProcesarImagen(false, "Beto", foto, false);
            Engine.Step();
            // After the image, only four items remain, and m2 and m3 are gone.
            Assert.Equal(new[] { "m4", "m5", "m6", "ImgRecibida(Clone)" }, Texts(beto));
            Engine.RunFor(6);

            _phone.obs = this;
            _phone.ProcesarTexto(false, "Beto", "¿Vienes?", false);
            // Pausar toggles: it returns true on pausing and false on resuming; while paused, 8 s
            // bring no report and the screen stays up.
            Assert.True(_phone.Pausar());
            Engine.RunFor(8);
            Assert.Equal(0, _told);
            Assert.True(Screen.gameObject.activeSelf);
            Assert.False(_phone.Pausar());
            // Within 1 s of resuming, the report comes and the screen hides.
            Assert.True(Engine.RunUntil(() => _told == 1, 1));
            Assert.False(Screen.gameObject.activeSelf);
        }

        [Fact]
        public void MenusAreCreatedLinkedSwitchedAndRemoved()
        {
            var fondo = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2);
            _phone.CrearMenu("Banco", fondo);
            _phone.CrearMenu("Banco", null);
            _phone.AgregarBotonAMenu("Principal", "Banco");
            _phone.AgregarBotonAMenu("Banco", "Principal");
            _phone.AgregarBotonAMenu("Banco", "Nada");
            Engine.Step();
            _phone.CrearMenu("Tienda", null);
            _phone.AgregarBotonAMenu("Tienda", "Banco");
            Engine.Step();
            // Seven calls give seven reports: two CrearMenu for Banco, three AgregarBotonAMenu,
            // then one of each for Tienda; the repeated create and the button to "Nada" report as
            // well.
            Assert.Equal(7, _told);
            Transform banco = Screen.Find("Banco"), tienda = Screen.Find("Tienda"), principal = Screen.Find("Principal");
            // The first creation's sprite stays; the repeat with null neither replaces it nor adds
            // a second Banco.
            Assert.Same(fondo, banco.GetComponent<Image>().sprite);
            // Buttons are named source-target; the link to "Nada" made no button.
            Assert.Equal(new[] { "Banco-Principal" }, banco.Cast<Transform>().Select(t => t.name));
            Assert.Equal(new[] { "Tienda-Banco" }, tienda.Cast<Transform>().Select(t => t.name));
            Assert.Equal(2, Screen.Cast<Transform>().Count(t => t.name == "Banco" || t.name == "Tienda"));

            _phone.CambiarAMenu("Banco");
            Engine.Step();
            // Right after CambiarAMenu the old menu still shows; the switch lands within 1 s, then
            // a report comes and the screen hides.
            Assert.True(Screen.gameObject.activeSelf && principal.gameObject.activeSelf && !banco.gameObject.activeSelf);
            Engine.RunFor(1);
            Assert.True(banco.gameObject.activeSelf && !principal.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => _told == 8, 6));
            Assert.False(Screen.gameObject.activeSelf);
            _phone.CambiarAMenu("Principal");
            Engine.RunFor(1.1f);
            Assert.True(principal.gameObject.activeSelf && !banco.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => _told == 9, 6));

            _phone.EliminarBotonAMenu("Principal", "Banco");
            _phone.EliminarMenu("Banco");
            Engine.Step();
            // Two more calls give two more reports.
            Assert.Equal(11, _told);
            Assert.Null(Screen.Find("Banco"));
            Assert.Null(principal.Find("Principal-Banco"));
            // Removing Banco also removed Tienda's button to it.
            Assert.Equal(0, tienda.childCount);
        }
    }
}
