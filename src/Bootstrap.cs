using UnityEngine;
using UnityEngine.SceneManagement;

namespace AdventureCore {
    public sealed class Bootstrap : MonoBehaviour {

        const string GLOBAL_MODULE = "Global Module";

        // additively loads the global module scene, if not yet loaded, to initialise everything
        void Awake () {
            // The check keeps the Global Module from loading more than once when several scenes
            // contain a Bootstrap.
            if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName(GLOBAL_MODULE).IsValid()) {
                UnityEngine.SceneManagement.SceneManager.LoadScene(GLOBAL_MODULE, LoadSceneMode.Additive);
            }
            // Disabled after the first Awake because it has no per-frame work.
            enabled = false;
        }
    }
}
