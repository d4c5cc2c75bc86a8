using UnityEngine;

public class MuteGame : MonoBehaviour
{
    // a simple script that will mute the game when called
    public void SwitchMute(bool _value)
    {
        // AudioListener.volume is global, so this mutes or unmutes all audio. True restores full
        // volume.
        AudioListener.volume = _value ? 1 : 0;
    }
}
