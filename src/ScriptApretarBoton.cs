/*
 * Forwards every trigger entry to the parent's ScriptCajero, passing this object's name as the
 * button; the parent must have that component.
 */
using UnityEngine;

public class ScriptApretarBoton : MonoBehaviour
{
    private ScriptCajero codigoCajero;

    private void Start()
    {
        this.codigoCajero = gameObject.transform.parent.GetComponent<ScriptCajero>();
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log(gameObject.name);
        codigoCajero.ApretarBoton(gameObject.name);
    }
}
