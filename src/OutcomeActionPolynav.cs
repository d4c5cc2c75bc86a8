/*
 * Overrides movement tuning on the party leader's PolyNavAgent and on one follower's agent, if
 * there is a follower. A field left at 0 means leave unchanged, so this action cannot set any
 * setting to zero. DrawAction builds its summary with the same zero rule, listing only the fields
 * that will be written.
 */
using AdventureCore;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;
using UnityEngine;

public class OutcomeActionPolynav : OutcomeActionBase
{
    public float MaxSpeed;
    public float SpeedByScale;
    public float StoppingDistance;
    public float SlowingDistance;
    public float AccelerationRate;
    public float DecelerationRate;

    public override string ActionName { get { return "Polynav"; } }

    public override OutcomeActionBase Create()
    {
        return ScriptableObject.CreateInstance<OutcomeActionPolynav>();
    }

    public override void RunAction()
    {
        UpdatePolynavAgent(SceneManager.instance.CurrentParty.Leader.PolyNavAgent);
        // GetAnyFollower yields at most one follower, so only one follower agent is updated.
        if (SceneManager.instance.CurrentParty.GetAnyFollower() != null)
        {
            UpdatePolynavAgent(SceneManager.instance.CurrentParty.GetAnyFollower().PolyNavAgent);
        }

        OnActionFinished();
    }

    public override void DrawAction()
    {
        string sentance = "Updating ";
        if (MaxSpeed != 0.0f)
        {
            sentance += "max speed, ";
        }
        if (SpeedByScale != 0.0f)
        {
            sentance += "speed by scale, ";
        }
        if (StoppingDistance != 0.0f)
        {
            sentance += "stopping distance, ";
        }
        if (SlowingDistance != 0.0f)
        {
            sentance += "slowing distance, ";
        }
        if (AccelerationRate != 0.0f)
        {
            sentance += "accel rate, ";
        }
        if (DecelerationRate != 0.0f)
        {
            sentance += "decel rate, ";
        }

        // The text is unchanged only when every field is 0, giving "Updating none"; setting only
        // MaxSpeed gives "Updating max speed, " with the trailing comma kept.
        if (sentance == "Updating ")
        {
            sentance += "none";
        }

        GUILayout.Label(sentance);
    }

    private void UpdatePolynavAgent(PolyNavAgent agent)
    {
        // Each field is compared with exactly 0.0f, so any non-zero value, including a negative
        // one, is written to the agent.
        if (MaxSpeed != 0.0f)
        {
            agent.maxSpeed = MaxSpeed;
        }
        if (SpeedByScale != 0.0f)
        {
            agent.speedByScale = SpeedByScale;
        }
        if (StoppingDistance != 0.0f)
        {
            agent.stoppingDistance = StoppingDistance;
        }
        if (SlowingDistance != 0.0f)
        {
            agent.slowingDistance = SlowingDistance;
        }
        if (AccelerationRate != 0.0f)
        {
            agent.accelerationRate = AccelerationRate;
        }
        if (DecelerationRate != 0.0f)
        {
            agent.decelerationRate = DecelerationRate;
        }
    }
}
