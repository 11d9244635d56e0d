/*
 * Tracks the current objective as a singleton. Trigger zones report their objective, and the
 * manager advances to the next enum value and shows its text. Reporting finish wins the game:
 * monsters shut down, the final screen shows and the player is released.
 */
using UnityEngine;

public class ObjectiveManager : MonoBehaviour
{
    public static ObjectiveManager instance;

    public enum ObjectiveId
    {
        start,
        investigate,
        solvePuzzle,
        findFragments,
        finish
    }

    public ObjectiveId state;
    /// <summary>
    /// Indexed by the enum's integer value, so its order must match ObjectiveId.
    /// </summary>
    public string[] objectiveTexts = new string[]
    {
        "start",
        "investigate",
        "solvePuzzle",
        "findFragments",
        "finish"
    };

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ObjectiesUI.instance.Refresh(objectiveTexts[(int)state]);
    }

    public void TriggerEnter(ObjectiveId triggerObjective)
    {
        if (triggerObjective != ObjectiveId.finish)
        {
            // The next objective follows the reported one, not the current state: a zone set to
            // investigate moves the game to solvePuzzle.
            ChangeObjective((ObjectiveId)((int)triggerObjective + 1));
        }
        else
        {
            Win();
        }
    }

    private void ChangeObjective(ObjectiveId newState)
    {
        state = newState;
        ObjectiesUI.instance.Refresh(objectiveTexts[(int)newState]);
    }

    private void Win()
    {
        MonsterAI.DisableAll();

        if (FinalUI.instance != null)
        {
            FinalUI.instance.Show();
        }

        if (PlayerController.instance != null)
        {
            PlayerController.instance.enabled = false;
            PlayerController.instance.SetCursorLocked(false);
        }
    }
}
