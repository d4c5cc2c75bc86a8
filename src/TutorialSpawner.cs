/*
 * Shows one tutorial prefab at a time under this object, points its video players at a shared
 * camera, turns on the HUD click catcher and turns off the pause menu. DespawnTutorial undoes all
 * of these.
 */
using UnityEngine;

namespace AdventureCore
{
    public class TutorialSpawner : MonoBehaviour
    {
        public Camera _tutorialVideoCamera;
        TutorialTemplate _activeTutorial;
        public void SpawnTutorial(TutorialTemplate tutorialToSpawn)
        {
            // An existing tutorial is despawned first. That call re-enables the pause menu, which
            // is disabled again at the end of this method.
            if (_activeTutorial)
            {
                DespawnTutorial();
            }

            _activeTutorial = Instantiate(tutorialToSpawn, this.transform);
            
            if (_activeTutorial)
            {
                UnityEngine.Video.VideoPlayer[] players = _activeTutorial.GetComponentsInChildren<UnityEngine.Video.VideoPlayer>();
                if(players != null)
                {
                    foreach(var player in players)
                    {
                        player.targetCamera = _tutorialVideoCamera;
                    }
                }
                GameManager.instance.Hud.SetClickCatcherActive(true);
            }

            GameManager.instance.Hud.disablePauseMenu = true;
           
        }
        public void DespawnTutorial()
        {
            if (_activeTutorial)
            {
                Destroy(_activeTutorial.gameObject);
                _activeTutorial = null;
            }
            // The click catcher and the pause menu are reset even when no tutorial was active.
            GameManager.instance.Hud.SetClickCatcherActive(false);
            GameManager.instance.Hud.disablePauseMenu = false;
            return;
        }
    }
}
