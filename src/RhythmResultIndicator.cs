/*
 * Shows one of three sprites on the attached SpriteRenderer to mark a result as empty, success or
 * fail; Awake caches the renderer that the other methods use.
 */
using UnityEngine;

public class RhythmResultIndicator : MonoBehaviour
{
    public Sprite EmptySprite = null;
    public Sprite SuccessSprite = null;
    public Sprite FailSprite = null;

    private SpriteRenderer _resultSprite = null;
    
    void Awake()
    {
        _resultSprite = GetComponent<SpriteRenderer>();
    }

    public void ResetIndicator()
    {
        _resultSprite.sprite = EmptySprite;
    }

    public void OnSuccess()
    {
        _resultSprite.sprite = SuccessSprite;
    }

    public void OnFail()
    {
        _resultSprite.sprite = FailSprite;
    }
}
