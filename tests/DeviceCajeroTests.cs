/*
 * Builds the room pieces the device tests share, then drives one full session at the Cajero object
 * through its own controls. Sala joins a room and spawns the local avatar, and sets the sound
 * player's private fields by reflection. Part, Screen and Shown look up the machine's children
 * afresh on each call. Click does each press and then runs 0.15 s, so the machine reacts before
 * the next press. The single test runs in order, and each stage starts from what the one before
 * left: the idle light, stepping up and Usar, PIN tries, the menu path, the amount pressed on
 * trigger pads, the cash, then leaving.
 */
using System.Linq;
using System.Reflection;
using Photon.Pun;
using Photon.Realtime;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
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
            // One engine step passes between connecting and joining; the join must finish within
            // the limit of 1 given to RunUntil, or the assert fails.
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            PhotonNetwork.JoinOrCreateRoom("Sala", new RoomOptions(), TypedLobby.Default);
            Assert.True(Engine.RunUntil(() => PhotonNetwork.InRoom, 1));
            // Spawned through PhotonNetwork from the resources path, so the local player named Ana
            // owns it.
            GameObject avatar = PhotonNetwork.Instantiate("PhotonPrefabs/Elegible_Avatars/Avatar Template", at, Quaternion.identity);
            Engine.Step();
            return avatar;
        }

        /// <summary>The scene's sound player, with the clips and source set as in the inspector.</summary>
        public static void Sounds()
        {
            var go = new GameObject("AudioManager");
            var sounds = go.AddComponent<AudioManagerSequence>();
            // Writes a private instance field by reflection; a misspelled field name makes
            // GetField return null and the SetValue call throw.
            void Set(string field, object v) => typeof(AudioManagerSequence).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sounds, v);
            Set("aud", go.AddComponent<AudioSource>());
            // Six clips of 0.2 s each.
            Set("audioClips", Enumerable.Range(0, 6).Select(i => Clip(0.2f)).ToList());
        }

        /// <summary>
        /// The length in samples is the seconds times the 8000 Hz rate, mono: Clip(0.2f) gives 1600
        /// samples and Clip(3) gives 24000.
        /// </summary>
        public static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(seconds * 8000), 1, 8000, false);
    }

    public class DeviceCajeroTests : GuionTest
    {
        /// <summary>
        /// Transform.Find returns null for a missing path, so Part can report a child that does not
        /// exist; the check on Part("Plata") relies on this.
        /// </summary>
        private static Transform Part(string path) => Find("Cajero").transform.Find(path);
        /// <summary>
        /// Null when the image has no sprite, through the null-conditional.
        /// </summary>
        private static string Screen() => Part("Cajero Pantalla Compuesta/Imagen").GetComponent<Image>().sprite?.name;
        private static string Shown() => Part("Cajero Pantalla Compuesta/Texto").GetComponent<TextMeshProUGUI>().text;

        /// <summary>A mouse click: a UI button gets the pointer click, a key the engine's OnMouseDown.</summary>
        private static void Click(params string[] buttons)
        {
            foreach (string b in buttons)
            {
                GameObject go = Part(b).gameObject;
                // A Button gets a synthetic pointer click through the event system; any other
                // part, such as a keypad key, gets OnMouseDown by SendMessage.
                if (go.GetComponent<Button>()) ExecuteEvents.Execute(go, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
                else go.SendMessage("OnMouseDown");
                Engine.RunFor(0.15f);
            }
        }

        [Fact]
        public void UserTakesCashFromCardInToCardOutThroughTheMachinesControls()
        {
            Light luz = Part("Luz Tarjeta").GetComponent<Light>();
            // The reads are 2.1 s and then 2 s apart, and each must differ from the one before, so
            // the idle light keeps toggling.
            bool[] idle = { luz.enabled, Run(2.1f, () => luz.enabled), Run(2, () => luz.enabled) };
            Assert.True(idle[0] != idle[1] && idle[1] != idle[2]);

            Camera own = Player.transform.Find("CameraHolder/Camera").GetComponent<Camera>();
            Camera machine = Part("Camera").GetComponent<Camera>();
            Collider monitor = Part("Cajero Pantalla Compuesta").GetComponent<BoxCollider>();
            Vector3 away = Player.transform.position;
            // Placed 1.6 units along z from the machine; at that spot the monitor's collider is
            // expected to switch off.
            Player.transform.position = Find("Cajero").transform.position + new Vector3(0, 0, 1.6f);
            Engine.Step();
            Assert.False(monitor.enabled);

            ScriptCajero atm = Find("Cajero").GetComponent<ScriptCajero>();
            Click("Canvas/Usar");
            Assert.True(machine.enabled && !own.enabled && atm.SiendoUsado());
            Assert.Equal(Part("posicion_user").position, Player.transform.position);
            Assert.Equal("PantallaSesion", Screen());
            Assert.True(Part("CreditCard").GetComponent<Renderer>().enabled && Playing(Part("CreditCard"), "poner"));
            // Once the card is in, the light is off after 2.1 s.
            Engine.RunFor(2.1f);
            Assert.False(luz.enabled);

            // A PIN of three is cleared; yellow erases one character a tick; red ejects the card.
            Click("BotonesTeclado/1", "BotonesTeclado/2", "BotonesTeclado/3", "BotonesTeclado/Verde");
            // A three-digit PIN followed by Verde is cleared, and the session screen stays.
            Assert.Equal(("", "PantallaSesion"), (Shown(), Screen()));
            Click("BotonesTeclado/4", "BotonesTeclado/5", "BotonesTeclado/6");
            // Sent directly instead of through Click, so no 0.15 s passes before the first read;
            // reads at 0.06, 0.18 and 0.30 s find 2, 1 and 0 of the three characters.
            Part("BotonesTeclado/Amarillo").gameObject.SendMessage("OnMouseDown");
            var left = new System.Collections.Generic.List<int> { Run(0.06f, () => Shown().Length) };
            for (int i = 0; i < 2; i++) left.Add(Run(0.12f, () => Shown().Length));
            Assert.Equal(new[] { 2, 1, 0 }, left);
            Click("BotonesTeclado/Rojo");
            Assert.True(Screen() == "PantallaDefault" && Playing(Part("CreditCard"), "sacar"));
            // With the card out, keypad and screen keys leave the text and the screen unchanged.
            Click("BotonesTeclado/1", "BotonesPantalla/SupDer");
            Assert.Equal(("", "PantallaDefault"), (Shown(), Screen()));

            Click("Canvas/Usar", "BotonesTeclado/1", "BotonesTeclado/2", "BotonesTeclado/3", "BotonesTeclado/4");
            // Each of the four digits shows as an asterisk.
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
            // A trigger sphere of radius 0.005, small enough to touch one pad at a time.
            tip.radius = 0.005f;
            tip.isTrigger = true;
            foreach (string pad in new[] { "Boton2", "Boton5", "Boton0" })
            {
                finger.transform.position = Part(pad).position;
                Engine.RunFor(0.15f);
                // Moved off to (9, 9, 9) between pads, so each pad gets a fresh enter; pads 2, 5
                // and 0 give "250".
                finger.transform.position = Vector3.one * 9;
                Engine.RunFor(0.15f);
            }
            Assert.Equal("250", Shown());
            Click("BotonesTeclado/Verde");
            Transform plata = Part("Plata");
            Assert.NotNull(plata);
            // The cash appears at the Billetes point, visible, with its collider on and its "out"
            // animation playing.
            Assert.Equal(Part("Billetes").position, plata.position);
            Assert.True(plata.GetComponent<Renderer>().enabled && plata.GetComponent<BoxCollider>().enabled && Playing(plata, "out"));
            Assert.Equal("PantallaContinuar", Screen());

            // InfIzq on PantallaContinuar ends the session and frees the machine.
            Click("BotonesPantalla/InfIzq");
            Assert.Equal("PantallaDefault", Screen());
            Assert.False(atm.SiendoUsado());
            Click("Canvas/Salir");
            Assert.True(own.enabled && !machine.enabled);
            Player.transform.position = away;
            Engine.Step();
            // Back at the old spot, the monitor's collider is on again.
            Assert.True(monitor.enabled);
        }

        /// <summary>
        /// Compares layer 0's current state of the part's Animator by name.
        /// </summary>
        private static bool Playing(Transform t, string state) => t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        /// <summary>
        /// Advances time first and reads afterwards, so reads written into an array or list
        /// initializer are taken at staggered times, in the order they are written.
        /// </summary>
        private static T Run<T>(float seconds, System.Func<T> read)
        {
            Engine.RunFor(seconds);
            return read();
        }
    }
}
