using System.Linq;
using System.Reflection;
using Photon.Pun;
using Photon.Realtime;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The room's pieces the device tests share, made as the Test scene makes them.</summary>
    internal static class Sala
    {
        /// <summary>The local player's avatar, spawned as PlayerManager does once the room is joined.</summary>
        public static GameObject Avatar(Vector3 at)
        {
            new GameObject("AvatarAvailableList").AddComponent<AvatarAvailableList>();
            PhotonNetwork.NickName = "Ana";
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            PhotonNetwork.JoinOrCreateRoom("Sala", new RoomOptions(), TypedLobby.Default);
            Assert.True(Engine.RunUntil(() => PhotonNetwork.InRoom, 1));
            GameObject avatar = PhotonNetwork.Instantiate("PhotonPrefabs/Elegible_Avatars/Avatar Template", at, Quaternion.identity);
            Engine.Step();
            return avatar;
        }

        /// <summary>The scene's sound player, with the clips and source set as in the inspector.</summary>
        public static void Sounds()
        {
            var go = new GameObject("AudioManager");
            var sounds = go.AddComponent<AudioManagerSequence>();
            void Set(string field, object v) => typeof(AudioManagerSequence).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sounds, v);
            Set("aud", go.AddComponent<AudioSource>());
            Set("audioClips", Enumerable.Range(0, 6).Select(i => Clip(0.2f)).ToList());
        }

        public static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(seconds * 8000), 1, 8000, false);
    }

    public class DeviceCajeroTests : EngineTest
    {
        private GameObject _cajero;

        private GameObject Machine()
        {
            Sala.Sounds();
            new GameObject("Instanciador").AddComponent<ObjectInstantiator>();
            _cajero = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Cajero/Cajero"));
            Engine.Step();
            return _cajero;
        }

        private Transform Part(string path) => _cajero.transform.Find(path);
        private string Screen() => Part("Cajero Pantalla Compuesta/Imagen").GetComponent<Image>().sprite?.name;
        private string Shown() => Part("Cajero Pantalla Compuesta/Texto").GetComponent<TextMeshProUGUI>().text;

        /// <summary>A mouse click on a button: the engine sends OnMouseDown to the clicked object.</summary>
        private void Click(params string[] buttons)
        {
            foreach (string b in buttons)
            {
                Part(b).gameObject.SendMessage("OnMouseDown");
                Engine.RunFor(0.15f);
            }
        }

        [Fact]
        public void PlayerTakesCashWithCardPinMenusAndAmount()
        {
            GameObject cajero = Machine();
            Light luz = Part("Luz Tarjeta").GetComponent<Light>();
            bool[] idle = { luz.enabled, Run(2.1f, () => luz.enabled), Run(2, () => luz.enabled) };
            Assert.Equal(new[] { false, true, false }, idle);

            GameObject avatar = Sala.Avatar(new Vector3(5, 0, 5));
            Camera own = avatar.transform.Find("CameraHolder/Camera").GetComponent<Camera>();
            Camera machine = Part("Camera").GetComponent<Camera>();
            Collider monitor = Part("Cajero Pantalla Compuesta").GetComponent<BoxCollider>();
            avatar.transform.position = new Vector3(0, 0, 1.6f);
            Engine.Step();
            Assert.False(monitor.enabled);

            ScriptCajero atm = cajero.GetComponent<ScriptCajero>();
            atm.UsarCajero();
            Engine.Step();
            Assert.True(machine.enabled && !own.enabled && atm.SiendoUsado());
            Assert.Equal(Part("posicion_user").position, avatar.transform.position);
            Assert.Equal("PantallaSesion", Screen());
            Assert.True(Part("CreditCard").GetComponent<Renderer>().enabled && Playing(Part("CreditCard"), "poner"));
            Engine.RunFor(2.1f);
            Assert.False(luz.enabled);

            Click("BotonesTeclado/1", "BotonesTeclado/2", "BotonesTeclado/3", "BotonesTeclado/4");
            Assert.Equal("****", Shown());
            Click("BotonesTeclado/Verde");
            Assert.Equal("PantallaMenu", Screen());
            Click("BotonesPantalla/SupDer");
            Assert.Equal("PantallaCuentas", Screen());
            Click("BotonesPantalla/SupDer", "BotonesPantalla/InfIzq");
            Assert.Equal("PantallaExtraccionParticular", Screen());

            // The amount is pressed with a finger through the keypad's trigger pads.
            var finger = new GameObject("Dedo");
            var tip = finger.AddComponent<SphereCollider>();
            tip.radius = 0.005f;
            tip.isTrigger = true;
            foreach (string pad in new[] { "Boton2", "Boton5", "Boton0" })
            {
                finger.transform.position = Part(pad).position;
                Engine.RunFor(0.15f);
                finger.transform.position = Vector3.one * 9;
                Engine.RunFor(0.15f);
            }
            Assert.Equal("250", Shown());
            Click("BotonesTeclado/Verde");
            Transform plata = Part("Plata");
            Assert.NotNull(plata);
            Assert.Equal(Part("Billetes").position, plata.position);
            Assert.True(plata.GetComponent<Renderer>().enabled && plata.GetComponent<BoxCollider>().enabled && Playing(plata, "out"));
            Assert.Equal("PantallaContinuar", Screen());

            Click("BotonesPantalla/InfIzq");
            Assert.Equal("PantallaDefault", Screen());
            Assert.False(atm.SiendoUsado());
            atm.OutPlayer();
            Assert.True(own.enabled && !machine.enabled);
            avatar.transform.position = new Vector3(5, 0, 5);
            Engine.Step();
            Assert.True(monitor.enabled);
        }

        [Fact]
        public void WrongPinLengthClearsYellowErasesByTicksRedEjects()
        {
            Machine();
            _cajero.GetComponent<ScriptCajero>().PonerTarjeta();
            Click("BotonesTeclado/1", "BotonesTeclado/2", "BotonesTeclado/3");
            Assert.Equal("***", Shown());
            Click("BotonesTeclado/Verde", "BotonesPantalla/SupDer");
            Assert.Equal("", Shown());
            Assert.Equal("PantallaSesion", Screen());

            Click("BotonesTeclado/4", "BotonesTeclado/5", "BotonesTeclado/6", "BotonesTeclado/7");
            Part("BotonesTeclado/Amarillo").gameObject.SendMessage("OnMouseDown");
            var left = new System.Collections.Generic.List<int> { Run(0.06f, () => Shown().Length) };
            for (int i = 0; i < 3; i++) left.Add(Run(0.12f, () => Shown().Length));
            Assert.Equal(new[] { 3, 2, 1, 0 }, left);

            Click("BotonesTeclado/Rojo");
            Assert.Equal("PantallaDefault", Screen());
            Assert.True(Playing(Part("CreditCard"), "sacar"));
            Click("BotonesTeclado/1", "BotonesPantalla/SupDer");
            Assert.Equal("", Shown());
            Assert.Equal("PantallaDefault", Screen());
        }

        private static bool Playing(Transform t, string state) => t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        private static T Run<T>(float seconds, System.Func<T> read)
        {
            Engine.RunFor(seconds);
            return read();
        }
    }
}
