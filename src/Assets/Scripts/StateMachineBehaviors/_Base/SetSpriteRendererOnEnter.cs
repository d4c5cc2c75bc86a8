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
            sprite = GameObject.Find(nameToGet).GetComponent<SpriteRenderer>();
        }
        else
        {
            sprite = animator.gameObject.GetComponent<SpriteRenderer>();
        }
        sprite.flipX = flipX;
        sprite.flipY = flipY;
    }
}
