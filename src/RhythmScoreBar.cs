/*
 * Animates a score bar: points passed to AddPoints are banked and drained into the current score
 * over ScoreAddTime seconds, and the bar's mask shrinks as the score nears the maximum given to
 * InitBar. Updates run only between InitBar and DeactivateBar.
 */
using UnityEngine;

public class RhythmScoreBar : MonoBehaviour
{
    public SpriteRenderer ScoreLabel = null;
    public GameObject ScoreBar = null;
    public Transform MaskSprite = null;
    public float ScoreAddTime = 1;

    private bool _isActive = false;
    private float _maxScore;
    private float _currScore;

    private float _bankedPoints;
    private float _bankedPointsPerSecond;

    void Start()
    {
        DeactivateBar();
    }

    // Update is called once per frame
    void Update()
    {
        if(_isActive)
        {
            float pointsToAdd = _bankedPointsPerSecond * Time.deltaTime;
            // On the last frame, only what is left in the bank is added, so the score never passes
            // the total added.
            if(Mathf.Abs(pointsToAdd) > Mathf.Abs(_bankedPoints))
            {
                // Don't overshoot the target
                pointsToAdd = _bankedPoints;
                _bankedPoints = 0;
            }else
            {
                _bankedPoints -= pointsToAdd;
            }

            // The label shows only while points are flowing upward.
            if(pointsToAdd > 0)
            {    
                ScoreLabel.enabled = true;
            }else
            {
                ScoreLabel.enabled = false;
            }
            _currScore += pointsToAdd;
            // The mask scale is the unfilled fraction: a score of 30 out of 100 gives 0.7, and
            // scores above the maximum clamp to 0.
            float barValue = 1 - (_currScore / _maxScore);
            if(barValue < 0)
            {
                barValue = 0;
            }
            MaskSprite.transform.localScale = new Vector3(barValue, 1);
        }
    }

    public void InitBar(float currScore, float maxScore)
    {
        _currScore = currScore;
        _maxScore = maxScore; 
        _isActive = true;

        ScoreBar.SetActive(true);
    }

    public void DeactivateBar()
    {
        _isActive = false;
        ScoreLabel.enabled = false;
        ScoreBar.SetActive(false);
    }

    public void AddPoints(float pointsToAdd)
    {
        _bankedPoints += pointsToAdd;
        // The rate is recomputed from the whole bank, so points added mid-drain restart the full
        // ScoreAddTime for the combined amount; 50 banked with a ScoreAddTime of 1 drains at 50
        // per second.
        _bankedPointsPerSecond = _bankedPoints / ScoreAddTime;
    }
}
