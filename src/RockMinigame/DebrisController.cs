using System;
using UnityEngine;

namespace RockMinigame
{
/// <summary>
/// Moves the rock toward a target each frame. A pending drop uses the drop speed and calls back
/// once when the rock lands.
/// </summary>
public class DebrisController : MonoBehaviour
{
    //Animator of the rock: bool "Lifted" while it hovers, int "RockStage" 0 on the ground, 1..NumRockStages while lifting
    [SerializeField]
    private Animator _animator;

    //How fast the rock follows the lift and x axis moves, and how fast it falls
    [SerializeField]
    private float _moveSpeed = 5f, _dropSpeed = 10f;

    private Vector3 _restPosition;
    private Vector3 _targetPosition;

    private Action _onDropped;

    void Awake()
    {
        _restPosition = transform.localPosition;
        _targetPosition = _restPosition;
    }

    void Update()
    {
        float speed = _onDropped != null ? _dropSpeed : _moveSpeed;
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, _targetPosition, speed * Time.deltaTime);

        // Exact equality holds because MoveTowards lands exactly on the target.
        if (_onDropped != null && transform.localPosition == _targetPosition)
        {
            // The callback is cleared before it runs so it can start a new lift or drop without
            // that state being wiped.
            Action onDropped = _onDropped;
            _onDropped = null;
            onDropped();
        }
    }

    public void SetRockLifted(bool lifted)
    {
        _animator.SetBool("Lifted", lifted);
    }

    public void SetRockStage(int stage)
    {
        _animator.SetInteger("RockStage", stage);
    }

    public void OnLiftIncrement(float y)
    {
        //the lift starts over once the rock has landed
        if (_onDropped != null)
        {
            return;
        }

        _targetPosition.y = y;
    }

    /// <summary>
    /// X still follows during a drop.
    /// </summary>
    public void OnDebrisMoveX(float x)
    {
        _targetPosition.x = x;
    }

    public void DropDebris(Action onDropped)
    {
        _onDropped = onDropped;
        _targetPosition.y = _restPosition.y;

        SetRockStage(0);
    }

    public void ResetDebris()
    {
        _onDropped = null;
        _targetPosition = _restPosition;
        transform.localPosition = _restPosition;

        SetRockLifted(false);
        SetRockStage(0);
    }
}
}
