/*
 * Plays one clip chosen at random from the list, and plays nothing when the list is null or empty.
 */
using UnityEngine;
using AdventureCore;

public class SFXRandomizer : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] clips;

    public void PlaySound()
    {
        if(clips != null && clips.Length > 0)
            GameManager.instance.PlayWorldSound(clips[Random.Range(0,clips.Length)]);
    }
}
