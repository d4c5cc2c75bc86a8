/*
 * Sits on a spawned tutorial prefab. CloseTutorial asks the parent TutorialSpawner to remove it,
 * and the video methods play a clip once it is prepared, stopping a previously registered player
 * at that point.
 */
using UnityEngine;
using UnityEngine.Video;

namespace AdventureCore
{
    public class TutorialTemplate : MonoBehaviour
    {
        private VideoPlayer _playerToDisable;
        public void CloseTutorial()
        {
            TutorialSpawner spawner = GetComponentInParent<TutorialSpawner>();
            if (spawner)
            {
                spawner.DespawnTutorial();
            }
            // Set here as well so the pause menu comes back even when the tutorial has no
            // TutorialSpawner parent.
            GameManager.instance.Hud.disablePauseMenu = false;
        }

        public void SetClipToDisable(VideoPlayer playerToDisable)
        {
            _playerToDisable = playerToDisable;
        }

        public void PlayVideoClipAfterPrepare(VideoPlayer playerToPrepare)
        {
            if (!playerToPrepare.isPrepared)
            {
                playerToPrepare.prepareCompleted += OnVideoClipPrepared;
                playerToPrepare.Prepare();
            }
            else
            {
                OnVideoClipPrepared(playerToPrepare);
            }

            GameManager.instance.Hud.disablePauseMenu = true;
        }

        public void OnVideoClipPrepared(VideoPlayer source)
        {
            source.Play();
            // The player to disable is stopped only once, because the reference is cleared after
            // stopping.
            if (_playerToDisable)
            {
                _playerToDisable.Stop();
                _playerToDisable = null;
            }
        }
    }
}
