using StarterAssets;
using UnityEngine;

public class TriggerZone : MonoBehaviour
{
    [SerializeField] private ObjectiveManager.ObjectiveId objectiveId;

    private void OnTriggerEnter(Collider other)
    {
        // The collider must have a PlayerController on its own GameObject; one only on a parent
        // does not count.
        bool condition = other.GetComponent<PlayerController>();
        if (condition == false)
            return;

        ObjectiveManager.instance.TriggerEnter(objectiveId);
    }
}
