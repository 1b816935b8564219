/*
 * Enables a door canvas while a Player-tagged collider is inside the trigger. Open_Door_Action
 * only sets a flag; the next Update clears it and turns the door.
 */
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
        if (open_Door_Click == true)
        {
            // Clearing the flag before opening makes one click open the door once.
            open_Door_Click = false;
            Open_Door();
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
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
        // Turns the door to 90 degrees about Y; x and z keep the current Euler angles.
        Quaternion door_Rotation = Quaternion.Euler(transform.eulerAngles.x, 90, transform.eulerAngles.z);
        transform.rotation = door_Rotation;
    }
}
