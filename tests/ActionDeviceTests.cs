/*
 * Drives the phone and cash-machine steps and checks what they leave behind. Phone tests queue
 * Aplicacion or Celular steps and inspect the children built under the player's Camera/Celular
 * object, such as menus, buttons, chat windows and message bubbles, along with the sounds and
 * voice clips played. The cash-machine test reads ScriptCajero.SiendoUsado before and after its
 * steps and pairs a follow with steps on a missing machine.
 */
using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The steps on the avatar's phone (ScriptCelular) and on the cash machine (ScriptCajero).</summary>
    public class ActionDeviceTests : GuionTest
    {
        /// <summary>
        /// llegada is blank for steps that need no target menu, and imagen defaults to the sprite
        /// name checked below.
        /// </summary>
        private static string App(string accion, string partida, string llegada = "", string imagen = "FondoBanco") => Step("Accion_Aplicacion",
            $"{{\"avatar\":\"Director\",\"accion\":\"{accion}\",\"menuPartida\":\"{partida}\",\"menuLlegada\":\"{llegada}\",\"imagen\":\"{imagen}\"}}");

        [Fact]
        public void AplicacionBuildsLinksShowsAndRemovesPhoneMenus()
        {
            Transform phone = Player.transform.Find("Camera/Celular");
            // Tienda is switched to before it exists, then built, linked, removed and built again
            // without a link, so the last switch finds a Tienda with no button leading to it.
            Start(App("CrearMenu", "Banco"), App("CrearBoton", "Principal", "Banco"), App("CambiarAMenu", "Banco"),
                App("EliminarBoton", "Principal", "Banco"), App("EliminarMenu", "Banco"),
                App("CambiarAMenu", "Tienda"), App("CrearMenu", "Tienda"), App("CrearBoton", "Principal", "Tienda"),
                App("EliminarMenu", "Tienda"), App("CrearMenu", "Tienda"), App("CambiarAMenu", "Tienda"));
            Engine.Step();
            Transform banco = phone.Find("Banco");
            Assert.Equal("FondoBanco", banco.GetComponent<Image>().sprite.name);
            // A button is named after its two menus, start then target, and sits under the start
            // menu.
            Assert.NotNull(phone.Find("Principal/Principal-Banco"));
            // The phone shows the current menu, a second later the one the button leads to.
            Assert.True(phone.gameObject.activeSelf && phone.Find("Principal").gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => banco.gameObject.activeSelf, 1.1f));
            Assert.False(Ended);
            // A switch to a missing menu, then one to a new Tienda (the removed one's link went with it), each end their step.
            Assert.True(Engine.RunUntil(() => Ended, 6));
            Assert.False(phone.gameObject.activeSelf);
            // Unity destroys objects at the end of a frame, so one more step runs before Find can
            // report them gone.
            Engine.Step();
            Assert.Null(phone.Find("Principal/Principal-Banco"));
            Assert.Null(phone.Find("Banco"));
            Assert.Null(phone.Find("Principal/Principal-Tienda"));
        }

        [Fact]
        public void CelularShowsAReceivedImageThenSpeaksASentText()
        {
            Transform phone = Player.transform.Find("Camera/Celular");
            // The chat window takes its name from the sender, as ChatCliente and ChatNotaria
            // below.
            string Msg(string tipo, string dir, string more, string de = "Cliente") => Step("Accion_Celular",
                $"{{\"avatar\":\"Director\",\"remitente\":\"{de}\",\"tipoMsg\":\"{tipo}\",\"direccion\":\"{dir}\",\"genero\":\"Mujer\"{more}}}");
            // largo repeats the link twice, long enough to be split into several bubbles.
            const string link = "https://www.notaria-del-centro.cl/documentos/2024/contrato-firmado", largo = link + " y " + link;
            Start(Msg("Imagen", "Recibir", ",\"imagen\":\"FotoDocumento\""), Msg("Texto", "Enviar", ",\"texto\":\"Le mando el contrato firmado\""),
                Msg("Texto", "Recibir", $",\"texto\":\"{largo}\"", "Notaria"),
                Step("Accion_Hablar", "{\"avatar\":\"Director\",\"texto\":\"Ya casi llego\",\"genero\":\"Mujer\"}"));
            Assert.True(RunUntilReal(() => phone.Find("ChatCliente") != null));
            Transform chat = phone.Find("ChatCliente");
            Image image = chat.Find("ImgRecibida(Clone)/Marco/Imagen").GetComponent<Image>();
            Assert.Equal("FotoDocumento", image.sprite.name);
            // A received message plays its sound on the AudioManager's first AudioSource.
            Assert.Equal("MsgRecibido", Find("AudioManager").GetComponent<AudioSource>().clip.name);

            // The sent text is spoken on the avatar, then posted as a bubble.
            var voice = Player.GetComponent<AudioSource>();
            Assert.True(Engine.RunUntil(() => voice.isPlaying, 6));
            Assert.True(Engine.RunUntil(() => chat.Cast<Transform>().Any(c => c.name == "MsgEnviado(Clone)"), 10));
            Assert.Equal("Le mando el contrato firmado", chat.Find("MsgEnviado(Clone)/Texto").GetComponent<TMPro.TextMeshPro>().text);

            // A text with long links arrives in parts and speaks its own clip; the next line keeps its own.
            var clips = Find("AudioClipManager").GetComponent<Director.AudioClipManager>()._audioClips;
            Assert.True(Engine.RunUntil(() => phone.Find("ChatNotaria") != null, 5));
            // Spoken lines take clips in order: 0 for the sent text, 1 for the received long text,
            // 2 for the later Hablar line.
            Assert.Same(clips[1], voice.clip);
            var subtitle = GameObject.FindGameObjectWithTag("SugerenciaGL").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.True(Engine.RunUntil(() => subtitle.text == "Director: Ya casi llego", 60));
            Assert.True(voice.isPlaying && voice.clip == clips[2]);
            // The chat's children past its first five are read as the long text's parts.
            string[] parts = phone.Find("ChatNotaria").Cast<Transform>().Skip(5).Select(c => c.Find("Texto").GetComponent<TMPro.TextMeshPro>().text).ToArray();
            // Four parts of at most 40 characters whose concatenation is the whole text, so the
            // split drops and adds nothing.
            Assert.True(parts.Length == 4 && parts.All(p => p.Length <= 40), string.Join("|", parts));
            Assert.Equal(largo, string.Concat(parts));
            Assert.True(Engine.RunUntil(() => Ended, 10));
            Assert.False(phone.gameObject.activeSelf);
        }

        [Fact]
        public void CajeroPutsTheCardInAndTakesItOut()
        {
            var atm = Find("Cajero").GetComponent<ScriptCajero>();
            string Op(string op) => Step("Accion_Cajero", $"{{\"cajero\":\"Cajero\",\"operacion\":\"{op}\"}}");
            Start(Op("PonerTarjeta"), Wait(0.5f), Op("SacarTarjeta"), Step("Accion_Cajero", "{\"cajero\":\"Ninguno\",\"operacion\":\"PonerTarjeta\"}"));
            Engine.Step();
            // One frame after PonerTarjeta the machine is in use; by the end SacarTarjeta has
            // freed it and the step on Ninguno has not changed that.
            Assert.True(atm.SiendoUsado());
            Assert.True(Engine.RunUntil(() => Ended, 1));
            Assert.False(atm.SiendoUsado());

            // A follow waiting for the machine passes over a step on a missing one.
            string follow = Step("Accion_Seguimiento", "{\"avatar\":\"Director\",\"objetivo\":\"Cajero\",\"condicion\":\"Accion_Cajero\"}");
            // The Cajero step on Nadie, which has no operacion either, must not hold up the
            // Conjunta; everything ends within a second.
            Assert.True(Play(1, Step("Accion_Conjunta", $"[{follow},{Step("Accion_Cajero", "{\"cajero\":\"Nadie\"}")},{Op("SacarTarjeta")}]")));
        }
    }
}
