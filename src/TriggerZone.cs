/*
 * Advances the objective when a collider whose object has a PlayerController enters, passing this
 * zone's objective id.
 */
using StarterAssets;
using UnityEngine;

public class TriggerZone : MonoBehaviour
{
    [SerializeField] private ObjectiveManager.ObjectiveId objectiveId;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.GetComponent<PlayerController>())
            return;

        ObjectiveManager.instance.TriggerEnter(objectiveId);
    }
}
