/*
 * Keeps every SpriteRenderer under the Player-tagged object hidden while this component runs. It
 * collects them on Start and on OnEnable, disables the whole set again each frame and drops
 * renderers that have been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableRendererOnStart : MonoBehaviour
{
    GameObject _playerObj;
    /// <summary>
    /// The cached object is looked up again when it is missing or destroyed, since a destroyed
    /// object tests false.
    /// </summary>
    GameObject playerObj
    {
        get
        {
            if (!_playerObj)
                _playerObj = GameObject.FindGameObjectWithTag("Player");

            return _playerObj;
        }
    }

    /// <summary>
    /// A HashSet means collecting again on each enable adds no duplicates. Update does not collect
    /// again, so renderers added to the player later stay visible until the next OnEnable.
    /// </summary>
    HashSet<SpriteRenderer> spriteRenderers = new HashSet<SpriteRenderer>();

    void Start()
    {
        DisablePlayerRenderer();
    }

    void OnEnable()
    {
        DisablePlayerRenderer();
    }

    void DisablePlayerRenderer()
    {
        if (playerObj)
        {
            Component[] renderers = playerObj.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer rend in renderers)
                spriteRenderers.Add(rend);
            DisableRenderers();
        }
    }

    void DisableRenderers()
    {
        bool hasDestroyedRenderer = true;
        // Removing an entry during foreach would break the enumerator. Each pass removes at most
        // one destroyed entry and restarts, until a pass finds none.
        while (hasDestroyedRenderer)
        {
            hasDestroyedRenderer = false;
            foreach (SpriteRenderer rend in spriteRenderers)
            {
                if (!rend)
                {
                    hasDestroyedRenderer = true;
                    spriteRenderers.Remove(rend);
                    break;
                }
                else
                {
                    rend.enabled = false;
                }
            }
        }
    }

    private void Update()
    {
        if (playerObj)
            DisableRenderers();
    }
}
