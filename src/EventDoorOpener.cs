/*
 * When GameManager raises OnFragmentsCollected, unlocks and opens the assigned door. It subscribes
 * in Start so that GameManager.instance, set in Awake, already exists.
 */
using UnityEngine;

public class EventDoorOpener : MonoBehaviour
{
    public DoorController door; //  закрытая дверь которую мы активируем

    private void Start()
    {
        GameManager.instance.OnFragmentsCollected += OpenDoor;
    }

    private void OpenDoor()
    {
        door.Unlock();
        door.Open();
    }
    
    private void OnDestroy()
    {
        if (!GameManager.instance)
        {
            return;
        }
        
        GameManager.instance.OnFragmentsCollected -= OpenDoor;
    }
}
