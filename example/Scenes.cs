// The scenes of the game as code that creates their objects, with the components, tags, names and
// fields the scripts look up (the host's part: Unity would load them from scene files).
using System;
using System.Collections.Generic;
using ACTool;
using Director;
using Director.Manager;
using Menu;
using Photon.Pun;
using ProcessTeam.DynamicRooms.BuildingManager;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Example
{
    public static class Scenes
    {
        /// <summary>Menu at build index 0, Test at 1, the director interface at 2, the animation composer at 3.</summary>
        public static void Register()
        {
            UnityEngine.SceneManagement.SceneManager.RegisterScene("Menu", BuildMenu);
            UnityEngine.SceneManagement.SceneManager.RegisterScene("Test", BuildTest);
            UnityEngine.SceneManagement.SceneManager.RegisterScene("Director", () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/DirectorInterfaz/EscenaDirector")));
            UnityEngine.SceneManagement.SceneManager.RegisterScene("AnimationComposer", () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/AnimationComposer/AnimationComposer")));
        }

        public static GameObject Make(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        private static void Set(object target, string field, object value)
            => target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .SetValue(target, value);

        /// <summary>The launcher and its menus; the avatar list lives on (DontDestroyOnLoad). The title
        /// menu leads to the room (scene 1), the director interface (scene 2, in the room), the
        /// animation composer (no room needed), the options and the avatar composer.</summary>
        public static void BuildMenu()
        {
            Make("AvatarAvailableList", null, typeof(AvatarAvailableList));
            GameObject camera = Make("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 1, -3);
            GameObject canvas = Make("Canvas", null, typeof(Canvas));
            var menus = new Dictionary<string, GameObject>();
            foreach (string m in new[] { "loadingMenu", "titleMenu", "createProjectMenu", "errorMenu", "optionsMenu", "avatarMenu" })
            {
                menus[m] = Make(m, canvas.transform);
                menus[m].SetActive(m == "loadingMenu");
            }
            GameObject error = Make("ErrorMessageContainer", canvas.transform);
            error.SetActive(false);

            GameObject launcher = Make("Launcher");
            launcher.SetActive(false);
            var menuManager = launcher.AddComponent<MenuManager>();
            foreach (var m in menus) Set(menuManager, m.Key, m.Value);
            var l = launcher.AddComponent<Launcher>();
            Set(l, "ErrorMessageContainer", error);
            launcher.SetActive(true);

            void Control(string menu, string name, UnityEngine.Events.UnityAction click)
                => Make(name, menus[menu].transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(click);
            Control("titleMenu", "Entrar", () => l.CreateRoom(1));
            Control("titleMenu", "Director", () => l.CreateRoom(2));
            GoToScene composer = Make("Compositor", menus["titleMenu"].transform, typeof(Button), typeof(GoToScene)).GetComponent<GoToScene>();
            composer.GetComponent<Button>().onClick.AddListener(() => composer.LoadScene("AnimationComposer"));
            Control("titleMenu", "Opciones", () => menuManager.OpenMenu("options"));
            Control("titleMenu", "Avatares", () => menuManager.OpenMenu("avatar"));
            Control("titleMenu", "Salir", l.Quit);

            // The options panel: the fields, the avatar list and its two previews, turned by dragging over them.
            var options = menus["optionsMenu"].AddComponent<OptionsManager>();
            var list = Make("avatarList", options.transform, typeof(Dropdown)).GetComponent<Dropdown>();
            list.captionText = Make("Label", list.transform, typeof(Text)).GetComponent<Text>();
            Set(options, "avatarList", list);
            foreach (string f in new[] { "nickname_input", "nombreapellido_input", "photonRoom_input", "agoraChannel_input", "agoraAppId_input", "agoraToken_input" })
                Set(options, f, Make(f, options.transform, typeof(InputField)).GetComponent<InputField>());
            foreach (string t in new[] { "avatarTemplateHombre", "avatarTemplateMujer" })
            {
                GameObject preview = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AvatarComposer/AvatarPreview"), options.transform);
                preview.name = t;
                var body = preview.AddComponent<BoxCollider>();
                body.center = Vector3.up;
                body.size = new Vector3(1, 2, 1);
                preview.AddComponent<RotateTeamMemberSelection>();
                Set(options, t, preview);
            }
            Control("optionsMenu", "Aplicar", options.Apply);
            Control("optionsMenu", "Volver", () => menuManager.OpenMenu("title"));

            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AvatarComposer/AvatarComposer"), menus["avatarMenu"].transform).name = "AvatarComposer";
            Control("avatarMenu", "Volver", () => menuManager.OpenMenu("title"));
        }

        /// <summary>The room: the player's spawn, the director (PlayGuion), the speech and subtitle
        /// objects, cameras, sound, the libraries the steps use, the dynamic-rooms builder, the
        /// chat agent and its servers, the cash machine, the door, the picture viewer, the paintings
        /// and the places and objects the guiones name.</summary>
        public static void BuildTest()
        {
            Make("AvatarAvailableList", null, typeof(AvatarAvailableList));
            var room = Make("RoomManager", null, typeof(RoomManager)).GetComponent<RoomManager>();
            Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";

            GameObject canvas = Make("Show_Image", null, typeof(Canvas));
            // Back to the Menu (it leaves the room), and quit.
            GoToScene menu = Make("BtnMenu", canvas.transform, typeof(Button), typeof(GoToScene)).GetComponent<GoToScene>();
            menu.GetComponent<Button>().onClick.AddListener(() => menu.LoadScene("Menu"));
            Make("BtnSalir", canvas.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(room.Quit);
            var pauseSprites = new[] { Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), Vector2.zero) };
            pauseSprites[0].name = "Pausar";
            pauseSprites[1].name = "Reanudar";
            Make("Btn_Pausar", canvas.transform, typeof(Image), typeof(Button));
            GameObject input = Make("InputGuion", canvas.transform, typeof(InputField));
            GameObject load = Make("BtnCargar", canvas.transform, typeof(Image), typeof(Button));
            GameObject subtitle = Make("Sugerencia", canvas.transform, typeof(TextMeshProUGUI), typeof(ScriptSugerencia));
            subtitle.tag = "SugerenciaGL";
            // The picture viewer (hidden at start) and its close button.
            GameObject visor = Make("Visor", canvas.transform, typeof(RawImage), typeof(SpriteRenderer));
            visor.GetComponent<SpriteRenderer>().sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), Vector2.zero);
            var viewer = visor.AddComponent<Show_Image_Screen>();
            viewer.close_button = Make("BtnCerrar", canvas.transform, typeof(Image), typeof(Button));
            viewer.close_button.GetComponent<Button>().onClick.AddListener(viewer.ButtonCloseFuncionality);

            GameObject speech = new GameObject("AudioClipManager") { tag = "AudioClipManager" };
            speech.AddComponent<PhotonView>();
            speech.AddComponent<TextToSpeech>();
            speech.AddComponent<AudioClipManager>();

            GameObject play = Make("PlayGuion");
            play.SetActive(false);
            play.AddComponent<PhotonView>();
            play.AddComponent<NavMeshSurface>();
            var loader = play.AddComponent<GuionLoader>();
            loader.textInput = input;
            loader.loadButton = load;
            loader.pauseButtonState = pauseSprites;
            load.GetComponent<Button>().onClick.AddListener(() => loader.LoadGuion());
            canvas.transform.Find("Btn_Pausar").GetComponent<Button>().onClick.AddListener(loader.PauseGuion);
            play.SetActive(true);

            Make("CameraManager", null, typeof(CameraManager));

            GameObject sound = Make("AudioManager");
            sound.SetActive(false);
            var audio = sound.AddComponent<AudioManagerSequence>();
            Set(audio, "aud", sound.AddComponent<AudioSource>());
            Set(audio, "audMusic", sound.AddComponent<AudioSource>());
            audio.btnSound = Make("BtnSonido", canvas.transform, typeof(Image), typeof(Button)).GetComponent<Image>();
            audio.btnSound.GetComponent<Button>().onClick.AddListener(audio.SoundOnOff);
            audio.soundBtnState = pauseSprites;
            Set(audio, "musicClips", new List<AudioClip> { Resources.Load<AudioClip>("Music/Ambiente") });
            Set(audio, "audioClips", Sounds.ConvertAll(s => Resources.Load<AudioClip>("Sounds/" + s)));
            sound.SetActive(true);

            Make("AnimationLibrary", null, typeof(AnimationLibrary));
            Make("ObjectInstantiator", null, typeof(ObjectInstantiator));
            Make("AvatarSpawner", null, typeof(PhotonView), typeof(AvatarSpawner));
            Make("BuildingManager", null, typeof(PhotonView), typeof(BuildingManager)).tag = "BuildingManager";
            // The chat agent that builds rooms from what it is told (AgileroomActionsHandler).
            var arquitecto = Make("Arquitecto").AddComponent<ActivateTalkPanel>();
            arquitecto.agilebot_charlatan = "agileroom";
            arquitecto.transform.position = new Vector3(-2, 0, 12);
            // The chatbot servers the agents talk to: started at start, ended at quit.
            Make("charlaTAN_SERVER", null, typeof(charlaTAN_SERVER));

            GameObject cajero = Resources.Load<GameObject>("Prefabs/Cajero/Cajero");
            if (cajero != null) UnityEngine.Object.Instantiate(cajero, new Vector3(6, 0, 4), Quaternion.identity).name = "Cajero";

            foreach (var (name, pos) in Places) Make(name).transform.position = pos;
            // The door at "Puerta": its canvas shows while the player is near, its button opens it.
            GameObject door = Make("Special_Door", GameObject.Find("Puerta").transform, typeof(BoxCollider));
            door.GetComponent<BoxCollider>().isTrigger = true;
            door.GetComponent<BoxCollider>().size = new Vector3(3, 2, 3);
            var opener = door.AddComponent<Special_Door_Open>();
            opener.canvas_Door = Make("Canvas", door.transform, typeof(Canvas)).GetComponent<Canvas>();
            opener.canvas_Door.enabled = false;
            Make("Abrir", opener.canvas_Door.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(opener.Open_Door_Action);
            foreach (Vector3 wall in Paintings) Make("Cuadro", null, typeof(Image), typeof(ScriptRandomCuadro)).transform.position = wall;
            foreach (var (name, prefab, pos) in Objects)
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab), pos, Quaternion.identity).name = name;
        }

        /// <summary>The sounds of AudioManagerSequence by index: cash machine keys, cash, card in,
        /// phone received and sent, card out.</summary>
        public static readonly List<string> Sounds = new List<string> { "Boton", "Billetes", "TarjetaEntra", "MsgRecibido", "MsgEnviado", "TarjetaSale" };

        /// <summary>The named objects of the room (ReproducirAnimacionObjeto plays the cabinet's "Abrir").</summary>
        public static readonly (string name, string prefab, Vector3 position)[] Objects =
        {
            ("Archivador", "Prefabs/Objetos/Archivador", new Vector3(-12, 0, -9)),
            ("Carpeta", "Prefabs/Objetos/Carpeta", new Vector3(-8, 0.8f, -6)),
        };

        /// <summary>The paintings on the walls, each with a random picture of ImagesPainting.</summary>
        public static readonly Vector3[] Paintings = { new Vector3(-12, 1.5f, -13), new Vector3(-6, 1.5f, -13) };

        /// <summary>The named places of the room that the guiones refer to.</summary>
        public static readonly (string name, Vector3 position)[] Places =
        {
            ("Escritorio", new Vector3(-10, 0, -8)),
            ("Silla", new Vector3(-10, 0, -6)),
            ("Puerta", new Vector3(-14, 0, -4)),
            ("Mesa", new Vector3(-8, 0.8f, -6)),
            ("Ventanilla", new Vector3(6, 0, 2)),
            ("Entrada", new Vector3(-14.25f, 0, -11.9f)),
            ("Sala", new Vector3(-4, 0, -10)),
        };
    }
}
