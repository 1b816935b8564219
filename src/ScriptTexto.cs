/*
 * Shows typed input on the cash machine screen with a typewriter effect. AddPalabra, AddNumero and
 * Borrar only append to a queue. Update, through Escribir, consumes one queued character about
 * every 0.1 s: '-' deletes the last shown character, '.' clears the text and anything else is
 * appended. verificarClave and VerificarMonto judge only what is already shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScriptTexto : MonoBehaviour
{
    private TextMeshProUGUI texto;
    private string acciones;

    private bool delayed;
    // Start is called before the first frame update
    void Start()
    {
        texto = gameObject.transform.GetComponent<TextMeshProUGUI>();
        acciones = "";
        delayed = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (delayed)
        {
            Escribir();
        }
    }

    private void Escribir()
    {
        if (acciones.Length > 0)
        {
            delayed = false;
            // A '-' deletes the last shown character instead of being written. Borrar relies on
            // this to erase characters one at a time.
            if (acciones[0] == '-')
            {
                acciones = acciones.Remove(0, 1);
                EliminarUltimaLetra();
                
            }
            else
            {
                AddLetra(acciones[0]);
                acciones = acciones.Remove(0, 1);
            }
            // Typing pauses until alreadyDelayed runs. When the queue is empty, delayed stays
            // true, so Escribir is checked on every frame.
            Invoke("alreadyDelayed", 0.1f);
        }
    }

    private void alreadyDelayed()
    {
        delayed = true;
    }

    /// <summary>
    /// Only the length is checked, not the characters: any four shown characters pass. Both
    /// outcomes clear the shown text and the queue.
    /// </summary>
    public bool verificarClave()
    {
        if (4 == texto.text.Length)
        {
            acciones = "";
            texto.text = "";
            return true;
        }
        else
        {
            acciones = "";
            texto.text = "";
            return false;
        }
        
    }

    public void AddLetra(char letra)
    {
        // A '.' clears the whole text instead of being appended.
        if (letra == '.')
        {
            texto.text = "";
            return;
        }
        texto.text += letra;
    }

    public void AddPalabra(string palabra)
    {
        acciones += palabra;
    }

    public void AddNumero(double numero)
    {
        // Digits 0 to 9 format as a single character, for example 7 becomes "7".
        AddPalabra(numero.ToString());
    }

    public void EliminarUltimaLetra()
    {
        if (texto.text.Length > 0)
        {
            texto.text = texto.text.Remove(texto.text.Length - 1);
        }
    }

    public void Borrar()
    {
        // With "12" shown, this queues "--", removing both characters over two typing steps.
        string borrar = "";
        for (int i = 0; i < texto.text.Length; i++)
        {
            borrar += "-";
        }
        acciones += borrar;
    }

    public void Reset()
    {
        acciones = "";
        texto.text = "";
    }

    public bool VerificarMonto()
    {
        double result;
        // If parsing fails, result is 0, so an empty or non-numeric text counts as invalid. Only a
        // positive value keeps the text; anything else clears it.
        double.TryParse(texto.text.ToString(), out result);
        if (result > 0)
        {
            return true;
        }
        Reset();
        return false;
    }

}
