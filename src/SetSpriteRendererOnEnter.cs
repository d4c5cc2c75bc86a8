/*
 * On state entry, sets flipX and flipY on a SpriteRenderer. It uses the renderer on the object
 * named nameToGet, or the one on the animator's own object when the name is empty.
 */
using UnityEngine;

public class SetSpriteRendererOnEnter : StateMachineBehaviour
{

    public string nameToGet = "";
    public bool flipX;
    public bool flipY;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        SpriteRenderer sprite;
        if (!string.IsNullOrEmpty(nameToGet))
        {
            GameObject target = GameObject.Find(nameToGet);
            if (target == null)
            {
                // If no object has that name, the method ends quietly without flipping anything.
                return;
            }
            sprite = target.GetComponent<SpriteRenderer>();
        }
        else
        {
            sprite = animator.gameObject.GetComponent<SpriteRenderer>();
        }
        sprite.flipX = flipX;
        sprite.flipY = flipY;
    }
}
