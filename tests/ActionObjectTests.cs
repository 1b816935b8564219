/*
 * Drives object steps and checks where objects end up: held on bones, handed between avatars, left
 * on places, spawned from a prefab path, eased to a place, animated through their own Animator,
 * built into rooms and played as music. Tests advance the engine and read parents, positions,
 * animator states and audio. Several wrap a Seguimiento in a Conjunta with the step it waits on,
 * so the follow's end depends on that step answering its condition, even when its object is
 * missing.
 */
using System.Linq;
using ProcessTeam.DynamicRooms.BuildingManager;
using Tests.Support;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests
{
    /// <summary>The steps on objects: held, handed, left, spawned, moved, animated; the dynamic
    /// rooms; the music.</summary>
    public class ActionObjectTests : GuionTest
    {
        /// <summary>
        /// Bone path to the head, used under both Director and Cliente so parents can be compared
        /// across avatars.
        /// </summary>
        private const string Head = "Armature/Hips/Spine/Spine1/Spine2/Neck/Head";
        /// <summary>
        /// JSON tail shared by the hold and hand steps: 0.1 up from the bone, unit scale.
        /// </summary>
        private const string Place = ",\"offset\":{\"x\":0,\"y\":0.1,\"z\":0},\"escala\":{\"x\":1,\"y\":1,\"z\":1}";

        [Fact]
        public void AgarrarDarObjetoAndDejarMoveObjectsBetweenBonesAndHandedOnesGoAtTheEnd()
        {
            Start(Spawn("Cliente", "{\"x\":-12,\"y\":0,\"z\":-11}"),
                Step("Accion_Agarrar", "{\"avatar\":\"Director\",\"objeto\":\"Auriculares\",\"parteDelCuerpo\":\"Cabeza\"" + Place + "}"),
                Step("Accion_Agarrar", "{\"avatar\":\"Director\",\"objeto\":\"Carta_Menu\",\"parteDelCuerpo\":\"ManoDerecha\"" + Place + "}"),
                Step("Accion_Agarrar", "{\"avatar\":\"Director\",\"objeto\":\"Carpeta\",\"parteDelCuerpo\":\"ManoDerecha\"" + Place + "}"),
                Wait(1),
                Step("Accion_DarObjeto", "{\"avatarA\":\"Director\",\"avatarB\":\"Cliente\",\"parteDelCuerpo\":\"Cabeza\"" + Place + "}"),
                Wait(1),
                Step("Accion_Dejar", "{\"avatar\":\"Director\",\"ubicacion\":\"Mesa\",\"parteDelCuerpo\":\"ManoDerecha\",\"offset\":{\"x\":0,\"y\":0.1,\"z\":0},\"escala\":{\"x\":1,\"y\":1,\"z\":1}}"),
                Wait(1));
            Engine.RunFor(0.5f);
            GameObject headset = Find("Auriculares"), menu = Find("Carta_Menu");
            // Cabeza parents the headset to the head bone, with the offset kept as its local
            // position.
            Assert.Same(Player.transform.Find(Head), headset.transform.parent);
            Assert.Equal(new Vector3(0, 0.1f, 0), headset.transform.localPosition);
            Assert.Equal("RightHand", menu.transform.parent.name);
            Assert.Equal(new Vector3(-8, 0.8f, -6), Find("Carpeta").transform.position);  // refused: the hand holds the menu

            Engine.RunFor(1);
            // Handing by Cabeza moves the headset to Cliente's head bone.
            Assert.Same(Find("Cliente").transform.Find(Head), headset.transform.parent);
            Engine.RunFor(1);
            // Dejar parents the right hand's object to Mesa.
            Assert.Same(Find("Mesa").transform, menu.transform.parent);
            Assert.True(Vector3.Distance(new Vector3(-8, 0.9f, -6), menu.transform.position) < 1e-4f);  // 0.1 above the table

            // The end deletes what was handed to an avatar and still held; what was left stays.
            Assert.True(Engine.RunUntil(() => Ended, 2));
            // Unity destroys objects at the end of a frame, hence one more step; headset == null
            // uses Unity's equality, which reports a destroyed object as null.
            Engine.Step();
            Assert.True(headset == null);
            Assert.True(menu != null);
        }

        [Fact]
        public void SpawnObjetoReplacesTheObjectOfItsNameUnderItsParent()
        {
            // This local Spawn hides the inherited one; every call clones the Carpeta prefab at
            // yaw 45, with padre present only when parent is not empty.
            string Spawn(string name, string parent, string pos) => Step("Accion_SpawnObjeto",
                $"{{\"nombre\":\"{name}\",\"path\":\"Prefabs/Objetos/Carpeta\",\"posicion\":{pos},\"rotacion\":{{\"x\":0,\"y\":45,\"z\":0}}{parent}}}");
            // A follow ends with the spawn it waits for.
            string follow = Step("Accion_Seguimiento", "{\"avatar\":\"Director\",\"objetivo\":\"Carpeta\",\"condicion\":\"Accion_SpawnObjeto\"}");
            Assert.True(Play(1, Step("Accion_Conjunta", $"[{follow},{Spawn("Carpeta", ",\"padre\":\"Mesa\"", "{\"x\":0,\"y\":0.1,\"z\":0}")}]"),
                Spawn("Lampara", ",\"padre\":\"Ninguno\"", "{\"x\":0,\"y\":0,\"z\":0}"),
                Spawn("Maceta", "", "{\"x\":1,\"y\":0,\"z\":1}")));
            Engine.Step();
            // Single throws if two objects are named Carpeta, so passing shows the old one was
            // replaced, and its position is local to Mesa.
            Transform florero = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Carpeta");
            Assert.Same(Find("Mesa").transform, florero.parent);
            Assert.Equal(new Vector3(0, 0.1f, 0), florero.localPosition);
            // A parent that does not exist means no object is made at all.
            Assert.Null(Find("Lampara"));
            // Without padre, posicion and rotacion are world values.
            Assert.Equal(new Vector3(1, 0, 1), Find("Maceta").transform.position);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 45, 0), Find("Maceta").transform.rotation) < 0.1f);
        }

        [Fact]
        public void MoverObjetoEasesTowardThePlaceOverItsTime()
        {
            Transform florero = Find("Carpeta").transform, target = Find("Escritorio").transform;
            float start = Vector3.Distance(florero.position, target.position), t0 = Time.time;
            Start(Step("Accion_MoverObjeto", "{\"objeto\":\"Carpeta\",\"ubicacion\":\"Escritorio\",\"tiempo\":2}"));
            Engine.RunFor(1);
            float half = Vector3.Distance(florero.position, target.position);
            // Halfway through its time the object is neither still nor arrived: between 10% and
            // 90% of the start distance remains.
            Assert.InRange(half, 0.1f * start, 0.9f * start);
            Assert.True(Engine.RunUntil(() => Ended, 3));
            // It arrives 1.95 to 2.2 seconds after starting, exactly on the place.
            Assert.InRange(Time.time - t0, 1.95f, 2.2f);
            Assert.Equal(target.position, florero.position);

            // Half a second gets there over the half second, not by a jump at its end.
            float far = Vector3.Distance(florero.position, Find("Puerta").transform.position);
            Start(Step("Accion_MoverObjeto", "{\"objeto\":\"Carpeta\",\"ubicacion\":\"Puerta\",\"tiempo\":0.5}"));
            Engine.RunFor(0.4f);
            // At 0.4 of 0.5 seconds under 30% of the distance is left, where a jump at the end
            // would still leave all of it.
            Assert.True(Vector3.Distance(florero.position, Find("Puerta").transform.position) < 0.3f * far);
            Assert.True(Engine.RunUntil(() => Ended, 0.2f));
            // A missing object answers a follow's condition with no.
            string Move(string obj) => Step("Accion_MoverObjeto", $"{{\"objeto\":\"{obj}\",\"ubicacion\":\"Mesa\",\"tiempo\":0}}");
            string follow = Step("Accion_Seguimiento", "{\"avatar\":\"Director\",\"objetivo\":\"Carpeta\",\"condicion\":\"Accion_MoverObjeto\"}");
            // The move of Nada must end without holding up the Conjunta, and the follow still ends
            // within a second.
            Assert.True(Play(1, Step("Accion_Conjunta", $"[{follow},{Move("Nada")},{Move("Carpeta")}]")));
        }

        [Fact]
        public void ReproducirAnimacionObjetoTriggersTheStateAndItsExitEndsTheStep()
        {
            var animator = Find("Archivador").GetComponent<Animator>();
            float t0 = Time.time;
            Start(Step("Accion_ReproducirAnimacionObjeto", "{\"objeto\":\"Archivador\",\"animacion\":\"Abrir\"}"));
            // The trigger starts the Abrir state on layer 0, and leaving it ends the step about
            // two seconds in.
            Assert.True(Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Abrir"), 0.5f));
            Assert.True(Engine.RunUntil(() => Ended, 3));
            Assert.InRange(Time.time - t0, 2, 2.2f);

            Assert.True(Play(0.2f, Step("Accion_ReproducirAnimacionObjeto", "{\"objeto\":\"Nada\",\"animacion\":\"Abrir\"}")));

            // Skipped while its state plays, the step ends once: that state's exit does not end
            // the step played after the skip.
            Start(Step("Accion_ReproducirAnimacionObjeto", "{\"objeto\":\"Archivador\",\"animacion\":\"Abrir\"}"), Wait(0.1f), Wait(3));
            Engine.RunFor(0.5f);
            // After the skip, resuming with PlayScript leaves the final Wait(3) to run its full
            // three seconds; had Abrir's exit, under 1.5 seconds later, ended it, the run would
            // finish well short of that.
            Loader.SetSkippingCounter(2);
            Loader.Skip();
            Engine.RunFor(0.1f);
            t0 = Time.time;
            Loader.PlayScript();
            Assert.True(Engine.RunUntil(() => Ended, 4));
            Assert.InRange(Time.time - t0, 2.95f, 3.2f);
        }

        [Fact]
        public void DinamicRoomBuildsThroughTheBuildingManagerAndRebakesTheNavMesh()
        {
            string Room(string accion, string more) => Step("Accion_DinamicRoom", $"{{\"accion\":\"{accion}\"{more}}}");
            Assert.True(Play(2, Room("CrearBuilding", ",\"nombreObjeto\":\"Oficina\",\"parX\":6,\"parZ\":4,\"escalaX\":2,\"escalaY\":0,\"escalaZ\":2"),
                Room("CrearRoom", ",\"room\":\"Oficina\",\"piso\":0"), Room("UpdateNavMesh", "")));
            // The building appears under the BuildingManager at (2, 0, 2) with floor 0's ground
            // and wall pieces, and the single UpdateNavMesh step bakes the surface on PlayGuion
            // exactly once.
            Transform building = Object.FindObjectOfType<BuildingManager>().transform.Find("Oficina");
            Assert.Equal(new Vector3(2, 0, 2), building.position);
            Assert.NotNull(building.Find("Floor0/Ground"));
            Assert.NotNull(building.Find("Floor0/Wall_3"));
            Assert.Equal(1, Find("PlayGuion").GetComponent<NavMeshSurface>().bakeCount);
        }

        [Fact]
        public void MusicaPlaysATrackOfItsQueueAndEndsAtOnce()
        {
            // The music plays on the AudioManager's second AudioSource; the first carries message
            // sounds.
            AudioSource music = Find("AudioManager").GetComponents<AudioSource>()[1];
            Start(Step("Accion_Musica", "{\"nombrePlaylist\":\"Suspenso\"}"), Wait(1));
            Engine.Step();
            // The Suspenso playlist plays Tension, the step ends at once, and the music has
            // stopped by the time the run ends after the Wait(1).
            Assert.Equal("Tension", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.True(Engine.RunUntil(() => Ended, 1.1f));
            Assert.False(music.isPlaying);

            // An unknown playlist also ends its step at once.
            Assert.True(Play(0.2f, Step("Accion_Musica", "{\"nombrePlaylist\":\"NoExiste\"}")));
        }
    }
}
