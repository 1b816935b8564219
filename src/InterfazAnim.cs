/*
 * Base component whose subclasses implement playAnim, using the public play flag and target.
 */
using UnityEngine;

public abstract class InterfazAnim : MonoBehaviour
{
    public bool play;
    public GameObject personajeAAnimar;

    public abstract void playAnim();
}
