/*
 * Counts collected fragments for the scene through the static instance, which the most recently
 * awakened GameManager sets. Each pickup refreshes FragmentsUI and compares the count with the
 * target for exact equality.
 */
using UnityEngine;


public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public int fragmentsCount = 0;
    public int fragmentsTarget = 3;
    public System.Action OnFragmentsCollected;

    private void Awake()
    {
        instance = this;
    }

    public void FragmentPickUp()
    {
        fragmentsCount++;
        FragmentsUI.Instance.Refresh(fragmentsCount);
        // Raised once, when the count reaches fragmentsTarget.
        if (fragmentsCount == fragmentsTarget)
        {
            OnFragmentsCollected?.Invoke();
        }
    }
}
