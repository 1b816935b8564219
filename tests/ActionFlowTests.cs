using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The steps that wait or run other steps: Esperar, Conjunta, Secuencial, Seguimiento.</summary>
    public class ActionFlowTests : GuionTest
    {
        private static string Snap(string obj, string place) => Step("Accion_MoverObjeto", $"{{\"objeto\":\"{obj}\",\"ubicacion\":\"{place}\",\"tiempo\":0}}");

        [Fact]
        public void EsperarWaitsItsTime()
        {
            float t0 = Time.time;
            Assert.True(Play(5, Wait(2)));
            Assert.InRange(Time.time - t0, 1.95f, 2.2f);
        }

        [Fact]
        public void ConjuntaRunsChildrenAtOnceAndReportsOnceWhenAllEnd()
        {
            float t0 = Time.time;
            Start(Step("Accion_Conjunta", $"[{Wait(1)},{Wait(2)},{Snap("Carpeta", "Escritorio")}]"), Wait(1));
            Engine.Step();
            Assert.Equal(Find("Escritorio").transform.position, Find("Carpeta").transform.position);
            // One report after the longest child: the last wait still takes its whole second.
            Assert.True(Engine.RunUntil(() => Ended, 5));
            Assert.InRange(Time.time - t0, 2.95f, 3.2f);
        }

        [Fact]
        public void SecuencialRunsChildrenInOrderAndSkipsTheRest()
        {
            Start(Step("Accion_Secuencial", $"[{Snap("Carpeta", "Escritorio")},{Wait(1)},{Snap("Carpeta", "Puerta")}]"));
            Engine.RunFor(0.5f);
            Assert.Equal(Find("Escritorio").transform.position, Find("Carpeta").transform.position);
            Assert.True(Engine.RunUntil(() => Ended, 3));
            Assert.Equal(Find("Puerta").transform.position, Find("Carpeta").transform.position);

            // Skipping the sequence skips each child in turn: the long wait ends at once and the
            // object still lands where the last child puts it.
            Load(Step("Accion_Secuencial", $"[{Wait(30)},{Snap("Carpeta", "Mesa")}]"), Wait(0.1f));
            Loader.SetSkippingCounter(1);
            Loader.Skip();
            Engine.Step();
            Assert.Equal(Find("Mesa").transform.position, Find("Carpeta").transform.position);
        }

        [Fact]
        public void SeguimientoFollowsTheWalkerAndEndsWithItsStep()
        {
            string walk = Walk("Cliente", "Puerta");
            string follow = Step("Accion_Seguimiento", "{\"avatar\":\"Director\",\"objetivo\":\"Cliente\",\"condicion\":\"Accion_MoverAvatar\"}");
            Start(Spawn("Cliente", "{\"x\":-12,\"y\":0,\"z\":-12}"), Step("Accion_Conjunta", $"[{follow},{walk}]"), Wait(1));
            Engine.RunFor(2);
            Transform director = Player.transform, cliente = Find("Cliente").transform;
            Vector3 toward = (cliente.position - director.position).normalized;
            Assert.True(Vector3.Dot(director.forward, toward) > 0.99f);
            Assert.True(Engine.RunUntil(() => Ended, 20));
            Assert.True(Vector3.Distance(cliente.position, Find("Puerta").transform.position) < 1.1f);

            // Following a missing avatar ends at once, reporting once, and waits for no later step.
            float t0 = Time.time;
            Assert.True(Play(3, Step("Accion_Seguimiento", "{\"avatar\":\"Nadie\",\"objetivo\":\"Carpeta\",\"condicion\":\"Accion_Esperar\"}"), Wait(1), Wait(1)));
            Assert.InRange(Time.time - t0, 1.95f, 2.2f);
        }
    }
}
