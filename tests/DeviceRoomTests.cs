/*
 * Exercises the avatar's own components after a network spawn, then the Test scene's door, picture
 * viewer and paintings. DeviceRoomTests spawns the avatar through Sala. It checks lip motion
 * against the avatar's AudioSource, the slot rules of its inventory, and walking and looking
 * driven by simulated input, while a second player's avatar stays untouched. DeviceRoomSceneTests
 * uses the loaded scene and its player. Press fires a button's click without an engine step, so
 * effects that wait for the next frame can be told apart from those that happen at once.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DeviceRoomTests : EngineTest
    {
        [Fact]
        public void MouthMovesWhileTheAvatarsVoicePlays()
        {
            GameObject avatar = Sala.Avatar(Vector3.zero);
            var head = avatar.transform.Find("Wolf3D_Head").GetComponent<SkinnedMeshRenderer>();
            var teeth = avatar.transform.Find("Wolf3D_Teeth").GetComponent<SkinnedMeshRenderer>();
            AudioSource voz = avatar.GetComponent<AudioSource>();
            voz.clip = Sala.Clip(0.5f);
            voz.Play();
            var weights = new List<float>();
            for (int i = 0; i < 12; i++)
            {
                Engine.Step();
                weights.Add(head.GetBlendShapeWeight(0));
            }
            // Step by step, the head's first blend shape climbs by 10 up to 100, then falls back
            // by 10.
            Assert.Equal(new float[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 90, 80 }, weights);
            // While the voice plays, the teeth sit at 60.
            Assert.Equal(60, teeth.GetBlendShapeWeight(0));
            Assert.True(Engine.RunUntil(() => !voz.isPlaying, 1));
            Engine.Step();
            // One step after the clip ends, the head is back at 0 and the teeth at -20.
            Assert.Equal(0, head.GetBlendShapeWeight(0));
            Assert.Equal(-20, teeth.GetBlendShapeWeight(0));
        }

        [Fact]
        public void InventoryHoldsOneObjectPerSlotOnItsBone()
        {
            GameObject avatar = Sala.Avatar(Vector3.zero);
            Inventory inventario = avatar.GetComponent<Inventory>();
            Transform Bone(string path) => avatar.transform.Find("Armature/Hips/Spine/Spine1/Spine2/" + path);
            GameObject taza = new GameObject("Taza"), libro = new GameObject("Libro"), gorra = new GameObject("Gorra");
            var offset = new Vector3(0, 0.1f, 0.05f);
            // The cup goes onto the right hand bone with the given offset and rotation, at half
            // scale.
            inventario.EquiparObjeto(taza, offset, Quaternion.Euler(0, 90, 0), Vector3.one / 2, "ManoDerecha");
            inventario.EquiparObjeto(gorra, Vector3.up * 0.2f, Quaternion.identity, Vector3.one, "Cabeza");
            // A second object for an occupied slot is refused and left without a parent.
            inventario.EquiparObjeto(libro, Vector3.zero, Quaternion.identity, Vector3.one, "ManoDerecha");
            Assert.Same(Bone("RightShoulder/RightArm/RightForeArm/RightHand"), taza.transform.parent);
            Assert.Equal(Bone("RightShoulder/RightArm/RightForeArm/RightHand").TransformPoint(offset), taza.transform.position);
            Assert.Equal(Vector3.one / 2, taza.transform.localScale);
            Assert.Same(Bone("Neck/Head"), gorra.transform.parent);
            Assert.Null(libro.transform.parent);           // the right hand is taken
            inventario.EquiparObjeto(libro, Vector3.zero, Quaternion.identity, Vector3.one, "ManoIzquierda");
            Assert.Same(Bone("LeftShoulder/LeftArm/LeftForeArm/LeftHand"), libro.transform.parent);

            // Unequipping returns the held object; an emptied slot or an unknown slot name gives
            // null.
            Assert.Same(taza, inventario.DesequiparObjeto("ManoDerecha"));
            Assert.Null(inventario.DesequiparObjeto("ManoDerecha"));
            Assert.Null(inventario.DesequiparObjeto("Pie"));
            var vaso = new GameObject("Vaso");
            inventario.EquiparObjeto(vaso, Vector3.zero, Quaternion.identity, Vector3.one, "ManoDerecha");
            // The freed slot takes a new object on the same bone.
            Assert.Same(taza.transform.parent, vaso.transform.parent);
        }

        [Fact]
        public void OwnerWalksRunsWithShiftAndLooksWithTheRightButton()
        {
            GameObject avatar = Sala.Avatar(Vector3.zero);
            Camera cam = avatar.transform.Find("CameraHolder/Camera").GetComponent<Camera>();
            // The owner's avatar carries its player's name and the Player tag, and its camera is
            // enabled.
            Assert.True(avatar.name == "Ana" && avatar.CompareTag("Player") && cam.enabled);
            var beto = PhotonServer.PlayerJoins("Beto");
            Engine.Step();
            // The second player's avatar is spawned on Beto's behalf, three units to the right.
            GameObject otro = PhotonServer.InstantiateFor(beto, "PhotonPrefabs/Elegible_Avatars/Avatar Template", Vector3.right * 3, Quaternion.identity);

            Input.SetAxis("Vertical", 1);
            Engine.RunFor(1);
            // About 2 units of z after 1 s of walking.
            Assert.InRange(avatar.transform.position.z, 1.95f, 2.05f);
            Input.SetKey(KeyCode.LeftShift, true);
            Engine.RunFor(1);
            Input.SetKey(KeyCode.LeftShift, false);
            Engine.RunFor(1);
            Input.SetAxis("Vertical", 0);
            // The second with shift adds about 5 units: 2 walking, 5 running and 2 walking again
            // give about 9.
            Assert.InRange(avatar.transform.position.z, 8.8f, 9.1f);
            // Beto's avatar ignores the local input and stays where it was spawned.
            Assert.Equal(Vector3.right * 3, otro.transform.position);
            Assert.Equal("Beto", otro.name);

            Input.SetAxis("Mouse X", 1);
            Input.SetAxis("Mouse Y", 1);
            Engine.RunFor(0.2f);
            // Without the right button, the mouse axes turn nothing.
            Assert.Equal(0, avatar.transform.eulerAngles.y);
            Input.SetMouseButton(1, true);
            Engine.RunFor(0.2f);
            Input.SetMouseButton(1, false);
            Engine.RunFor(0.2f);
            // 0.2 s with the button held turns the body 30 degrees and tilts the camera to 330,
            // that is -30.
            Assert.Equal(30, avatar.transform.eulerAngles.y, 2);
            Assert.Equal(330, cam.transform.localEulerAngles.x, 2);
            Input.SetMouseButton(1, true);
            Engine.RunFor(1);
            // A further second at that rate would pass -90, but the pitch rests at 270.
            Assert.Equal(270, cam.transform.localEulerAngles.x, 2);
        }
    }

    /// <summary>The Test scene's door, picture viewer and paintings.</summary>
    public class DeviceRoomSceneTests : GuionTest
    {
        private static void Press(GameObject button) => ExecuteEvents.Execute(button, new PointerEventData(null), ExecuteEvents.pointerClickHandler);

        [Fact]
        public void DoorCanvasShowsWhileThePlayerIsNearAndTheDoorTurns()
        {
            Transform door = Find("Puerta").transform.Find("Special_Door");
            Canvas canvas = door.Find("Canvas").GetComponent<Canvas>();
            // A plain collider at the door does not bring up the canvas; the player's presence
            // does.
            new GameObject("Caja").AddComponent<BoxCollider>().transform.position = door.position;
            Vector3 away = Player.transform.position;
            Engine.Step();
            Assert.False(canvas.enabled);
            Player.transform.position = door.position;
            Engine.Step();
            Assert.True(canvas.enabled);
            Press(canvas.transform.Find("Abrir").gameObject);
            // The door has not turned straight after the click; it reaches 90 on the next step.
            Assert.Equal(0, door.eulerAngles.y);
            Engine.Step();
            Assert.Equal(90, door.eulerAngles.y, 2);
            Player.transform.position = away;
            Engine.Step();
            Assert.False(canvas.enabled);
        }

        [Fact]
        public void PictureExpandsScaledToTheScreenAndCloses()
        {
            RawImage raw = Ui("Visor").GetComponent<RawImage>();
            GameObject cerrar = Ui("BtnCerrar");
            Assert.False(raw.enabled || cerrar.activeSelf);

            var foto = new Texture2D(2 * Screen.height, 60);
            // The left half, where x is below Screen.height, is red and the right half is blue.
            foto.SetPixels(Enumerable.Range(0, foto.width * 60).Select(i => i % foto.width < Screen.height ? Color.red : Color.blue).ToArray());
            foto.Apply();
            Show_Image_Screen.show_Image_Screen.SetTexture(foto);
            Assert.True(raw.enabled && cerrar.activeSelf);
            Assert.Same(foto, raw.texture);
            // SetTexture resizes the texture in place so that its width equals the screen's
            // height: 2H by 60 becomes H by 30, keeping the aspect.
            Assert.Equal((Screen.height, 30), (foto.width, foto.height));
            Assert.Equal(Color.red, foto.GetPixel(0, 29));
            // The top-left stays red and the bottom-right blue, so the halves keep their sides
            // after scaling.
            Assert.Equal(Color.blue, foto.GetPixel(Screen.height - 1, 0));
            // A tall picture fits the screen's height; a RawImage's picture shows as its scaled copy, the one before goes.
            var alta = new Texture2D(60, 2 * Screen.height);
            Show_Image_Screen.show_Image_Screen.SetTexture(alta);
            // A tall 60 by 2H picture becomes 30 by H, fitted to the screen's height.
            Assert.Equal((30, Screen.height), (alta.width, alta.height));
            var fuente = new GameObject("Fuente").AddComponent<RawImage>();
            fuente.texture = new Texture2D(60, 2 * Screen.height);
            Show_Image_Screen.show_Image_Screen.SetRawImage(fuente);
            Texture copia = raw.texture;
            Assert.Equal((30, Screen.height), (copia.width, copia.height));
            Show_Image_Screen.show_Image_Screen.SetRawImageInversed(fuente);
            Engine.Step();
            // After one step the earlier copy is destroyed and compares equal to null; the new
            // texture is again a copy, not the source's, and H tall.
            Assert.True(copia == null && raw.texture != fuente.texture && raw.texture.height == Screen.height);
            Press(cerrar);
            // BtnCerrar hides the viewer and itself.
            Assert.False(raw.enabled || cerrar.activeSelf);
        }

        [Fact]
        public void PaintingsTakeARandomPictureFromTheFolder()
        {
            // The room loads again: its paintings choose anew.
            Random.InitState(7);
            UnityEngine.SceneManagement.SceneManager.LoadNow("Test");
            Engine.Step();
            Image[] cuadros = Object.FindObjectsOfType<Image>().Where(i => i.name == "Cuadro").ToArray();
            Assert.Equal(2, cuadros.Length);
            Assert.All(cuadros, c => Assert.Matches("^Cuadro[123]$", c.sprite.name));
            // The two paintings take different pictures among Cuadro1, Cuadro2 and Cuadro3.
            Assert.NotEqual(cuadros[0].sprite.name, cuadros[1].sprite.name);
            // No ScriptRandomCuadro is left on them once they have chosen.
            Assert.All(cuadros, c => Assert.Null(c.GetComponent<ScriptRandomCuadro>()));
        }
    }
}
