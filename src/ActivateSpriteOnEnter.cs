/*
 * When its animator state is entered, looks up each listed object by name and turns on its
 * SpriteRenderer. Empty names, names with no match and objects without a renderer are skipped.
 */
using UnityEngine;

public class ActivateSpriteOnEnter : StateMachineBehaviour {

    public string[] objectsToActivate;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

        foreach (var sprite in objectsToActivate)
        {
            if (sprite.Length > 0)
            {
                // GameObject.Find only returns active objects, so an inactive target is never
                // found.
                GameObject spriteObj = GameObject.Find(sprite);
                if (spriteObj)
                {
                    SpriteRenderer spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();
                    if (spriteRenderer)
                        spriteRenderer.enabled = true;
                }
            }
        }

	}
}
