using UnityEngine;
using Director.Scripts;
using UnityEngine.AI;

public class AgilebotCreator : MonoBehaviour
{
     /// <summary>
     /// Resources.Load needs the prefab under a Resources folder at Prefabs/ChatTemplates.
     /// </summary>
     private GameObject _chatTemplateUI;

    // The engine refuses loading in a field initializer, so the template is loaded here.
    void Awake()
    {
        _chatTemplateUI = Resources.Load<GameObject>("Prefabs/ChatTemplates/ChatTemplateUI");
    }


    public void createAgileBot(GameObject gameObject, Vector3 posicion)
    {
        GameObject obstaculo = Instantiate(gameObject, posicion, Quaternion.identity);
        // setting collider to the gameobject
        SphereCollider collider = obstaculo.AddComponent<SphereCollider>();
        // The trigger sphere reaches 2 units around a point 1 unit up and detects without
        // blocking.
        collider.radius = 2;
        collider.center = new Vector3(0, 1, 0);
        collider.isTrigger = true;
        // Trigger events need a Rigidbody; gravity is off so the object does not fall.
        Rigidbody rd = obstaculo.AddComponent<Rigidbody>();
        rd.useGravity = false;
        
        // Instantiate Chat Template UI
        GameObject _chatTemplateInstance = Instantiate(_chatTemplateUI, Vector3.zero, Quaternion.identity);
        // Drops the "(Clone)" suffix so lookups by the template's name still match.
        _chatTemplateInstance.name = _chatTemplateUI.name;
        _chatTemplateInstance.transform.SetParent(obstaculo.transform);

        // adding a script to activate the interaction with the gameObject
        obstaculo.AddComponent<ActivateTalkPanel>();

    }
}
