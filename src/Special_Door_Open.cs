using UnityEngine;

public class Special_Door_Open : MonoBehaviour
{
    public Canvas canvas_Door;
    bool open_Door_Click = false;

    void Start()
    {
        open_Door_Click = false;
    }
    void Update()
    {
        // A click is handled once, on the next Update after Open_Door_Action.
        if (open_Door_Click == true)
        {
            open_Door_Click = false;
            Open_Door();
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // The door canvas is visible only while a Player-tagged collider is inside the trigger.
        if (other.tag == "Player")
        {
            canvas_Door.enabled = true;
        }
    }
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            canvas_Door.enabled = false;
        }
    }
    public void Open_Door_Action()
    {
        open_Door_Click = true;
    }
    public void Open_Door()
    {
        // Quaternion components are set directly, not as Euler angles. x and z copy the current
        // quaternion's components.
        Quaternion door_Rotation = new Quaternion(transform.rotation.x, 90, transform.rotation.z, 0);
        transform.rotation = door_Rotation;
    }
}
