/*
 * Types a string into a 3D TextMeshPro text one character at a time and then notifies an observer.
 * addPalabra queues the text and activates the component. Update writes a character whenever the
 * delayed flag allows it, and escribir re-arms that flag 0.05 s later. Once the queue is empty,
 * the component deactivates, and after one second Notificar clears the text and calls the
 * observer.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScriptInputCel : MonoBehaviour
{
    private TextMeshPro texto;
    private string acciones;

    private bool delayed;

    private bool desactivado;

    private Director.Scripts.IObserver observer;

    void Awake()
    {
        // Starts inactive, so nothing is typed until addPalabra or setActiv.
        desactivado = true;
        acciones = "";
        texto = gameObject.transform.GetComponent<TextMeshPro>();
        texto.text = "";
        delayed = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (desactivado)
        {
            return;
        }
        if (delayed)
        {
            escribir();
        }
    }

    public void setObserver(Director.Scripts.IObserver obs)
    {
        observer = obs;
    }

    [ContextMenu("Active")]
    public void setActiv()
    {
        desactivado = !desactivado;
    }

    [ContextMenu("Add")]
    public void addd()
    {
        addPalabra("Hoollaaa");
    }

    [ContextMenu("Delayed")]
    public void setDelay()
    {
        delayed = !delayed;
    }

    private void Notificar()
    {
        // The text is cleared before the observer runs, so the observer sees an empty field.
        reset();
        if (observer != null)
        {
            observer.Notify();
        }
    }

    /// <summary>
    /// For "Hola", four calls write H, o, l, a at least 0.05 s apart. The next call finds the queue
    /// empty, stops typing and schedules Notificar one second later.
    /// </summary>
    private void escribir()
    {
        if (acciones.Length > 0)
        {
            delayed = false;
            addLetra(acciones[0]);
            acciones = acciones.Remove(0, 1);
        }
        else
        {
            desactivado = true;
            Invoke("Notificar",1);
        }
        Invoke("alreadyDelayed", 0.05f);
    }

    private void alreadyDelayed()
    {
        delayed = true;
    }

    public void addLetra(char letra)
    {
        texto.text += letra;
    }

    public void addPalabra(string palabra)
    {
        // Replaces any text still queued instead of appending to it. Characters already shown stay
        // on screen.
        acciones = palabra;
        desactivado = false;
    }


    [ContextMenu("Reset")]
    public void reset()
    {
        acciones = "";
        texto.text = "";
    }
}
