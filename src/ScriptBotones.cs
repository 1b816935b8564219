/*
 * Drives one ATM button. Start finds the ScriptCajero on the button's grandparent and reads the
 * button's object name. A click forwards to the ScriptCajero method chosen by that name. Resaltar
 * starts a blink cycle in which Desactivar and Activar schedule each other through Invoke every
 * 0.3 seconds until the count runs out.
 */
using UnityEngine;

public class ScriptBotones : MonoBehaviour
{
    ScriptCajero codigoCajero;
    string nombre;
    Renderer rend;
    int resalte;

    void Start()
    {
        // The object must sit two levels below the object that carries ScriptCajero.
        GameObject padre = this.gameObject.transform.parent.parent.gameObject;
        codigoCajero = padre.GetComponent<ScriptCajero>();
        nombre = this.gameObject.transform.name;
        rend = this.gameObject.GetComponent<Renderer>();
        resalte = 0;
    }

    //Para borrarlos temportalmente. El 'invoke' es para que parpadeen al uar el cajero
    public void Desactivar()
    {
        // Called directly while resalte is 0, this only hides the button.
        rend.enabled = false;
        if (resalte != 0)
        {
            resalte -= 1;
            // Invoke looks up the method by its string name, so renaming Activar or Desactivar
            // breaks the blinking. Trace for Resaltar(2): shown, hidden with 1 left, shown, hidden
            // with 0 left, then it stops hidden.
            this.Invoke("Activar", 0.3f);

        }

    }

    //Para activarlos
    public void Activar()
    {
        rend.enabled = true;
        this.Invoke("Desactivar", 0.3f);
    }

    //Para resaltarlos. El boton parpadea la cantidad de veces indicada
    public void Resaltar(int veces)
    {
        rend.enabled = true;
        resalte = veces;
        // With a count of 0 the button is only made visible and stays that way.
        if (veces != 0)
        {
            this.Invoke("Desactivar", 0.3f);

        }
    }


    public void OnMouseDown()
    {
        Debug.Log("<b>Tocado boton " + this.gameObject.name + "</b>");
        // Any object name not listed here makes a click do nothing beyond the log line.
        switch (nombre)
        {
            case "1":
                { codigoCajero.Boton1();}
                break;

            case "2":
                { codigoCajero.Boton2(); }
                break;

            case "3":
                { codigoCajero.Boton3(); }
                break;

            case "4":
                { codigoCajero.Boton4(); }
                break;

            case "5":
                { codigoCajero.Boton5(); }
                break;

            case "6":
                { codigoCajero.Boton6(); }
                break;

            case "7":
                { codigoCajero.Boton7(); }
                break;

            case "8":
                { codigoCajero.Boton8(); }
                break;

            case "9":
                { codigoCajero.Boton9(); }
                break;

            case "0":
                { codigoCajero.Boton0(); }
                break;

            case "Verde":
                { codigoCajero.BotonVerde(); }
                break;

            case "Rojo":
                { codigoCajero.BotonRojo(); }
                break;

            case "Amarillo":
                { codigoCajero.BotonAmarillo(); }
                break;

            case "SupIzq":
                { codigoCajero.BotonSupIzq(); }
                break;

            case "SupDer":
                { codigoCajero.BotonSupDer(); }
                break;

            case "MedSupIzq":
                { codigoCajero.BotonMedSupIzq(); }
                break;

            case "MedSupDer":
                { codigoCajero.BotonMedSupDer(); }
                break;

            case "MedInfIzq":
                { codigoCajero.BotonMedInfIzq(); }
                break;

            case "MedInfDer":
                { codigoCajero.BotonMedInfDer(); }
                break;

            case "InfIzq":
                { codigoCajero.BotonInfIzq(); }
                break;

            case "InfDer":
                { codigoCajero.BotonInfDer(); }
                break;

        }

    }

}
