/*
 * Exposes the most recently awakened instance statically and writes a given fragment number into
 * its text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class FragmentsUI : MonoBehaviour
{
    [SerializeField] private Text count;
    
    public static FragmentsUI Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Refresh(int fragmentNumber)
    {
        count.text = fragmentNumber.ToString();
    }
}
