using System.IO;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Crea en red los avatares de los guiones (Accion_SpawnAvatar) a partir del mismo prefab "Avatar Template" que
/// usan los jugadores. Necesita un PhotonView en su objeto: por él se manda a todos los clientes el nombre, la
/// escala y el agente de chat del avatar creado, que Photon no sincroniza al instanciar.
/// </summary>
public class AvatarSpawner : MonoBehaviour
{
    public static AvatarSpawner instance;

    private PhotonView _pv;

    /// <summary>
    /// Destroy(this) quita sólo el componente duplicado.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this;
        _pv = GetComponent<PhotonView>();
    }

    /// <summary>
    /// Crea el avatar para todos y lo deja listo en este cliente antes de volver, así GameObject.Find(nombre)
    /// ya lo encuentra aquí; los demás lo configuran al recibir el RPC. El modelo es el avatar predefinido o
    /// personalizado (guardado en este cliente) con ese nombre; si no hay ninguno, el primer predefinido del género.
    /// Con un agilebot, el avatar además es un agente de chat que habla con ese bot.
    /// </summary>
    /// <param name="genero">"Hombre", "Mujer", "Male"...</param>
    /// <param name="nombre">Nombre del objeto en la escena y del avatar a cargar</param>
    /// <param name="rotacion">Ángulos de Euler</param>
    /// <param name="escala">Un eje en 0 (por ejemplo, sin escala en los datos) mantiene el del prefab</param>
    /// <param name="agilebot">Vacío o null para un avatar sin chat</param>
    /// <returns>El avatar creado</returns>
    public GameObject SpawnAvatar(string genero, string nombre, Vector3 posicion, Vector3 rotacion, Vector3 escala, string agilebot)
    {
        GameObject avatar = PhotonNetwork.Instantiate(Path.Combine("PhotonPrefabs/Elegible_Avatars", "Avatar Template"),
            posicion, Quaternion.Euler(rotacion));
        PhotonView avatarView = avatar.GetComponent<PhotonView>();

        ConfigurarAvatar(avatar, genero, nombre, escala, agilebot);
        if (_pv != null)
        {
            // Buffered, para que quien entre después también le ponga nombre, escala y chat.
            _pv.RPC(nameof(ConfigurarAvatarRPC), RpcTarget.OthersBuffered, avatarView.ViewID, genero, nombre, escala, agilebot);
        }
        else
        {
            Debug.LogError("AvatarSpawner necesita un PhotonView para configurar " + nombre + " en los demás clientes");
        }

        CargarModelo(avatarView, genero, nombre);
        return avatar;
    }

    [PunRPC]
    public void ConfigurarAvatarRPC(int avatarId, string genero, string nombre, Vector3 escala, string agilebot)
    {
        // El avatar puede ya no existir cuando se repite un RPC guardado.
        var view = PhotonView.Find(avatarId);
        if (view == null) return;
        ConfigurarAvatar(view.gameObject, genero, nombre, escala, agilebot);
    }

    private static void ConfigurarAvatar(GameObject avatar, string genero, string nombre, Vector3 escala, string agilebot)
    {
        // El nombre va antes que el chat: ActivateTalkPanel decide en su Start según el nombre del objeto.
        avatar.name = nombre;
        // Usuario es el control del jugador: en su Start le daría el nombre del dueño y leería su entrada.
        avatar.GetComponent<Usuario>().enabled = false;

        var escalaPrefab = avatar.transform.localScale;
        avatar.transform.localScale = new Vector3(
            escala.x != 0 ? escala.x : escalaPrefab.x,
            escala.y != 0 ? escala.y : escalaPrefab.y,
            escala.z != 0 ? escala.z : escalaPrefab.z);

        if (string.IsNullOrEmpty(agilebot)) return;

        // ActivateTalkPanel pone su propio trigger y la interfaz de chat en su Start.
        var panel = avatar.GetComponent<ActivateTalkPanel>();
        if (panel == null)
        {
            panel = avatar.AddComponent<ActivateTalkPanel>();
        }

        panel.agilebot_charlatan = agilebot;
        panel.isMale = EsHombre(genero);

        // Como en AgilebotCreator, los triggers necesitan un Rigidbody sin gravedad; cinemático para no pelear
        // con el NavMeshAgent que mueve al avatar.
        if (avatar.GetComponent<Rigidbody>() == null)
        {
            Rigidbody rb = avatar.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.isKinematic = true;
        }
    }

    /// <summary>
    /// Usa los RPC de AvatarTemplate, que corren en todos los clientes y se guardan para los que entren después. Se
    /// mandan después del que manda AvatarTemplate.Awake con el avatar del jugador, así este es el que queda.
    /// </summary>
    private static void CargarModelo(PhotonView avatarView, string genero, string nombre)
    {
        var lista = AvatarAvailableList.avatarAvailableList;
        if (lista != null && lista.GetAvatar(nombre) != null)
        {
            avatarView.RPC("LoadPredefinedAvatarRPC", RpcTarget.AllBuffered, avatarView.ViewID, nombre);
            return;
        }

        // Los personalizados sólo están en el archivo de este cliente, así que se mandan sus datos.
        var personalizados = JSONManager.GetDict();
        if (personalizados.ContainsKey(nombre))
        {
            avatarView.RPC("LoadCustomAvatarRPC", RpcTarget.AllBuffered, avatarView.ViewID, personalizados[nombre].GetData());
            return;
        }

        if (lista == null) return;
        var delGenero = EsHombre(genero) ? lista.GetAvatarListH() : lista.GetAvatarListM();
        if (delGenero.Count > 0)
        {
            avatarView.RPC("LoadPredefinedAvatarRPC", RpcTarget.AllBuffered, avatarView.ViewID, delGenero[0].name);
        }
        else
        {
            Debug.LogWarning("No hay avatar llamado " + nombre + " ni avatares predefinidos de " + genero);
        }
    }

    /// <summary>
    /// Las mismas grafías de hombre que acepta TextToSpeech; cualquier otro valor es mujer.
    /// </summary>
    private static bool EsHombre(string genero)
    {
        return genero == "hombre" || genero == "HOMBRE" || genero == "Hombre" || genero == "Male" || genero == "MALE" ||
               genero == "male";
    }
}
