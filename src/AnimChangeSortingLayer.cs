/*
 * Sets the sprite renderer's sorting order, not its sorting layer, to the number given.
 */
using UnityEngine;

public class AnimChangeSortingLayer : MonoBehaviour
{
    public SpriteRenderer SpriteToChange;

    public void SetSortingLayer(int layerNum)
    {
        SpriteToChange.sortingOrder = layerNum;
    }
}
