/*
 * Plays the shipped Woo_Abogada guion through Program.Run with a limit of 600, then checks only
 * the state it leaves behind. The checks cover the clips the AudioClipManager holds, where the
 * client stands, the phone screens under its camera, what the contract and the folder are parented
 * to, the hidden camera operator and one built wall.
 */
using System.Linq;
using Director;
using Example;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The shipped guion, played by the program from the menu to its end.</summary>
    public class GuionWooAbogadaTests : EngineTest
    {
        [Fact]
        public void WooAbogadaPlaysToItsEndWithEveryStepDone()
        {
            Assert.True(Program.Run("Woo_Abogada", 600));

            // Six spoken lines (five said, one typed on the phone), each clip audible.
            var clips = GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<AudioClipManager>()._audioClips;
            Assert.Equal(6, clips.Count);
            // The AudioClipManager keeps every clip it received, so the count of six matches the
            // guion's spoken lines.
            Assert.All(clips, c =>
            {
                // Each clip's samples are copied into a buffer sized to its sample count. A peak
                // absolute value above 0.05 separates a clip with sound from a silent one.
                var samples = new float[c.samples];
                c.GetData(samples, 0);
                Assert.True(samples.Max(Mathf.Abs) > 0.05f);
            });

            Transform cliente = GameObject.Find("Cliente").transform;
            // Standing within 1.1 units of the Ventanilla counts as having walked up to it.
            Assert.True(Vector3.Distance(cliente.position, GameObject.Find("Ventanilla").transform.position) < 1.1f);
            Assert.NotNull(cliente.Find("Camera/Celular/Banco"));
            Assert.NotNull(cliente.Find("Camera/Celular/ChatBanco"));
            Assert.Same(GameObject.Find("Escritorio").transform, GameObject.Find("Contrato").transform.parent);
            Assert.Same(GameObject.Find("Mesa").transform, GameObject.Find("Carpeta").transform.parent);
            Assert.True(Vector3.Distance(GameObject.Find("Carpeta").transform.position, GameObject.Find("Escritorio").transform.position) < 0.3f);
            Assert.All(GameObject.Find("Camarografo").GetComponentsInChildren<SkinnedMeshRenderer>(), r => Assert.False(r.enabled));
            Assert.NotNull(GameObject.Find("BuildingManager/Archivo/Floor0/Wall_0"));
        }
    }
}
