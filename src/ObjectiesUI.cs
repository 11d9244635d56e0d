/*
 * Keeps a static reference to the scene's instance and replaces the objectives text with whatever
 * string Refresh receives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiesUI : MonoBehaviour
{
    [SerializeField] private Text objectivesText;

    public static ObjectiesUI instance;

    private void Awake()
    {
        instance = this;
    }

    public void Refresh(string text)
    {
        objectivesText.text = text;
    }
}
