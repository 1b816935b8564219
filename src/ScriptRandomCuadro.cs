/*
 * Gives this object's Image a random sprite from the ImagesPainting resources, loaded once into a
 * shared static array, then removes the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptRandomCuadro : MonoBehaviour
{
    static Sprite[] opciones;
    void Awake()
    {
        if (opciones == null || opciones.Length == 0)
        {
            opciones = Resources.LoadAll<Sprite>("ImagesPainting");
        }
        
        gameObject.GetComponent<Image>().sprite = opciones[Random.Range(0,opciones.Length)];

        Destroy(this);
    }
}
