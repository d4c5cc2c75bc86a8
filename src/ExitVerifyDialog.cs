/*
 * Freezes game time while the exit confirmation is enabled and shows the mouse buttons, then
 * restores normal time scale when it is disabled.
 */
using UnityEngine;
using AdventureCore;

namespace AdventureCore
{
public class ExitVerifyDialog : MonoBehaviour {

     [SerializeField]
     private GameObject _mouseButtons;

    private void OnEnable()
    {
        Time.timeScale = 0;
        _mouseButtons.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        Time.timeScale = 1f;
    }
}
}
