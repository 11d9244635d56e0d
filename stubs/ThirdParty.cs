// Stand-ins for two third-party packages that no registry serves: Unity's Starter Assets
// (StarterAssets) and the SlimUI Modern Menu (SlimUI.ModernMenu), written from src/'s calls alone.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StarterAssets
{
    /// <summary>Holds the camera pitch that the game saves and restores; it moves nothing itself.</summary>
    public class FirstPersonController : MonoBehaviour
    {
        public float Pitch { get; set; }
    }

    /// <summary>Holds the player's look input and cursor settings.</summary>
    public class StarterAssetsInputs : MonoBehaviour
    {
        public Vector2 look;
        public bool cursorLocked = true;
        public bool cursorInputForLook = true;
    }
}

namespace SlimUI.ModernMenu
{
    /// <summary>Loads a scene; its loading screen is art and stays out.</summary>
    public class UIMenuManager : MonoBehaviour
    {
        public void LoadScene(string scene) => SceneManager.LoadScene(scene);
    }
}
