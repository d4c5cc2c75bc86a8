/*
 * On leaving its animator state, turns off the SpriteRenderer of each named object while leaving
 * the object itself active. Empty names, missing objects and objects without a renderer are
 * skipped.
 */
using UnityEngine;

public class DeactivateSpriteOnExit : StateMachineBehaviour {

    public string[] objsToDeactivate;

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        foreach (var sprite in objsToDeactivate)
        {
            if (sprite.Length > 0)
            {
                // Find only returns active objects, so an object that is already inactive is not
                // touched.
                GameObject spriteObj = GameObject.Find(sprite);
                if (spriteObj)
                {
                    SpriteRenderer spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();
                    if (spriteRenderer)
                        spriteRenderer.enabled = false;
                }
            }
        }
	}
}
