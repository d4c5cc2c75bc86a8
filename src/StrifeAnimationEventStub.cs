using UnityEngine;

/// <summary>
/// Provides empty PauseMovement and UnPauseMovement methods; calling either has no effect.
/// </summary>
public class StrifeAnimationEventStub : MonoBehaviour
{

    public void PauseMovement(){ }

    public void UnPauseMovement(){ }

}
