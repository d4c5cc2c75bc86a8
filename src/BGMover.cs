/*
 * Scrolls an object every frame at X and Y speeds and wraps X back by XLength once it passes
 * startingPos.x ± XLength, so a background loops. For example, with start x=0, XLength=10 and a
 * positive speed, a frame that lands on x=10.3 resets it to 0.3. The overshoot is kept, but Y and
 * Z are reset to their starting values.
 */
using UnityEngine;

public class BGMover : MonoBehaviour
{
    public float YDistPerTick;
    public float XDistPerTick;
    public float XLength;

    private Vector3 startingPos;
    private float stoppingPosX;

	// Use this for initialization
	void Start ()
    {
        startingPos = transform.position;
        stoppingPosX = startingPos.x + XLength;

        // A negative X speed moves left, so the stop point lies XLength to the left of the start.
        if(XDistPerTick < 0.0f)
        {
            stoppingPosX = startingPos.x - XLength;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        Vector3 currentPos = transform.position;

        // The PerTick values are scaled by deltaTime, so they act as units per second.
        float xDist = XDistPerTick * Time.deltaTime;
        float yDist = YDistPerTick * Time.deltaTime;

        currentPos.x = currentPos.x + xDist;
        currentPos.y = currentPos.y + yDist;

        // With an X speed of zero, neither branch runs, so X never wraps and Y drifts freely.
        if (XDistPerTick > 0.0f)
        {
            // Moving to right; reset X where needed
            if (currentPos.x > stoppingPosX)
            {
                Vector3 newPosition = startingPos;
                newPosition.x = currentPos.x - XLength;
                currentPos = newPosition;
            }
        }
        else if (XDistPerTick < 0.0f)
        {
            if (currentPos.x < stoppingPosX)
            {
                Vector3 newPosition = startingPos;
                newPosition.x = currentPos.x + XLength;
                currentPos = newPosition;
            }
        }


        transform.position = currentPos;
	}
}
