using Example;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Support
{
    /// <summary>The Menu scene as the program starts it, and clicks on the controls of any scene.</summary>
    public static class MenuScene
    {
        public static void Open()
        {
            Scenes.Register();
            SceneManager.LoadNow("Menu");
            Assert.True(Engine.RunUntil(() => GameObject.Find("titleMenu") != null, 5));
        }

        /// <summary>Waits until the title menu shows again with the client back in the lobby.</summary>
        public static bool BackAtTitle() => Engine.RunUntil(() => GameObject.Find("titleMenu") != null && PhotonNetwork.InLobby, 5);

        /// <summary>Clicks the active control at the path (e.g. "titleMenu/Opciones"), then runs a frame.</summary>
        public static void Click(string path)
        {
            Assert.True(ExecuteEvents.Execute(GameObject.Find(path), new PointerEventData(null), ExecuteEvents.pointerClickHandler));
            Engine.Step();
        }
    }
}
