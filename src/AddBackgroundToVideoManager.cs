/*
 * Holds a background sprite and returns the one scene instance, found on first use and then
 * cached.
 */
using AdventureCore;
using UnityEngine;

public class AddBackgroundToVideoManager : MonoBehaviour
{
    private static AddBackgroundToVideoManager instance;
    public Sprite backgroundSprite;

    public static AddBackgroundToVideoManager Instance
    {
        get
        {
            if (instance == null)
            {
                // The scene is searched only while the cached reference is null, so a destroyed
                // instance is looked up again.
                instance = GameObject.FindObjectOfType<AddBackgroundToVideoManager>();
            }
            return instance;
        }
    }
}
