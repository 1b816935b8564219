using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Director.Scripts;

/// <summary>
/// Drives the handheld phone. obs is notified only from Notify, once no text is pending and no
/// audio plays, so every new path has to end in Notify.
/// </summary>
public class ScriptCelular : MonoBehaviour, IObserver
{
    // Variables child de la camara
    private GameObject telefonoMano;
    private GameObject celularPantalla;

    // Variables hijo de Ccelular
    private GameObject chatEjemplo;
    private GameObject msgRecibidoEjemplo;
    private GameObject msgEnviadoEjemplo;
    private GameObject chatActivo;
    private GameObject imgRecibidaEjemplo;
    private GameObject imgEnviadaEjemplo;
    private GameObject menuEjemplo;

    private GameObject cajaDeTexto;

    // atributos
    private float distEntreMsg = .21f;

    // chat atributes
    private Dictionary<string, GameObject> chats = new Dictionary<string, GameObject>();
    // numero de img por cada uno de los chats
    private Dictionary<string, int> imgsXChat = new Dictionary<string, int>();

    private string msgSiguiente = "";
    private string chatSiguiente = "";
    private string msgEnviando = "";
    private bool enviarMsg = false;
    private bool enviarSiguiente = true;
    /// <summary>
    /// Seconds to wait after a received message or any image before Notify runs.
    /// </summary>
    private float tiempoEspera = 5;
    /// <summary>
    /// Overwritten with 1 in Start, so an inspector value has no effect.
    /// </summary>
    public float waitingTime;

    // Escript InputCel
    ScriptInputCel codigoTxt;
    /// <summary>
    /// Outer observer; notified only when Notify finds nothing left to show.
    /// </summary>
    public IObserver obs;

    // Sounds 
    bool sonidosOn = true;
    AudioSource _audio;
    Director.AudioClipManager _audMang;
    bool paused;

    // textMenus
    float inicY = -.05f;
    /// <summary>
    /// Holds Principal and the menus built by CrearMenu; EliminarMenu searches these for buttons
    /// pointing at a removed menu.
    /// </summary>
    List<GameObject> menus = new List<GameObject>();

    // EL menu en el que se encuentra el celular 
    string menuActual = "Principal";
    string menuSiguiente = "";

    private void Start()
    {
        waitingTime = 1;

        // Only the hand phone is optional; every other lookup here throws if its path is missing.
        telefonoMano = gameObject.transform.Find("Armature/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand/Cellphone")?.gameObject;
        telefonoMano?.SetActive(false);
        celularPantalla = gameObject.transform.Find("Camera/Celular").gameObject;
        
        menuEjemplo = celularPantalla.transform.Find("Principal").gameObject;
        menus.Add(menuEjemplo);

        chatEjemplo = celularPantalla.transform.Find("Chat").gameObject;
        cajaDeTexto = celularPantalla.transform.Find("Input").gameObject;
        codigoTxt = cajaDeTexto.transform.Find("Fondo/Texto").GetComponent<ScriptInputCel>();
        codigoTxt?.setObserver(this);

        msgRecibidoEjemplo = chatEjemplo.transform.Find("MsgRecibido").gameObject;
        msgEnviadoEjemplo = chatEjemplo.transform.Find("MsgEnviado").gameObject;
        imgRecibidaEjemplo = chatEjemplo.transform.Find("ImgRecibida").gameObject;
        imgEnviadaEjemplo = chatEjemplo.transform.Find("ImgEnviada").gameObject;

        // Templates stay inactive so clones start hidden; each clone is activated explicitly after
        // Instantiate.
        imgRecibidaEjemplo.SetActive(false);
        imgEnviadaEjemplo.SetActive(false);
        msgEnviadoEjemplo.SetActive(false);
        msgRecibidoEjemplo.SetActive(false);
        chatEjemplo.SetActive(false);
        menuEjemplo.SetActive(false);
        celularPantalla.SetActive(false);

        _audio = gameObject.GetComponent<AudioSource>();
        _audMang = GameObject.FindGameObjectWithTag("AudioClipManager")?.GetComponent<Director.AudioClipManager>();
        this.paused = false; 
    }

    /// <summary>
    /// Permite al observer cambiar entre los menus que se tienen disponibles
    /// </summary>
    /// <param name="nombreMenu"> Nombre del menu al que se desea cambiar</param>
    public void CambiarAMenu(string nombreMenu)
    {
        // Menu links are empty children named "Origin-Target" under the origin menu; the switch
        // runs only if that child exists.
        this.menuSiguiente = nombreMenu;

        Transform menu = celularPantalla.transform.Find(menuActual);
        // asegurarse de que aun existe el menu en el que se encuentra el usuario
        if (menu == null)
        {
            Debug.LogWarning("El menu en el que se encontraba no existe mas");
            // If the current menu is gone, jumps straight to the target.
            this.MostrarMenu();
            return;
        }

        // asegurarse de que existe el boton existe en su menu 
        if (menu.Find(menuActual + "-" + menuSiguiente) == null)
        {
            Debug.LogWarning("No existe el boton " + menuActual + "-" + menuSiguiente + " en el menu {menuActual} para pasar de ese menu a el que se desea");
            this.Notify();
            return;
        }

        this.chatActivo = menu.gameObject;

        chatActivo.SetActive(true);
        this.celularPantalla.SetActive(true);
        // Shows the current menu first, then after waitingTime (1 s from Start) swaps to the
        // target.
        Invoke("MostrarMenu", waitingTime);
    }

    public void MostrarMenu()
    {
        chatActivo?.SetActive(false);

        Transform menu = celularPantalla.transform.Find(this.menuSiguiente);

        // menuActual takes the new name before the check and is set back to Principal below if
        // that menu is missing.
        this.menuActual = this.menuSiguiente;
        this.menuSiguiente = "";

        // asegurarse de que grupal existe
        if (menu == null)
        {
            Debug.LogWarning("No existe un menu con el nombre: " + this.menuActual);
            this.menuActual = "Principal";
            this.Notify();
            return;
        }


        this.chatActivo = menu.gameObject;

        chatActivo.SetActive(true);
        this.celularPantalla.SetActive(true);
        // With waitingTime 1 the sequence resumes 5.5 s after the new menu appears.
        Invoke("Notify", this.waitingTime * 5.5f);
    }

    /// <summary>
    /// Permite crear un menu generico el cual solo tendra un boton inicial 
    /// para devolverse a lo menus principales
    /// </summary>
    /// <param name="nombreMenu">Nombre para el menu que se va crear</param>
    public void CrearMenu(string nombreMenu, Sprite fondoMenu)
    {
        // 1. Primero evaluar  si existe un menu con ese nombre
        Transform menuExistente = celularPantalla.transform.Find(nombreMenu);
        // On a bad name these methods warn and still call Notify, so the sequence carries on.
        if (menuExistente != null)
        {
            Debug.LogWarning("Ya existe un menu con el nombre: " + nombreMenu);
            this.Notify();
            return;
        }
        // 2. agregar el menu como un hijo a celularPantalla
        this.chatActivo = Instantiate(this.menuEjemplo, celularPantalla.transform);

        // Eliminar todos los hijos 
        for (int i = 0; i < this.chatActivo.transform.childCount; i++)
        {
            // Destroy takes effect at frame end, so childCount stays fixed and the loop reaches
            // every child; the "_" name keeps Find from matching a child still pending removal.
            Object hijo = chatActivo.transform.GetChild(i).gameObject;
            Debug.Log("Iteracion ");
            hijo.name = "_";
            Destroy(hijo);
        }

        // The copy keeps the template's Image; only its sprite is replaced.
        chatActivo.name = nombreMenu;
        chatActivo.GetComponent<UnityEngine.UI.Image>().sprite = fondoMenu;

        // Agregar el item a la lista de menus
        this.menus.Add(chatActivo);

        this.Notify();

    }

    /// <summary>
    /// Permite eliminar un menu segun el nombre que se le haya pasado
    /// y todos sus botones menuAnterior-nombreMenu y nombreMenu-menuAnterior
    /// </summary>
    /// <param name="nombreMenu">Nombre del menu a eliminar</param>
    public void EliminarMenu(string nombreMenu)
    {
        // 1. Asegurarse de que existe un menu con ese nombre
        Transform menuExistente = celularPantalla.transform.Find(nombreMenu);
        if (menuExistente == null)
        {
            Debug.LogWarning("No existe un menu con el nombre: " + nombreMenu);
            this.Notify();
            return;
        }

        // Lista de los botones que apunten hacia otro menu
        List<GameObject> botonesAMenuARemover = new List<GameObject>();

        // Se agrega el menu al principio de los elementos a socavar
        botonesAMenuARemover.Add(menuExistente.gameObject);

        // 3. Eliminar el menu a la lista de menus
        foreach (GameObject menuActual in this.menus)
        {
            // Agregara a la lista de los items que se van a remover con forme van siendo encontrados
            for (int i = 0; i < menuActual.transform.childCount; i++)
            {
                // Catches links named "Menu-removed" inside tracked menus; links from the removed
                // menu go with it as its children.
                GameObject hijoActual = menuActual.transform.GetChild(i).gameObject;
                if (hijoActual.name == menuActual.name + "-" + nombreMenu)
                {
                    botonesAMenuARemover.Add(hijoActual);
                }
            }
        }

        // 4. eliminar el componente del hijo
        menuExistente.gameObject.name = "_";
        // Renamed first because Destroy is deferred; until then Find(nombreMenu) would still
        // return it and block a new menu of the same name.
        this.menus.Remove(menuExistente.gameObject);

        foreach (var item in botonesAMenuARemover)
        {
            item.name = "_";
            Destroy(item);
        }

        this.Notify();
    }

    /// <summary>
    /// Permite agreagr un acceso de una ventana a otra, este se ve reflejado con un
    /// boton que la ventana tiene como hijo
    /// </summary>
    /// <param name="nombreMenu">Nombre del menu al que se le desea agregar el boton</param>
    /// <param name="menuObjetivo">Nombre del menu al que se dirigiria al apretar el boton</param>
    public void AgregarBotonAMenu(string nombreMenu, string menuObjetivo)
    {
        // 1. Asegurarse de que existan los menues
        Transform menuExistente = celularPantalla.transform.Find(nombreMenu);
        Transform menuDestino = celularPantalla.transform.Find(menuObjetivo);

        if (menuExistente == null || menuDestino == null)
        {
            Debug.LogWarning("No existe el menu de partida o el menu de llegada");
            this.Notify();
            return;
        }

        // 2. Asegurarse de que no exista el boton de mas arriba
        if (menuExistente.Find(nombreMenu + "-" + menuObjetivo) != null)
        {
            Debug.LogWarning("El boton especificado ya existe");
            Debug.LogWarning(nombreMenu);
            Debug.LogWarning(menuObjetivo);
            this.Notify();
            return;
        }

        // 3. Crear el boton
        GameObject boton = new GameObject(nombreMenu + "-" + menuObjetivo);
        // The name alone encodes the link; CambiarAMenu reads it.
        boton.transform.SetParent(menuExistente);

        this.Notify();
    }

    public void EliminarBotonAMenu(string nombreMenu, string menuObjetivo)
    {
        // 1. Asegurarse de que existan los menues
        Transform menuExistente = celularPantalla.transform.Find(nombreMenu);
        Transform menuDestino = celularPantalla.transform.Find(menuObjetivo);

        if (menuExistente == null || menuDestino == null)
        {
            Debug.LogWarning("No existe el menu de partida o el menu de llegada");
            this.Notify();
            return;
        }

        // 2. Asegurarse de que exista el boton de mas arriba
        Transform botonAEliminar = menuExistente.Find(nombreMenu + "-" + menuObjetivo);
        if (botonAEliminar == null)
        {
            Debug.LogWarning("El boton especificado no existe");
            this.Notify();
            return;
        }
        // Removal happens at frame end, so a Find for this name in the same frame still returns
        // the button.
        Destroy(botonAEliminar.gameObject);

        this.Notify();
    }

    /// <summary>
    /// Permite escribir un mensaje recibido o enviado a un chat especifico 
    /// sino existe el chat en la pantalla del celular lo va a crear y lo va a
    /// agregar al diccionario de chats
    /// </summary>
    /// <param name="enviar">True si el mensaje fue enviado, False si el mensaje fue recibido</param>
    /// <param name="chat">La caja de chat que por medio del cual se recibio</param>
    /// <param name="msg">El mensaje recibido o enviado</param>
    public void ProcesarTexto(bool enviar, string chat, string msg, bool sonidos)
    {
        this.telefonoMano?.SetActive(true);
        this.sonidosOn = sonidos;
        this.celularPantalla.SetActive(true);

        // One clip per message, spoken while its first part shows.
        if (sonidos)
        {
            _audio.volume = 1f;
            _audio.clip = _audMang.GetNextClip();
            _audio.Play();
        }

        // First use of a chat name clones the template, names it "Chat"+name and starts its image
        // count at 0.
        if (chats.ContainsKey(chat))
        { // si ya existe el chat
            this.chatActivo = chats[chat];
            this.chatActivo.SetActive(true);
        } else
        { // Crear un nuevo chat
            this.chatActivo = Instantiate(chatEjemplo, celularPantalla.transform);
            chats.Add(chat, this.chatActivo);
            this.imgsXChat.Add(chat, 0);

            chatActivo.SetActive(true);
            this.chatActivo.name = "Chat" + chat;

            this.chatActivo.transform.Find("ChatNombre/NombreChat").GetComponent<TextMeshPro>().SetText(chat);
        }

        // chat siguiente poner en proximo objeto
        this.chatSiguiente = chat;

        // reajustar los mensajes existentes 
        if(msg.Length > 40)
        {
            // Longer texts are posted in pieces; the rest goes out on later Notify calls.
            ProcesarMsgLargo(enviar, chat, msg);
            return;
        }
        
        // Sent text gets no spacing here; CrearMsgEnviado only stages it, and PostearMsg spaces
        // and places it on the next Notify.
        if (enviar)
        {
            CrearMsgEnviado(msg);
        } else
        {
            Espaciar(chat, 1);
            CrearMsgRecibido(msg);
        }
    }

    /// <summary>
    /// Permite procesar una imagen sea esta enviada o recibida, asi como tambien espaciar
    /// </summary>
    /// <param name="enviar">True si el mensaje es enviado, false si es recibido</param>
    /// <param name="chat">Chat al que apunta el mensaje enviado o recibido</param>
    /// <param name="spr">Spirte de la imagen</param>
    public void ProcesarImagen(bool enviar, string chat, Sprite spr, bool sonidos)
    {
        this.telefonoMano?.SetActive(true);
        this.sonidosOn = sonidos;
        this.celularPantalla.SetActive(true);

        if (chats.ContainsKey(chat))
        { // si ya existe el chat 
            this.chatActivo = chats[chat];
            // Counted before Espaciar so the new image already weighs in the limit; a new chat
            // starts at 1 for the same reason.
            imgsXChat[chat]++;

            chatActivo.SetActive(true);
        } else
        { // Crear un nuevo chat
            this.chatActivo = Instantiate(chatEjemplo, celularPantalla.transform);
            chats.Add(chat, this.chatActivo);
            this.imgsXChat.Add(chat, 1);

            chatActivo.SetActive(true);
            this.chatActivo.name = "Chat" + chat;

            // Reads the name label by child order, so the template's first child's first child
            // must hold the TextMeshPro.
            this.chatActivo.transform.GetChild(0).GetChild(0).GetComponent<TextMeshPro>().SetText(chat);
        }
        // Todos los que no sean mensajes de texto se espacian mas 
        Espaciar(chat, 2);

        if (enviar)
        {
            EnviarImagen(spr);
            return;
        }

        // recibir una imagen
        RecibirImagen(spr);
        
    }

    public void RecibirImagen(Sprite spr)
    {
        GameObject imagen = Instantiate(imgRecibidaEjemplo, this.chatActivo.transform);
        imagen.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = spr;
        
        imagen.SetActive(true);

        if (sonidosOn)
        {
            // Sound 3 is used for every received item, 4 for every sent one.
            AudioManagerSequence.audManager.ReproduceSound(3);
        }
        Invoke("Notify", tiempoEspera);
    }

    public void EnviarImagen(Sprite spr)
    {
        GameObject imagen = Instantiate(imgEnviadaEjemplo, this.chatActivo.transform);
        imagen.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = spr;
        
        imagen.SetActive(true);

        if (sonidosOn)
        {
            AudioManagerSequence.audManager.ReproduceSound(4);
        }
        Invoke("Notify", tiempoEspera);
    }

    /// <summary>
    /// Cuts at the last space (at 40 when the part has no space after its first character) until
    /// at most 40 characters remain, posts that part and stores the rest. A 55-character text
    /// whose only space is at index 38 posts 38 characters and keeps 17 starting with the space;
    /// Notify calls back here with those, the loop is skipped, t stays empty and msgSiguiente
    /// becomes "", ending the chain.
    /// </summary>
    public void ProcesarMsgLargo(bool enviar, string chat, string msg)
    {
        string t = "";
        while (msg.Length > 40)
        {
            // Each piece keeps its leading space; pieces are prepended so t stays in the original
            // order.
            int corte = msg.LastIndexOf(' ') > 0 ? msg.LastIndexOf(' ') : 40;
            string text = "" + msg.Substring(corte);
            msg = msg.Remove(corte);
            t = text + t;
        }


        this.msgSiguiente = t;
        this.enviarSiguiente = enviar;

        if (enviar)
        {
            CrearMsgEnviado(msg + "");
        } else
        {
            Espaciar(chat, 1);
            CrearMsgRecibido(msg + "");
        }


    }
    /// <summary>
    /// Children 0–4 are fixed parts of the chat template and messages start at index 5; each image
    /// counts one extra unit. With five texts, 10 - 5 + 0 = 5 &gt; 4, so the oldest is removed
    /// before the next one is added.
    /// </summary>
    public void Espaciar(string chat, int espacio)
    {
        // eliminar el mensaje mas viejo si es que el chat acaba de exceder el limite de 4 items a la vez
        int cantImgs = chatActivo.transform.childCount - 5 + imgsXChat[chat];
        int eliminados = 0;
        // At most one old item is removed per call, or two when making room for an image and the
        // oldest is text.
        if (cantImgs > 4)
        {
            eliminados++;
            // evaluar si es una imagen lo que se esta eliminando en esste 
            Object viejo = chatActivo.transform.GetChild(5).gameObject;

            // revisa que el objeto al que se encuentre no sea una imagen en la cual
            // solo se haya eliminado un espacio 
            if (viejo.name.Contains("Img"))
            {
                // An oldest image frees two units by itself, so no second removal.
                imgsXChat[chat]--;
            }else if (espacio == 2)
            {
                eliminados++;
                // eliminar el siguiente mensaje
                Object siguiente = chatActivo.transform.GetChild(6).gameObject;
                if (siguiente.name.Contains("Img"))
                {
                    imgsXChat[chat]--;
                }
                Destroy(siguiente);
            }

            // Destroy is deferred, so removed children still count in childCount below; the loop's
            // lower bound 5 + eliminados skips them.
            Destroy(viejo);
        }

        // reescribir la drecta a cada uno de los mensajes
        for (int i = chatActivo.transform.childCount - 1; i >= 5 + eliminados; i--)
        {
            Debug.Log(i);
            Transform elementoSiguiente = chatActivo.transform.GetChild(i);
            Vector3 pos = elementoSiguiente.localPosition;
            // Walks from newest to oldest: y = inicY + (espacio + childCount - 1 - i) *
            // distEntreMsg. With espacio 1 the newest sits at -0.05 + 0.21 = 0.16 and the next
            // older at 0.37; after an image espacio becomes 2, so every older item moves one extra
            // step up.
            pos.Set(pos.x, inicY + ((espacio + chatActivo.transform.childCount - (1 + i)) * distEntreMsg), pos.z);
            elementoSiguiente.localPosition = pos;

            // espaciar si hay una imagen acomodarse un poco mas 
            if (elementoSiguiente.gameObject.name.Contains("Img"))
            {
                espacio = 2;
            }

        }
    }
    public void PostearMsg()
    {
        // Cleared first so the following Notify does not post the same text again.
        this.enviarMsg = false;

        // Second half of a send: the bubble is placed only now, after the message's audio has
        // finished.
        Espaciar(this.chatSiguiente, 1);
        GameObject mensaje = Instantiate(msgEnviadoEjemplo, this.chatActivo.transform);

        mensaje.transform.GetChild(0).GetComponent<TextMeshPro>().text = this.msgEnviando;
        this.msgEnviando = "";

        mensaje.SetActive(true);

        if (sonidosOn)
        {
            AudioManagerSequence.audManager.ReproduceSound(4);
        }
        Invoke("Notify", 1);
    }

    public void CrearMsgEnviado(string texto)
    {
        this.msgEnviando = texto;
        // No bubble is created here; the next Notify that finds enviarMsg set calls PostearMsg.
        this.enviarMsg = true;

        codigoTxt.addPalabra(texto);
    }

    public void CrearMsgRecibido(string texto)
    {
        // Si el telefono de la mano esta inactivo lo activa 
        this.telefonoMano?.SetActive(true);
        GameObject msg = Instantiate(msgRecibidoEjemplo, chatActivo.transform);

        msg.transform.GetChild(0).GetComponent<TextMeshPro>().text = texto;

        msg.SetActive(true);

        if (sonidosOn)
        {
            AudioManagerSequence.audManager.ReproduceSound(3);
        }
        // The received message stays on screen tiempoEspera seconds before Notify.
        Invoke("EnviadoRecibido", tiempoEspera);
    }

    public void EnviadoRecibido()
    {
        this.Notify();
    }
    /// <summary>
    /// The parameter hides the field of the same name; only the argument sets the delay.
    /// </summary>
    public void MostrarCelular(float tiempoEspera)
    {
        this.telefonoMano?.SetActive(true);
        Invoke("Notify", tiempoEspera);
    }

    /// <summary>
    /// Returns the new state; while paused, Notify keeps deferring.
    /// </summary>
    public bool Pausar()
    {
        this.paused = !this.paused;
        if (this.paused)
        {
            this._audio.Pause();
        }
        else
        {
            this._audio.Play();
        }
        return this.paused;
    }
    public void Notify()
    {
        // A call is never dropped: while audio plays or the phone is paused it retries every 0.25
        // s, and each Invoke queues its own retry.
        if (_audio.isPlaying || paused)
        {
            Invoke("Notify", 0.25f);
            return;
        }
        
        // A staged sent message goes first, then the rest of a long message; the phone closes only
        // when neither is left.
        if (enviarMsg)
        {
            PostearMsg();
        } else if (this.msgSiguiente.Length > 0)
        {
            ProcesarMsgLargo(this.enviarSiguiente, this.chatSiguiente, this.msgSiguiente);
        }
        else
        {
            // Resets shared state so the next ProcesarTexto starts clean.
            this.telefonoMano?.SetActive(false);
            this.msgSiguiente = "";
            this.enviarSiguiente = true;
            this.chatSiguiente = "";
            
            if (chatActivo != null) {
                chatActivo.SetActive(false);
            }
            celularPantalla.SetActive(false);

            this.obs?.Notify();
        }
    }
}
