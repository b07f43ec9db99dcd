// Holds the door labels ("denoters"): one child per door, named as the door, shown when the door is in view.
using UnityEngine;

public class DoorDenoterLogic : MonoBehaviour
{
    public static DoorDenoterLogic Me;

    void Awake()
    {
        // Me always points to the latest instance to wake.
        Me = this;
    }

    void OnDestroy()
    {
        // Clears Me only if it is still this instance, so a newer one keeps it.
        if (Me == this)
        {
            Me = null;
        }
    }

    public GameObject GetShowDenoter(GameObject door)
    {
        // Matches a child by the door's exact name; returns null if there is none.
        Transform denoter = transform.Find(door.name);
        return null == denoter ? null : denoter.gameObject;
    }
}
