// Stand-in for the PolyNav asset's PolyNavAgent (the asset is not available here): walks straight to its goal at its speed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PolyNavAgent : MonoBehaviour
{
    public PolyNav2D map;
    public float maxSpeed = 3.5f;
    // 0: the speed ignores the agent's scale; 1: the speed is proportional to transform.localScale.y.
    public float speedByScale;
    public float stoppingDistance = 0.1f;
    public float slowingDistance = 1f;
    public float accelerationRate = 2f;
    public float decelerationRate = 2f;

    public event Action OnDestinationReached;
    public event Action OnDestinationInvalid;

    private readonly List<Vector2> _activePath = new List<Vector2>();
    private Vector2 _velocity;
    private Action<bool> _reachedCallback;

    public Vector2 position
    {
        get { return transform.position; }
        set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public PolyNav2D polyNav
    {
        get { return map != null ? map : PolyNav2D.current; }
    }

    public bool hasPath
    {
        get { return _activePath.Count > 0; }
    }

    public bool pathPending
    {
        get { return false; }
    }

    public float currentSpeed
    {
        get { return _velocity.magnitude; }
    }

    public Vector2 movingDirection
    {
        get { return hasPath ? _velocity.normalized : Vector2.zero; }
    }

    public bool SetDestination(Vector2 goal, Action<bool> callback = null)
    {
        if (polyNav == null)
        {
            Debug.LogError("PolyNavAgent: no PolyNav2D map");
            return false;
        }
        _reachedCallback = callback;
        if ((goal - position).magnitude <= stoppingDistance)
        {
            OnArrived();
            return true;
        }
        if (!polyNav.PointIsValid(goal))
        {
            Stop();
            OnDestinationInvalid?.Invoke();
            Finish(false);
            return false;
        }
        _activePath.Clear();
        _activePath.Add(goal);
        return true;
    }

    public void Stop()
    {
        _activePath.Clear();
        _velocity = Vector2.zero;
    }

    public void FakeDestinationReached()
    {
        OnArrived();
    }

    public void UpdateAgent(float deltaTime)
    {
        if (!hasPath)
        {
            return;
        }
        Vector2 toGoal = _activePath[0] - position;
        float speed = maxSpeed * Mathf.Lerp(1f, Mathf.Abs(transform.localScale.y), speedByScale);
        float step = Mathf.Min(speed * deltaTime, toGoal.magnitude);
        // Velocity jumps straight to full speed and movement ends at the stopping distance, so
        // accelerationRate, decelerationRate and slowingDistance play no part here, while
        // PolyNav's agent uses them to ease up to speed and slow near the goal.
        _velocity = toGoal.normalized * speed;
        position += toGoal.normalized * step;
        if ((_activePath[0] - position).magnitude <= stoppingDistance)
        {
            OnArrived();
        }
    }

    private void Update()
    {
        UpdateAgent(Time.deltaTime);
    }

    private void OnArrived()
    {
        Stop();
        OnDestinationReached?.Invoke();
        Finish(true);
    }

    private void Finish(bool reached)
    {
        Action<bool> callback = _reachedCallback;
        _reachedCallback = null;
        callback?.Invoke(reached);
    }
}
