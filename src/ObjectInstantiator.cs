/*
 * Builds a static catalog that maps keys to prefabs loaded from Resources. InstanciarObjeto clones
 * a prefab by key, optionally under a parent, and returns null for unknown keys. The catalog
 * exists only after some instance's Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectInstantiator : MonoBehaviour
{
    static Dictionary<string, GameObject> catalogoObjetos;

    void Start()
    {
        // The dictionary is static and shared, so only the first Start loads the prefabs.
        if (catalogoObjetos == null)
        {
            catalogoObjetos = new Dictionary<string, GameObject>
            {
                { "Tarjeta", Resources.Load<GameObject>("Prefabs/CreditCard") },
                { "Plata", Resources.Load<GameObject>("Prefabs/Money") },
                { "Auriculares", Resources.Load<GameObject>("Prefabs/Headset/Headset") },
                { "Carta_Menu", Resources.Load<GameObject>("Prefabs/Accesorios/Carta_Menu") }
            };
        }
    }

    public static GameObject InstanciarObjeto(string nombreObjeto, Transform parent = null)
    {
        if (catalogoObjetos.ContainsKey(nombreObjeto))
        {
            GameObject instancia;
            if (parent != null)
            {
                instancia = Instantiate(catalogoObjetos[nombreObjeto], parent);
            }
            else
            {
                instancia = Instantiate(catalogoObjetos[nombreObjeto]);
            }
            // Naming the clone after its key replaces the name Unity gives a clone.
            instancia.name = nombreObjeto;
            return instancia;
        }
        return null;
    }
}
