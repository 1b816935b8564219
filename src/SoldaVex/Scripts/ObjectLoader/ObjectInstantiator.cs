/*
 * Spawns a prefab from Resources/ObjectsResources by name, either at a fixed spot or offset from a
 * previous object, and returns it under the prefab's name without the clone suffix.
 */
using UnityEngine;

namespace SoldaVex.Scripts.ObjectLoader
{
    public static class ObjectInstantiator
    {
        private static string ObjectsPath = "Resources/ObjectsResources";
        public static GameObject InstanciarObjeto(string objName, GameObject lastExecutedCreationObj)    
        {
            string nombre;
            if(lastExecutedCreationObj != null)
            {
                // The object is placed one local-scale step along x and z from
                // lastExecutedCreationObj, at height -0.5. For example, a previous object at (2,
                // 0, 3) with scale (1, 1, 1) gives (3, -0.5, 4).
                nombre = GameObject.Instantiate(Resources.Load<GameObject>("ObjectsResources/" + objName), new Vector3(lastExecutedCreationObj.transform.position.x + lastExecutedCreationObj.transform.localScale.x, -0.5f, lastExecutedCreationObj.transform.position.z + lastExecutedCreationObj.transform.localScale.z), Quaternion.Euler(0, -90, 0)).name;// Se instancia el objeto en el mundo
            }
            else
            {
                nombre = GameObject.Instantiate(Resources.Load<GameObject>("ObjectsResources/" + objName), new Vector3(0, -0.5f, 0), Quaternion.Euler(0, -90, 0)).name;// Se instancia el objeto en el mundo
            }
            // GameObject.Find looks the object up again by its clone name among active objects.
            GameObject objeto = GameObject.Find(nombre);// Se lo busca
            // Dropping "(Clone)" lets later lookups by the plain name, such as in
            // Accion_Agarrar.Configure, find this object.
            objeto.name = objeto.name.Replace("(Clone)", "").Trim();// Se cambia el nombre                                     

            return objeto;
        }
    }

}
