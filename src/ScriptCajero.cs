/*
 * Drives an interactive cash machine through a chain of screens kept in the string estado. Button
 * handlers, called directly or by name through ApretarBoton, branch on estado. They move between
 * screens with CambiarPantalla, which clears the ScriptTexto input and swaps the ScriptImagen
 * sprite. Trigger enter and exit track the nearby player and toggle the monitor's colliders.
 * UsarCajero places that player, inserts the card and switches to the machine's camera. Inserting
 * or removing the card notifies a one-shot observer, and a light blinks while the machine is idle.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ObjectInstantiator;
public class ScriptCajero : MonoBehaviour
{
    private ScriptTexto codigoTexto;
    private ScriptImagen codigoImagen;
    private GameObject usuario;

    private Camera camara_usuario;
    private Camera camara;

    private Director.Scripts.IObserver observerGuion;
    private GameObject billete;
    private GameObject tarjeta;
    private Light luzTarjeta;
    private Vector3 pos_user;
    private Quaternion rot_user;
    private bool isPlayer;
    private BoxCollider[] pcColliders;

    /// <summary>
    /// Set to true by PonerTarjeta and false by SacarTarjeta. While it is true, the blinking light
    /// coroutine leaves the light alone.
    /// </summary>
    private bool siendo_usado = false;

    private GameObject b0;
    private GameObject b1;
    private GameObject b2;
    private GameObject b3;
    private GameObject b4;
    private GameObject b5;
    private GameObject b6;
    private GameObject b7;
    private GameObject b8;
    private GameObject b9;
    private GameObject bV;
    private GameObject bR;
    private GameObject bA;
    private GameObject bT;

    private GameObject bSD;
    private GameObject bMSD;
    private GameObject bMID;
    private GameObject bID;
    private GameObject bSI;
    private GameObject bMSI;
    private GameObject bMII;
    private GameObject bII;

    /// <summary>
    /// Holds the current screen name. The same string is handed to ScriptImagen, which invokes a
    /// method of that name, so every value must match one of those methods: inicio, login, menu,
    /// extraccion, extraccionParticular, continuar, cuentas, claves, generacionClaves or retirar.
    /// </summary>
    private string estado = "inicio";

    /// <summary>
    /// Toggles the light every 2 seconds of real time, so a timeScale of 0 does not stop it. While
    /// the machine is in use the light is left as PonerTarjeta set it (off). The loop never ends by
    /// itself.
    /// </summary>
    private IEnumerator LuzTarjeta()
    {
        while (true)
        {
            if (!siendo_usado)
            {
                luzTarjeta.enabled = !luzTarjeta.enabled;
            }
            yield return new WaitForSecondsRealtime(2f);
        }
    }

    /// <summary>
    /// Everything is found by child name or by child index. Reordering children under
    /// BotonesTeclado or BotonesPantalla silently changes which object each field refers to.
    /// </summary>
    void Start()
    {
        GameObject monitor = gameObject.transform.Find("Cajero Pantalla Compuesta").gameObject;
        GameObject monitorImagen = monitor.transform.GetChild(0).gameObject;
        GameObject monitorTexto = monitor.transform.GetChild(1).gameObject;

        codigoImagen = monitorImagen.GetComponent<ScriptImagen>();
        codigoTexto = monitorTexto.GetComponent<ScriptTexto>();

        pcColliders = monitor.GetComponents<BoxCollider>();
        luzTarjeta = gameObject.transform.Find("Luz Tarjeta").GetComponent<Light>();
        // The blinking coroutine is started only when a Light component was found on "Luz
        // Tarjeta".
        if (luzTarjeta != null)
        {
            StartCoroutine(LuzTarjeta());
        }
        billete = gameObject.transform.Find("Billetes").gameObject;
        tarjeta = gameObject.transform.Find("CreditCard").gameObject;

        // World-space pose captured once, here. SetUsuario later teleports the user to this
        // position.
        Transform pos_cajero = gameObject.transform.Find("posicion_user");
        pos_user = pos_cajero.position;
        rot_user = pos_cajero.rotation;

        camara = gameObject.transform.Find("Camera").GetComponent<Camera>();

        GameObject botonesTeclado = gameObject.transform.Find("BotonesTeclado").gameObject;
        b0 = botonesTeclado.transform.GetChild(0).gameObject;
        b1 = botonesTeclado.transform.GetChild(1).gameObject;
        b2 = botonesTeclado.transform.GetChild(2).gameObject;
        b3 = botonesTeclado.transform.GetChild(3).gameObject;
        b4 = botonesTeclado.transform.GetChild(4).gameObject;
        b5 = botonesTeclado.transform.GetChild(5).gameObject;
        b6 = botonesTeclado.transform.GetChild(6).gameObject;
        b7 = botonesTeclado.transform.GetChild(7).gameObject;
        b8 = botonesTeclado.transform.GetChild(8).gameObject;
        b9 = botonesTeclado.transform.GetChild(9).gameObject;
        // Index 10 is the green key, 11 the yellow key and 12 the red key; bA and bR are read in
        // that order, not in field order.
        bV = botonesTeclado.transform.GetChild(10).gameObject;
        bA = botonesTeclado.transform.GetChild(11).gameObject;
        bR = botonesTeclado.transform.GetChild(12).gameObject;

        GameObject botonesPantalla = gameObject.transform.Find("BotonesPantalla").gameObject;
        bSD = botonesPantalla.transform.GetChild(0).gameObject;
        bMSD = botonesPantalla.transform.GetChild(1).gameObject;
        bMID = botonesPantalla.transform.GetChild(2).gameObject;
        bID = botonesPantalla.transform.GetChild(3).gameObject;
        bSI = botonesPantalla.transform.GetChild(4).gameObject;
        bMSI = botonesPantalla.transform.GetChild(5).gameObject;
        bMII = botonesPantalla.transform.GetChild(6).gameObject;
        bII = botonesPantalla.transform.GetChild(7).gameObject;
    }

    /// <summary>
    /// Switches every BoxCollider on the monitor together; they stay off while a player is inside
    /// the trigger.
    /// </summary>
    private void DisableEnablePC(bool value)
    {
        foreach (BoxCollider b in pcColliders)
        {
            b.enabled = value;
        }
    }

    /// <summary>
    /// The player's camera is expected on the first child of the player's first child. Another
    /// hierarchy makes camara_usuario null, and the camera swaps then fail.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            DisableEnablePC(false);
            isPlayer = true;
            usuario = other.gameObject;
            camara_usuario = usuario.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Camera>();
        }
    }

    /// <summary>
    /// After this clears usuario and camara_usuario, UsarCajero cannot run until the player
    /// re-enters or SetUsuario and setCamaraUsuario are called.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            DisableEnablePC(true);
            isPlayer = false;
            usuario = null;
            camara_usuario = null;
        }
    }

    /// <summary>
    /// The observer is used once: Notify calls it and then drops it, so it must be set again for
    /// every later notification.
    /// </summary>
    public void SetObserver(Director.Scripts.IObserver observer)
    {
        this.observerGuion = observer;
    }

    /// <summary>
    /// LookAt runs after the pose is applied and replaces the rotation. The user ends up facing the
    /// machine's origin, and rot_user only matters as the starting point.
    /// </summary>
    public void SetUsuario(GameObject parametro)
    {
        usuario = parametro;
        usuario.transform.SetPositionAndRotation(pos_user, rot_user);
        usuario.transform.LookAt(gameObject.transform);
    }

    public void setCamaraUsuario(Camera parametro)
    {
        camara_usuario = parametro;
    }

    /// <summary>
    /// Reverses the camera swap from UsarCajero, but only while a player is inside the trigger.
    /// </summary>
    public void OutPlayer()
    {
        if (isPlayer)
        {
            camara.enabled = false;
            camara_usuario.enabled = true;
        }
    }

    public bool SiendoUsado()
    {
        return siendo_usado;
    }

    /// <summary>
    /// A second call does nothing until SetObserver is called again, because the field is cleared
    /// after the first notification.
    /// </summary>
    public void Notify()
    {
        if (observerGuion != null)
        {
            observerGuion.Notify();
            observerGuion = null;
        }
    }

    /// <summary>
    /// Needs usuario and camara_usuario already set. PonerTarjeta switches to the login screen and
    /// fires the observer before the cameras change.
    /// </summary>
    public void UsarCajero()
    {
        SetUsuario(usuario);
        
        PonerTarjeta();

        camara.enabled = true;
        camara_usuario.enabled = false;
    }

    /// <summary>
    /// `boton` names a method on this component. Invoke with delay 0 runs it on a later update, not
    /// before this returns. An empty string is ignored.
    /// </summary>
    public void ApretarBoton(string boton)
    {
        if (boton != "")
        {
            // The string must match a handler name exactly and is case-sensitive, for example
            // "Boton7" or "BotonVerde".
            Invoke(boton, 0);
        }

    }


    /// <summary>
    /// Spawns the "Plata" object under the machine at the pose of the Billetes placeholder. It then
    /// turns on its renderer and collider and fires the "out" animation trigger.
    /// </summary>
    private void CrearPlata()
    {
        AudioManagerSequence.audManager.ReproduceSound(1);
        GameObject plata = ObjectInstantiator.InstanciarObjeto("Plata", this.gameObject.transform);
        plata.transform.SetPositionAndRotation(billete.transform.position,billete.transform.rotation);
        plata.GetComponent<Renderer>().enabled = true;
        plata.GetComponent<Animator>().SetTrigger("out");
        plata.GetComponent<BoxCollider>().enabled = true;
    }

    public void resaltarBotonesTeclado()
    {
        // All thirteen keypad keys receive the same Resaltar argument.
        b0.GetComponent<ScriptBotones>().Resaltar(4);
        b1.GetComponent<ScriptBotones>().Resaltar(4);
        b2.GetComponent<ScriptBotones>().Resaltar(4);
        b3.GetComponent<ScriptBotones>().Resaltar(4);
        b4.GetComponent<ScriptBotones>().Resaltar(4);
        b5.GetComponent<ScriptBotones>().Resaltar(4);
        b6.GetComponent<ScriptBotones>().Resaltar(4);
        b7.GetComponent<ScriptBotones>().Resaltar(4);
        b8.GetComponent<ScriptBotones>().Resaltar(4);
        b9.GetComponent<ScriptBotones>().Resaltar(4);
        bA.GetComponent<ScriptBotones>().Resaltar(4);
        bV.GetComponent<ScriptBotones>().Resaltar(4);
        bR.GetComponent<ScriptBotones>().Resaltar(4);
    }
    public void resaltarBotonesPantalla()
    {
        bSD.GetComponent<ScriptBotones>().Resaltar(4);
        bMSD.GetComponent<ScriptBotones>().Resaltar(4);
        bMID.GetComponent<ScriptBotones>().Resaltar(4);
        bID.GetComponent<ScriptBotones>().Resaltar(4);
        bSI.GetComponent<ScriptBotones>().Resaltar(4);
        bMSI.GetComponent<ScriptBotones>().Resaltar(4);
        bMII.GetComponent<ScriptBotones>().Resaltar(4);
        bII.GetComponent<ScriptBotones>().Resaltar(4);
    }

    /// <summary>
    /// estado is updated before the visuals, so any handler that runs next already sees the new
    /// screen. The sprite changes through Invoke in ScriptImagen, so it lags by at least one
    /// update.
    /// </summary>
    public void CambiarPantalla(string pantalla)
    {
        estado = pantalla;

        codigoTexto.Reset();
        codigoImagen.CambiarPantalla(pantalla);
    }

    public void retirarTarjeta()
    {
        // This only notifies the observer (which also clears it) and logs an error message on
        // every call.
        Debug.LogError("Aca antes se usaba el script tarjeta habria que revisar todo esto");
        Notify();
        observerGuion = null;
    }
    /// <summary>
    /// The order matters. The light is switched off before siendo_usado is set, so the coroutine
    /// cannot turn it back on. The card's animator is enabled before its "poner" trigger is set.
    /// </summary>
    public void PonerTarjeta()
    {
        luzTarjeta.enabled = false;
        siendo_usado = true;
        AudioManagerSequence.audManager.ReproduceSound(2);
        tarjeta.GetComponent<Renderer>().enabled = true;
        tarjeta.GetComponent<Animator>().enabled = true;
        tarjeta.GetComponent<Animator>().SetTrigger("poner");
        CambiarPantalla("login");
        Notify();
    }
    /// <summary>
    /// The card's renderer is not hidden here; only the "sacar" trigger plays. The screen returns
    /// to inicio, and the observer is notified.
    /// </summary>
    public void SacarTarjeta()
    {

        luzTarjeta.enabled = true;
        siendo_usado = false;
        AudioManagerSequence.audManager.ReproduceSound(5);
        tarjeta.GetComponent<Animator>().SetTrigger("sacar");
        CambiarPantalla("inicio");

        Notify();
    }
    /// <summary>
    /// Every digit key follows this pattern. On the login screen it queues "*", so the PIN is never
    /// shown and only its length counts. On extraccionParticular it queues the digit itself. On any
    /// other screen it only plays the click.
    /// </summary>
    public void Boton0()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(0);
        }
    }
    public void Boton1()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(1);
        }
    }
    public void Boton2()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(2);
        }
    }
    public void Boton3()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(3);
        }
    }
    public void Boton4()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(4);
        }
    }
    public void Boton5()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(5);
        }
    }
    public void Boton6()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(6);
        }
    }
    public void Boton7()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(7);
        }
    }
    public void Boton8()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(8);
        }
    }
    public void Boton9()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            codigoTexto.AddPalabra("*");
            return;
        }
        if (estado == "extraccionParticular")
        {
            codigoTexto.AddNumero(9);
        }
    }
    /// <summary>
    /// Login succeeds only when exactly four characters are already on screen. ScriptTexto types
    /// one character per 0.1 s, so digits still queued are not counted. For example, typing four
    /// keys fast and confirming at once may see only two stars and fail. On extraccionParticular, a
    /// positive amount spawns cash and shows continuar; any other amount clears the input.
    /// </summary>
    public void BotonVerde()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "login")
        {
            if (codigoTexto.verificarClave())
            {
                CambiarPantalla("menu");
            }
            return;
        }

        if (estado == "extraccionParticular")
        {
            if (codigoTexto.VerificarMonto())
            {
                CrearPlata();
                CambiarPantalla("continuar");
            }
            return;
        }
    }
    public void BotonAmarillo()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        // Queues one deletion for each character already shown; characters still waiting in the
        // queue are typed afterwards.
        codigoTexto.Borrar();
    }
    public void BotonRojo()
    {

        AudioManagerSequence.audManager.ReproduceSound(0);
        // Ejects the card from any screen. SacarTarjeta adds its own sound after the click.
        SacarTarjeta();
    }
    /// <summary>
    /// Transitions: menu to cuentas, cuentas to extraccion, claves to generacionClaves,
    /// generacionClaves to retirar, and on extraccion it pays out a fixed withdrawal.
    /// </summary>
    public void BotonSupDer()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "menu")
        {
            CambiarPantalla("cuentas");
            return;
        }
        if (estado == "extraccion")
        {
            CrearPlata();
            CambiarPantalla("continuar");
            return;
        }
        if (estado == "cuentas")
        {
            CambiarPantalla("extraccion");
            return;
        }
        if (estado == "claves")
        {
            CambiarPantalla("generacionClaves");
            return;
        }
        if (estado == "generacionClaves")
        {
            CambiarPantalla("retirar");
            return;
        }
    }
    /// <summary>
    /// On menu it ejects the card. On the withdrawal, account and continue screens it returns to
    /// menu. Anywhere else it only plays the click.
    /// </summary>
    public void BotonInfDer()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "menu")
        {
            SacarTarjeta();
            return;
        }
        if (estado == "extraccion" || estado == "extraccionParticular" || estado == "continuar" || estado == "cuentas")
        {
            CambiarPantalla("menu");
            return;
        }
    }
    /// <summary>
    /// Like the other side buttons on the extraccion screen, this pays out and shows continuar; the
    /// amount is the same whichever button is used.
    /// </summary>
    public void BotonMedSupDer()
    {

        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "extraccion")
        {
            CrearPlata();
            CambiarPantalla("continuar");
            return;
        }
    }
    /// <summary>
    /// On login and extraccionParticular this does the same as BotonVerde, so both keys confirm.
    /// </summary>
    public void BotonMedInfDer()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "extraccion")
        {
            CrearPlata();
            CambiarPantalla("continuar");
            return;
        }
        if (estado == "login")
        {
            if (codigoTexto.verificarClave())
            {
                CambiarPantalla("menu");
            }
            return;
        }
        if (estado == "extraccionParticular")
        {
            if (codigoTexto.VerificarMonto())
            {
                CrearPlata();
                CambiarPantalla("continuar");
            }
            return;
        }
    }
    public void BotonSupIzq()
    {

        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "extraccion")
        {
            CrearPlata();
            CambiarPantalla("continuar");
            return;
        }
        if (estado == "cuentas")
        {
            CambiarPantalla("extraccion");
            return;
        }
    }
    /// <summary>
    /// On extraccion this opens the custom-amount screen where digits are accepted. On continuar it
    /// ends the session by ejecting the card.
    /// </summary>
    public void BotonInfIzq()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "extraccion")
        {
            CambiarPantalla("extraccionParticular");
            return;
        }
        if (estado == "continuar")
        {
            SacarTarjeta();
            return;
        }
    }
    public void BotonMedSupIzq()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "extraccion")
        {
            CrearPlata();
            CambiarPantalla("continuar");
            return;
        }
    }
    /// <summary>
    /// On menu this opens the claves screen, the only way into the claves, generacionClaves and
    /// retirar branch.
    /// </summary>
    public void BotonMedInfIzq()
    {
        AudioManagerSequence.audManager.ReproduceSound(0);
        if (estado == "extraccion")
        {
            CrearPlata();
            CambiarPantalla("continuar");
            return;
        }
        if (estado == "menu")
        {
            CambiarPantalla("claves");
            return;
        }
    }
}
