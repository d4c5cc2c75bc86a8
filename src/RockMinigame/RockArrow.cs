/*
 * An on-screen arrow button for the rock minigame: it holds a direction, takes its sprite from the
 * RockMinigameController singleton by direction and pressed state, and forwards pointer down and
 * up to the controller's ArrowClick and ArrowRelease. The direction captured on press is the one
 * reported on release. DisableArrow clears the pressed look and hides the arrow. The controller
 * instance must exist before a direction is set or a pointer event arrives, because every sprite
 * update reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RockMinigame
{
public class RockArrow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private Image _image;

    private Direction _currentDirection;

    private bool _pressed;

    //the direction sent on press, so the release matches it even if the arrows were regenerated meanwhile
    private Direction _pressedDirection;

    /// <summary>
    /// Setting the direction redraws the sprite at once and keeps the current pressed look.
    /// </summary>
    public Direction currentDirection
    {
        get
        {
            return _currentDirection;
        }
        set
        {
            _currentDirection = value;
            UpdateSprite();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pressed = true;
        _pressedDirection = _currentDirection;
        UpdateSprite();

        RockMinigameController.instance.ArrowClick(_pressedDirection);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release with no matching press sends nothing, for example after DisableArrow has
        // cleared the flag.
        if (!_pressed)
        {
            return;
        }

        _pressed = false;
        UpdateSprite();

        RockMinigameController.instance.ArrowRelease(_pressedDirection);
    }

    public void DisableArrow()
    {
        _pressed = false;
        UpdateSprite();

        gameObject.SetActive(false);
    }

    public void Reposition(Vector2 position)
    {
        // Only x and y move; the current z is kept.
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public Vector2 GetPosition()
    {
        // The implicit Vector3 to Vector2 conversion drops z.
        return transform.position;
    }

    private void UpdateSprite()
    {
        RockMinigameController controller = RockMinigameController.instance;
        // A value outside the four cases leaves the current sprite unchanged.
        switch (_currentDirection)
        {
            case Direction.Up:
                _image.sprite = _pressed ? controller.UpArrowPressed : controller.UpArrow;
                break;
            case Direction.Down:
                _image.sprite = _pressed ? controller.DownArrowPressed : controller.DownArrow;
                break;
            case Direction.Left:
                _image.sprite = _pressed ? controller.LeftArrowPressed : controller.LeftARrow;
                break;
            case Direction.Right:
                _image.sprite = _pressed ? controller.RightArrowPressed : controller.RightArrow;
                break;
        }
    }
}
}
