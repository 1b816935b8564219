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
        private static string App(string accion, string partida, string llegada = "", string imagen = "FondoBanco") => Step("Accion_Aplicacion",
            $"{{\"avatar\":\"Director\",\"accion\":\"{accion}\",\"menuPartida\":\"{partida}\",\"menuLlegada\":\"{llegada}\",\"imagen\":\"{imagen}\"}}");

        [Fact]
        public void AplicacionBuildsLinksShowsAndRemovesPhoneMenus()
        {
            Transform phone = Player.transform.Find("Camera/Celular");
            Start(App("CrearMenu", "Banco"), App("CrearBoton", "Principal", "Banco"), App("CambiarAMenu", "Banco"),
                App("EliminarBoton", "Principal", "Banco"), App("EliminarMenu", "Banco"));
            Engine.Step();
            Transform banco = phone.Find("Banco");
            Assert.Equal("FondoBanco", banco.GetComponent<Image>().sprite.name);
            Assert.NotNull(phone.Find("Principal/Principal-Banco"));
            // The phone shows the current menu, a second later the one the button leads to.
            Assert.True(phone.gameObject.activeSelf && phone.Find("Principal").gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => banco.gameObject.activeSelf, 1.1f));
            Assert.False(Ended);
            Assert.True(Engine.RunUntil(() => Ended, 6));
            Assert.False(phone.gameObject.activeSelf);
            Engine.Step();
            Assert.Null(phone.Find("Principal/Principal-Banco"));
            Assert.Null(phone.Find("Banco"));
        }

        [Fact]
        public void CelularShowsAReceivedImageThenSpeaksASentText()
        {
            Transform phone = Player.transform.Find("Camera/Celular");
            string Msg(string tipo, string dir, string more) => Step("Accion_Celular",
                $"{{\"avatar\":\"Director\",\"remitente\":\"Cliente\",\"tipoMsg\":\"{tipo}\",\"direccion\":\"{dir}\",\"genero\":\"Mujer\"{more}}}");
            Start(Msg("Imagen", "Recibir", ",\"imagen\":\"FotoDocumento\""), Msg("Texto", "Enviar", ",\"texto\":\"Le mando el contrato firmado\""));
            Assert.True(RunUntilReal(() => phone.Find("ChatCliente") != null));
            Transform chat = phone.Find("ChatCliente");
            Image image = chat.Find("ImgRecibida(Clone)/Marco/Imagen").GetComponent<Image>();
            Assert.Equal("FotoDocumento", image.sprite.name);
            Assert.Equal("MsgRecibido", Find("AudioManager").GetComponent<AudioSource>().clip.name);

            // The sent text is spoken on the avatar, then posted as a bubble.
            var voice = Player.GetComponent<AudioSource>();
            Assert.True(Engine.RunUntil(() => voice.isPlaying, 6));
            Assert.True(Engine.RunUntil(() => chat.Cast<Transform>().Any(c => c.name == "MsgEnviado(Clone)"), 10));
            Assert.Equal("Le mando el contrato firmado", chat.Find("MsgEnviado(Clone)/Texto").GetComponent<TMPro.TextMeshPro>().text);
            Assert.True(Engine.RunUntil(() => Ended, 3));
            Assert.False(phone.gameObject.activeSelf);
        }

        [Fact]
        public void CajeroPutsTheCardInAndTakesItOut()
        {
            var atm = Find("Cajero").GetComponent<ScriptCajero>();
            string Op(string op) => Step("Accion_Cajero", $"{{\"cajero\":\"Cajero\",\"operacion\":\"{op}\"}}");
            Start(Op("PonerTarjeta"), Wait(0.5f), Op("SacarTarjeta"), Step("Accion_Cajero", "{\"cajero\":\"Ninguno\",\"operacion\":\"PonerTarjeta\"}"));
            Engine.Step();
            Assert.True(atm.SiendoUsado());
            Assert.True(Engine.RunUntil(() => Ended, 1));
            Assert.False(atm.SiendoUsado());
        }
    }
}
