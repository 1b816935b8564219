/*
 * Shows the cash machine's current screen by swapping the sprite of this object's UI Image. Start
 * loads every screen sprite from Resources. CambiarPantalla then calls, by name, the one method
 * that assigns the matching sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptImagen : MonoBehaviour
{
    private Sprite loginPantalla;
    private Sprite extraccionPantalla;
    private Sprite extraccionParticularPantalla;
    private Sprite inicioPantalla;
    private Sprite menuPantalla;
    private Sprite continuarPantalla;
    private Sprite cuentasPantalla;
    private Sprite clavesPantalla;
    private Sprite generacionClavesPantalla;
    private Sprite retirarPantalla;
    private Image pantalla;
    void Start()
    {
        pantalla = gameObject.transform.GetComponent<Image>();

        // Resources.Load returns null for a missing path, and the Image then shows no sprite for
        // that screen.
        extraccionParticularPantalla = Resources.Load<Sprite>("Sprites/PantallaExtraccionParticular");
        extraccionPantalla = Resources.Load<Sprite>("Sprites/PantallaExtraccion");
        // The login screen uses the PantallaSesion asset, and retirar uses PantallaRetirarTicket;
        // asset names do not always match the screen name.
        loginPantalla = Resources.Load<Sprite>("Sprites/PantallaSesion");
        inicioPantalla = Resources.Load<Sprite>("Sprites/PantallaDefault");
        menuPantalla = Resources.Load<Sprite>("Sprites/PantallaMenu");
        continuarPantalla = Resources.Load<Sprite>("Sprites/PantallaContinuar");
        cuentasPantalla = Resources.Load<Sprite>("Sprites/PantallaCuentas");
        clavesPantalla = Resources.Load<Sprite>("Sprites/PantallaClaves");
        generacionClavesPantalla = Resources.Load<Sprite>("Sprites/PantallaGeneracionDeClaves");
        retirarPantalla = Resources.Load<Sprite>("Sprites/PantallaRetirarTicket");
    }

    /// <summary>
    /// Inside this method, pantalla is the string parameter, which hides the Image field of the
    /// same name. The string must exactly match one of the public method names below.
    /// </summary>
    public void CambiarPantalla(string pantalla)
    {
        // With a delay of 0, the sprite is assigned on a later update, not before this returns.
        Invoke(pantalla, 0);
    }
    public void login()
    {
        pantalla.sprite = loginPantalla;
    }
    public void menu()
    {
        pantalla.sprite = menuPantalla;
    }
    public void inicio()
    {
        pantalla.sprite = inicioPantalla;
    }
    public void extraccion()
    {
        pantalla.sprite = extraccionPantalla;
    }
    public void extraccionParticular()
    {
        pantalla.sprite = extraccionParticularPantalla;
    }
    public void continuar()
    {
        pantalla.sprite = continuarPantalla;
    }
    public void cuentas()
    {
        pantalla.sprite = cuentasPantalla;
    }
    public void claves()
    {
        pantalla.sprite = clavesPantalla;
    }
    public void generacionClaves()
    {
        pantalla.sprite = generacionClavesPantalla;
    }
    public void retirar()
    {
        pantalla.sprite = retirarPantalla;
    }
}
