/*
 * Returns the current party leader's stored position as the spawn point.
 */
using AdventureCore;
using UnityEngine;

public class LastPositionSpawner : MonoBehaviour
{
    public Vector3 GetSpawnPosition()
    {
        return GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Position;
    }
}
