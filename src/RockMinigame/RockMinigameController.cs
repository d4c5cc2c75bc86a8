/*
 * Runs a two-phase rock minigame. In the lift phase the player clicks, or holds, the up arrow to
 * raise the rock through NumRockStages stages. Once the rock is lifted, arrows appear at random
 * positions, and left/right input pushes it sideways until |RockMovedDirection| reaches
 * HoverNumClicks, which runs a win sequence. Each input pushes the RockFallCheck deadline forward;
 * if it expires, DropRocks resets the state and DebrisObject calls StartLiftSequence back when the
 * drop finishes. UI arrows report through ArrowClick/ArrowRelease, while Update drives hold
 * progress, the fall timer and the fade after a win. The Lifted and RockMovedDirection setters
 * update debris and the mixer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace RockMinigame
{
public class RockMinigameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; RockMinigameDebugManager reads and replaces GameSettings through this
    /// reference.
    /// </summary>
    [HideInInspector]
    public static RockMinigameController instance;

    //public class to make assigning settings easier for the Designers

	[System.Serializable]
	public class RockGameData {
		public bool LiftClickAndHold;
		public float LiftRockFallTime;
		public int LiftNumClicks;
		public float LiftClickTimeToHold;
		public bool HoverClickAndHold;
		public float HoverRockFallTime;
		public int HoverNumClicks;
		public float HoverClickTimeToHold;
		public float HoverArrowChangeTime;
	}

	public RockGameData GameSettings;
	public int NumRockStages = 5;
	public Vector2 LiftButtonMoveSpeed;
	/// <summary>
	/// During the lift, the rock's y goes from RockYLiftStart to RockYLiftEnd in proportion to
	/// progress; x goes from RockXStart to RockXEnd in proportion to |RockMovedDirection| /
	/// HoverNumClicks.
	/// </summary>
	public float RockYLiftStart = -2;
	public float RockYLiftEnd = 1;
	public float RockXEnd = 5;

    private bool lifted;

    private int numLiftClicks;

    /// <summary>
    /// Time.time deadline for dropping the rock; 0 means no drop is pending.
    /// </summary>
    private float RockFallCheck;

    /// <summary>
    /// Signed sideways progress in steps, where positive is right and negative is left.
    /// </summary>
    private int rockMovedDirection;
    [SerializeField]
    private float RockUpVol = -10f, RockMoveVolDifference = 20f;
    private bool VolumeDown = false;
    private float _masterVolBeforeWin;

    //In buffers, how many times do you have to move in a direction to
    //count as a move on the X axis
    [SerializeField]
    private int NumberMovesForXAxis; //How many buffers are needed to move arrows

    /// <summary>
    /// Counts taps toward the next step and is signed like rockMovedDirection; it resets to 0 on
    /// each step or change of direction.
    /// </summary>
    private int numMovesXAxis; //how many buffers are there

    //when moving on the X axis, after x seconds, change where the arrows are positioned
    private float arrowTimeCheck;

    [SerializeField]
    private Canvas ArrowCanvas;
    [SerializeField]
    private RockArrow MainUpArrow;

    //The Upper left arrow and lower right arrows to get dimensions.
    [SerializeField]
    private Transform upperLeftArrowConstraints, lowerRightArrowContaints;

    /// <summary>
    /// Arrows are placed at least this far apart when 100 tries allow it.
    /// </summary>
    [SerializeField]
    private float minArrowDistance;
    [SerializeField]
    private RockArrow[] ArrowObjects; // objects that show what arrow to click on the x axis

    [SerializeField]
    public Sprite UpArrow, UpArrowPressed, RightArrow, RightArrowPressed, LeftARrow, LeftArrowPressed, DownArrow, DownArrowPressed;

    public DebrisController DebrisObject;

    public float RockXStart;

	[SerializeField]
	private AudioMixer mixer;

    [SerializeField]
    private AdventureCore.OutcomeSequence OnRockMovedLeftWin, OnRockMovedRightWin;

	/// <summary>
	/// True only while the lift phase accepts input.
	/// </summary>
	private bool _liftSequenceStarted;

	/// <summary>
	/// Seconds held; in the hover phase it rises while Right is held and falls while Left is held,
	/// so it is signed.
	/// </summary>
	private float _clickHoldTimer;

	private bool _clickHoldMouseDown;

	private Direction _heldDirection;

	/// <summary>
	/// False until Update's first frame calls BeginGame.
	/// </summary>
	private bool _gameStarted = false;

	/// <summary>
	/// Picks the hold setting of the current phase, so the mode can differ between lifting and
	/// hovering.
	/// </summary>
	public bool ClickAndHoldActive
	{
		get
		{
			if(!Lifted)
			{
				return GameSettings.LiftClickAndHold;
			}

			return GameSettings.HoverClickAndHold;
		}
	}

	private Vector2 ArrowPositioner;
    /// <summary>
    /// Assigning this sets the debris lift state and MelodyVol, so it is more than a field store.
    /// </summary>
    public bool Lifted {
        get {
            return lifted;
        }
        set {
            lifted = value;

            DebrisObject.SetRockLifted(lifted);

            if(lifted)
            {
				mixer.SetFloat("MelodyVol", RockUpVol + (Mathf.Abs((float)rockMovedDirection) / GameSettings.HoverNumClicks) * RockMoveVolDifference);
            }
            else
            {
				mixer.SetFloat("MelodyVol", -80 + (Mathf.Abs((float)rockMovedDirection) / GameSettings.HoverNumClicks) * RockMoveVolDifference);
            }
        }
    }

    private int NumberLiftClicks {
        get {
            return numLiftClicks;
        }
        set {
            numLiftClicks = value;
        }
    }

    /// <summary>
    /// The setter moves the debris and sets the volume. With HoverNumClicks 4, RockXStart 0 and
    /// RockXEnd 5, a value of -2 gives 0.5 of the way, so x is 2.5, mirrored to -2.5.
    /// </summary>
    private int RockMovedDirection {
        get {
            return rockMovedDirection;
        }
        set {
            rockMovedDirection = value;
            //also change melody 
            float percentMovedXAxis = Mathf.Abs((float)rockMovedDirection / (float)GameSettings.HoverNumClicks);
            float moveX = Mathf.Lerp(RockXStart, RockXEnd, percentMovedXAxis);

            if (rockMovedDirection < 0)
                moveX = -moveX;

            DebrisObject.OnDebrisMoveX(moveX);
			mixer.SetFloat("MelodyVol", (lifted ? RockUpVol : -80) + percentMovedXAxis*RockMoveVolDifference);

            // Reaching the goal in either direction runs the matching outcome, hides the arrows,
            // starts the fade, disarms the fall timer and ends any hold.
            if(Mathf.Abs(rockMovedDirection) >= GameSettings.HoverNumClicks)
            {
                if (rockMovedDirection > 0)
                {
                   OnRockMovedRightWin.RunSequence();
                }
                else
                {
                   OnRockMovedLeftWin.RunSequence();
                }
               
                EndXAxisMovement();
                // The volume is saved before the fade so that RestartGame can restore it.
                mixer.GetFloat("MasterVol", out _masterVolBeforeWin);
                VolumeDown = true;
                RockFallCheck = 0;
                _clickHoldMouseDown = false;
            }
        }
    }

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {

        MainUpArrow.currentDirection = Direction.Up;

        ArrowCanvas.worldCamera = AdventureCore.GameManager.instance.UICamera;
    }

	public void BeginGame()
	{
		// Values are reset before the lift starts so that the setters leave debris and audio at
		// rest.
		InitializeValues();
		StartLiftSequence();

		_gameStarted = true;
	}

	public void RestartGame()
	{
		DebrisObject.ResetDebris();
		// Undoes the fade from the last win before restarting.
		if (VolumeDown)
		{
			mixer.SetFloat("MasterVol", _masterVolBeforeWin);
			VolumeDown = false;
		}

		BeginGame();
	}

	private void InitializeValues()
    {
        // The setters here fire their side effects, putting the debris back at x start with the
        // melody at the unlifted level.
        Lifted = false;
        NumberLiftClicks = 0;
        RockMovedDirection = 0;
        numMovesXAxis = 0;
		_clickHoldTimer = 0f;
		_clickHoldMouseDown = false;

        for (int i = 0; i < ArrowObjects.Length; i++)
        {
            ArrowObjects[i].DisableArrow();
        }

        MainUpArrow.DisableArrow();
    }

    // Update is called once per frame
    void Update()
    {
		if(!_gameStarted)
		{
			//Start Game
			BeginGame();
		}

        if (Lifted) //Arrows are showing
        {
            // While the rock is lifted, the arrows jump to new spots every HoverArrowChangeTime
            // seconds even with no input.
            if(Time.time > arrowTimeCheck)
            {
                RandomizeArrowPositioning();
            }

			if(ClickAndHoldActive && _clickHoldMouseDown)
			{
				// While held, the rock cannot fall; the signed hold time is then turned into a
				// step count.
				RockFallCheck = Time.time + GameSettings.HoverRockFallTime;

				if(_heldDirection == Direction.Left)
				{
					_clickHoldTimer -= Time.deltaTime;
				}
				else if(_heldDirection == Direction.Right)
				{
					_clickHoldTimer += Time.deltaTime;
				}

				float holdPercentage = (_clickHoldTimer / GameSettings.HoverClickTimeToHold);

				// The cast truncates toward zero: with HoverClickTimeToHold 2 and HoverNumClicks
				// 4, 1.3 s gives 2.6, so 2, and -1.3 s gives -2.
				RockMovedDirection =  (int) (holdPercentage * GameSettings.HoverNumClicks);
			}
        }
        else if (!Lifted && _liftSequenceStarted)
        {
            float yLift = 0;

			if(ClickAndHoldActive && _clickHoldMouseDown)
			{
				// A lift hold keeps pushing the fall deadline and finishes the lift once the hold
				// reaches LiftClickTimeToHold.
				RockFallCheck = Time.time + GameSettings.LiftRockFallTime;

				_clickHoldTimer += Time.deltaTime;

				int rockStage = 1;

				if(_clickHoldTimer >= GameSettings.LiftClickTimeToHold)
				{
					//Rock has been lifted
					FinishLiftSequence();
				}
				else
				{
					// Stages round up, so with 5 stages, 0.3 s of a 1 s hold gives ceil(1.5) = 2.
					rockStage = Mathf.CeilToInt((_clickHoldTimer / GameSettings.LiftClickTimeToHold) * NumRockStages);

					yLift = Mathf.Lerp(RockYLiftStart, RockYLiftEnd, _clickHoldTimer / GameSettings.LiftClickTimeToHold);

					DebrisObject.OnLiftIncrement(yLift);
					DebrisObject.SetRockStage(rockStage);
				}
			}
        }

        // Fires once, because DropRocks sets RockFallCheck back to 0.
        if(RockFallCheck != 0 && Time.time > RockFallCheck)
        {
            DropRocks();
        }

        //If the Player has completed the puzzle, start lowering the volume after it was raisedto highlight the player succesfully moving the rock
        if(VolumeDown)
        {
            float target = 0;
			mixer.GetFloat("MasterVol", out target);
			// Each frame moves MasterVol a 3*deltaTime fraction of the way toward -30, an approach
			// that slows as it nears -30 and has no end frame.
			mixer.SetFloat("MasterVol", Mathf.Lerp(target, -30, 3*Time.deltaTime));

        }
    }

    /// <summary>
    /// Also handed to DropDebris as its completion callback, so the lift phase restarts after each
    /// drop.
    /// </summary>
    void StartLiftSequence()
    {
		_clickHoldMouseDown = false;
		_clickHoldTimer = 0f;

        Lifted = false;
        _liftSequenceStarted = true;
        MainUpArrow.gameObject.SetActive(true);
        MainUpArrow.currentDirection = Direction.Up;

        NumberLiftClicks = 0;
    }

    void FinishLiftSequence()
    {
        _liftSequenceStarted = false;
        MainUpArrow.DisableArrow();

        // Setting Lifted after the lift flag is cleared moves the melody to RockUpVol and switches
        // ArrowClick to hover handling.
        Lifted = true;
		_clickHoldTimer = 0f;
		_clickHoldMouseDown = false;
		RockFallCheck = Time.time + GameSettings.HoverRockFallTime; //Give the player time to move before rock automatically drops

        StartXAxisMovement();
    }

    void DropRocks()
    {
        // Does nothing when neither phase is active, such as before the lift has restarted after
        // an earlier drop.
        if (!_liftSequenceStarted && !Lifted)
        {
            return;
        }

        RockFallCheck = 0;
        _liftSequenceStarted = false;
        // Lifted is cleared before RockMovedDirection is reset, so that setter computes the volume
        // from the -80 base.
        Lifted = false;
        NumberLiftClicks = 0;
        RockMovedDirection = 0;
        
        EndXAxisMovement();
        DebrisObject.DropDebris(StartLiftSequence);
    }

    void StartXAxisMovement()
    {

        for (int i = 0; i < ArrowObjects.Length; i++)
        {
            ArrowObjects[i].gameObject.SetActive(true);
        }

        // Positions are set first, then directions are chosen from the current progress.
        RandomizeArrowPositioning();
        ProcedurallyGenerateArrows();
    }

    void EndXAxisMovement()
    {
        for (int i = 0; i < ArrowObjects.Length; i++)
        {
            ArrowObjects[i].DisableArrow();
        }
    }

    void RandomizeArrowPositioning()
    {
        //assign x and y positions to arrows
        for (int i = 0; i < ArrowObjects.Length; i++)
        {
            //try to find a position that is at least minArrowDistance from other arrows
            for (int k = 0; k < 100; k++) //100 keeps a place to keep trying. Either Break at the end or exit this loop to give up
            {
                ArrowPositioner.x = Random.Range(upperLeftArrowConstraints.position.x, lowerRightArrowContaints.position.x);
                ArrowPositioner.y = Random.Range(lowerRightArrowContaints.position.y, upperLeftArrowConstraints.position.y);

                if(MinimumDistanceMet(i))
                {
                    break;
                }
            }

            ArrowObjects[i].Reposition(ArrowPositioner);
        }

        arrowTimeCheck = GameSettings.HoverArrowChangeTime + Time.time;
    }

    bool MinimumDistanceMet(int _num) //is it far enough away from other arrows
    {
        if (_num == 0) //no arrows to check against
        {
            return true;
        }

        for (int i = 0; i < _num; i++)
        {
            // Checks only arrows with a lower index, using squared distance so no square root is
            // needed.
            if ((ArrowObjects[i].GetPosition() - ArrowPositioner).sqrMagnitude < minArrowDistance * minArrowDistance)
            {
                return false;
            }
        }
        return true;
    }

    void ProcedurallyGenerateArrows()
    {
        //generate arrow directions
        int numGoodDirections = Mathf.CeilToInt(((1 - (float)Mathf.Abs(rockMovedDirection) / (float)GameSettings.HoverNumClicks) / 2) * ArrowObjects.Length);
        for (int i = 0; i < ArrowObjects.Length; i++)
        {
            if (numGoodDirections > 0)
            {
                //choose a "good"x direction to move

                if (rockMovedDirection > 0)
                {
                    ArrowObjects[i].currentDirection = Direction.Right;
                }
                else if (rockMovedDirection < 0)
                {
                    ArrowObjects[i].currentDirection = Direction.Left;
                }
				else
				{
					// At the centre no direction is favoured, so each good arrow picks left or
					// right independently.
					if(Random.Range(0,2) == 0)
					{
						ArrowObjects[i].currentDirection = Direction.Right;
					}
					else
					{
						ArrowObjects[i].currentDirection = Direction.Left;
					}
				}

                numGoodDirections--;
            }
            else
            {
                // The remaining arrows point against the current progress or Down, and Down drops
                // the rock.
                if (rockMovedDirection > 0)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        ArrowObjects[i].currentDirection = Direction.Left;
                    }
                    else
                    {
                        ArrowObjects[i].currentDirection = Direction.Down;
                    }
                }
                else if (rockMovedDirection < 0) {
                    if (Random.Range(0, 2) == 0)
                    {
                        ArrowObjects[i].currentDirection = Direction.Right;
                    }
                    else
                    {
                        ArrowObjects[i].currentDirection = Direction.Down;
                    }
                }
                else //no neighboring objects are "good"
                {
                    ArrowObjects[i].currentDirection = Direction.Down; //pick down to reset
                }
            }
        }


    }

    public void ArrowClick(Direction _direction) {

        switch (_direction) {
            case (Direction.Up):
                // Lift input: every press delays the drop, then either starts a hold or counts a
                // click.
                if (!Lifted) {

                    RockFallCheck = Time.time + GameSettings.LiftRockFallTime;

					if(ClickAndHoldActive)
					{
						// Only the first press starts the hold, so repeated press events do not
						// reset the timer.
						if(!_clickHoldMouseDown)
						{
							_clickHoldMouseDown = true;
							_clickHoldTimer = 0;
						}

						return;
					}

                    NumberLiftClicks++;

                    int rockStage = 1;

                    if (NumberLiftClicks >= GameSettings.LiftNumClicks) {
                        FinishLiftSequence();
                    } else {
                        // With LiftNumClicks 10 and 5 stages, 3 clicks give ceil(1.5) = 2; the
                        // click that completes the lift sets stage 1.
                        rockStage = Mathf.CeilToInt(((float)NumberLiftClicks / (float)GameSettings.LiftNumClicks) * NumRockStages);
                    }
                    DebrisObject.SetRockStage(rockStage);

                    float yLift = Mathf.Lerp(RockYLiftStart, RockYLiftEnd, (float)NumberLiftClicks / (float)GameSettings.LiftNumClicks);

                    DebrisObject.OnLiftIncrement(yLift);
                }
                break;
            case (Direction.Left):
                if (Lifted) {
                    //reset time for rock fall
                    RockFallCheck = Time.time + GameSettings.HoverRockFallTime;

					// In hold mode a press only sets the held direction, and Update turns the hold
					// into movement.
					if(ClickAndHoldActive)
					{
						_clickHoldMouseDown = true;
						_heldDirection = Direction.Left;

						return;
					}
                    //Randomly generate new arrow spots
                    RandomizeArrowPositioning();

                    //if the user is trying to move somewhere else already
                    if (rockMovedDirection > 0) {
                        numMovesXAxis = 0; //reset
                        RockMovedDirection--;
                        break;
                    }
                    else if (rockMovedDirection == 0 && numMovesXAxis > 0)
                    {
                        numMovesXAxis = 0;
                        break; //player is moving against the rock after switching buffers
                    }

                    numMovesXAxis--;

                    // It takes NumberMovesForXAxis taps in a row to make one step, after which the
                    // arrow directions are regenerated for the new progress.
                    if (numMovesXAxis <= -NumberMovesForXAxis) {
                        numMovesXAxis = 0;
                        RockMovedDirection--;

                        ProcedurallyGenerateArrows();
                    }
                }
                break;
            case (Direction.Right):
                if (Lifted) {
                    //reset time for rock fall
                    RockFallCheck = Time.time + GameSettings.HoverRockFallTime;

                    if (ClickAndHoldActive)
                    {
                        _clickHoldMouseDown = true;
                        _heldDirection = Direction.Right;

                        return;
                    }

                    //Randomly generate new arrow spots
                    RandomizeArrowPositioning();
                    // Mirrors the Left case with the signs reversed.
                    if (rockMovedDirection < 0) {
                        numMovesXAxis = 0;
                        RockMovedDirection++;
                        break;
                    }
                    else if (rockMovedDirection == 0 && numMovesXAxis < 0) {
                        numMovesXAxis = 0;
                        break; //player is moving against the rock after switching buffers
                    }

                    numMovesXAxis++;

                    if (numMovesXAxis >= NumberMovesForXAxis)
                    {
                        numMovesXAxis = 0;
                        RockMovedDirection++;

                        ProcedurallyGenerateArrows();
                    }
                }
                break;
            case (Direction.Down):
                // A Down press drops the rock only in the lifted phase.
                if(Lifted)
                {
                    DropRocks();
                }
                break;
        }
    }

    public void ArrowRelease(Direction _direction)
    {
        switch (_direction)
        {
            case (Direction.Up):
                // Letting go of Up during a lift hold drops the rock, even if the lift is nearly
                // complete.
                if (!Lifted && ClickAndHoldActive)
                {
                    if(_clickHoldMouseDown)
                    {
                        _clickHoldMouseDown = false;
                        _clickHoldTimer = 0;
                        DropRocks();
                    }

                    break;
                }
                break;
            case (Direction.Left):
                // Releasing Left or Right only stops the hold; _clickHoldTimer keeps its value, so
                // the next hold continues from there.
                if(Lifted && ClickAndHoldActive)
                {
                    _clickHoldMouseDown = false;
                }
                break;
            case (Direction.Right):
                if (Lifted && ClickAndHoldActive)
                {
                    _clickHoldMouseDown = false;
                }
                break;
            case (Direction.Down):
                // Down is released after a hold only through this branch, which drops the rock.
                if (Lifted && _clickHoldMouseDown)
                {
                    _clickHoldMouseDown = false;
                    _clickHoldTimer = 0;
                    DropRocks();
                }
                break;
        }

        return;
    }
}
}
