/*
 * Places one obstacle of a generated pattern vertically, relative to a reference position, and for
 * paired shapes also pulls a second, lower obstacle from the object pool. SetRandomPosition picks
 * the y by PatternPosition case, measuring distances in player heights and bounding them by the
 * level's top and bottom. It then writes a reference height back through previousPopPositionY so
 * the caller can chain the next obstacle from it. RandomInterval does the bounded up-or-down
 * random step, and SetDefaultCenteredPattern and SetBottomElement build the two-piece gaps. Unless
 * placeCheck is false, a pooled PatternCheck is finally placed at its x.
 */
using System;
using UnityEngine;

public class PatternObstacle : MonoBehaviour
{
    /// <summary>
    /// Selects the placement rule in SetRandomPosition. CenteredBreakable has no case of its own,
    /// so it falls to the default branch and sits at the level center.
    /// </summary>
    public enum PatternPosition
    {
        Top,
        Bottom,
        CenteredDouble,
        CenteredBreakable,
        TopRandom,
        BottomRandom,
        SecondChainDouble,
        DoubleStairsUp,
        DoubleStairsDown,
        FirstStairs,
        StableTop,
        StableBottom,
        StableCenter,
        FirstJumpDashJump,
        SecondJumpDashJump,
        HighBottom,
        LowTopCentered,
        FirstFallingDash,
        FallingDash
    }
    
    /// <summary>
    /// Shared by every instance. Each Awake replaces it with a fresh set holding the field
    /// initializer values, which the bounds below scale by the player's height.
    /// </summary>
    public static PatternObstacleParameters DefaultParameters;

    private Transform _transform;
    private float _playerSize;
    private float _levelCenter;
    private float _levelBottom;
    private float _levelTop;

    public void Awake()
    {
        _transform = transform;
        DefaultParameters = new PatternObstacleParameters();
    }

    public void Start()
    {
        _playerSize = LevelManager.Instance.Player.SizeY();
        _levelCenter = LevelManager.Instance.LevelCenter;
        _levelBottom = LevelManager.Instance.LevelBottom.position.y;
        _levelTop = LevelManager.Instance.LevelTop.position.y;
    }

    public void SetRandomPosition(PatternPosition patternPosition, Vector3 refPosition, float minHeightDifference, float maxHeightDifference,
        ref float previousPopPositionY, bool placeCheck = true, string[] bottomObstaclesTab = null)
    {
        // Refreshed here as well, so a call made before Start has run still uses real level and
        // player values instead of zeros.
        _playerSize = LevelManager.Instance.Player.SizeY();
        _levelCenter = LevelManager.Instance.LevelCenter;
        _levelBottom = LevelManager.Instance.LevelBottom.position.y;
        _levelTop = LevelManager.Instance.LevelTop.position.y;

        Vector3 newPosition = refPosition;
        // Height differences arrive in player heights and become world units here. For example,
        // with a player 0.8 tall, 2..4 becomes 1.6..3.2.
        maxHeightDifference *= _playerSize;
        minHeightDifference *= _playerSize;
        // Midpoint of the allowed gap range; with the defaults 4 and 6 it is 5 player heights.
        // Fixed-shape cases use it instead of a random gap.
        float defaultGapSize =
            (DefaultParameters.MinCenterGap * _playerSize + DefaultParameters.MaxCenterGap * _playerSize) / 2f;

        switch (patternPosition)
        {
            // Takes a random step downward from the reference, clamped between
            // TopMinRangeFromBottom heights above the floor and TopMinRangeFromTop below the
            // ceiling. Example: bottom -5, top 5, player 1, ref y 3 and differences 1..2 give a
            // random 1..2, inside the clamp range 1..2.
            case PatternPosition.Top:
                // Set new Y position
                newPosition.y = Mathf.Clamp(UnityEngine.Random.Range(refPosition.y - maxHeightDifference,
                        refPosition.y - minHeightDifference),
                    (_levelBottom + DefaultParameters.TopMinRangeFromBottom * _playerSize),
                    (_levelTop - DefaultParameters.TopMinRangeFromTop * _playerSize));

                previousPopPositionY = newPosition.y;
                break;

            case PatternPosition.Bottom:
                newPosition.y = Mathf.Clamp(UnityEngine.Random.Range(refPosition.y + minHeightDifference,
                        refPosition.y + maxHeightDifference),
                    (_levelBottom + DefaultParameters.BottomMinRangeFromBottom * _playerSize),
                    (_levelTop - DefaultParameters.BottomMinRangeFromTop * _playerSize));

                previousPopPositionY = newPosition.y;
                break;

            // Unlike Top, RandomInterval chooses the direction of the step, forcing it away from
            // whichever bound is too close.
            case PatternPosition.TopRandom:
                float newPositionTopRandom = RandomInterval(refPosition.y,
                    minHeightDifference,
                    maxHeightDifference,
                    DefaultParameters.TopMinRangeFromTop,
                    DefaultParameters.TopMinRangeFromBottom);

                newPosition.y = newPositionTopRandom;
                previousPopPositionY = newPosition.y;
                break;

            case PatternPosition.BottomRandom:
                float newPositionBottomRandom = RandomInterval(refPosition.y,
                    minHeightDifference,
                    maxHeightDifference,
                    DefaultParameters.BottomMinRangeFromTop,
                    DefaultParameters.BottomMinRangeFromBottom);

                newPosition.y = newPositionBottomRandom;
                previousPopPositionY = newPosition.y;
                break;

            default:
            {
                // Set to center
                newPosition.y = _levelCenter;
                previousPopPositionY = newPosition.y;
                break;
            }

            // The pair's center moves randomly from the reference, then a gap of 4 to 6 player
            // heights opens around it. The caller gets the center back, not the upper obstacle's
            // y.
            case PatternPosition.CenteredDouble:
                float newPositionCenter = RandomInterval(refPosition.y, minHeightDifference,
                    maxHeightDifference, DefaultParameters.CenteredMinRangeFromTop,
                    DefaultParameters.CenteredMinRangeFromBottom);

                float gapSize = UnityEngine.Random.Range(
                    DefaultParameters.MinCenterGap * _playerSize,
                    DefaultParameters.MaxCenterGap * _playerSize);

                SetDefaultCenteredPattern(gapSize, newPositionCenter, ref newPosition, bottomObstaclesTab);

                previousPopPositionY = newPositionCenter;
                break;

            case PatternPosition.SecondChainDouble:
                float gapSizeSecondChain = UnityEngine.Random.Range(
                    DefaultParameters.MinCenterGap * _playerSize,
                    DefaultParameters.MaxCenterGap * _playerSize);

                SetDefaultCenteredPattern(gapSizeSecondChain, refPosition.y, ref newPosition, bottomObstaclesTab);

                previousPopPositionY = refPosition.y;
                break;

            case PatternPosition.FirstStairs:
                float firstStairsElementPosition =
                    _levelBottom + DefaultParameters.CenteredMinRangeFromBottom * _playerSize + 2 * _playerSize;

                SetDefaultCenteredPattern(defaultGapSize, firstStairsElementPosition, ref newPosition,
                    bottomObstaclesTab);

                previousPopPositionY = firstStairsElementPosition;
                break;

            case PatternPosition.DoubleStairsUp:
                float doubleStairsUpPosition = newPosition.y + 2 * _playerSize;

                SetDefaultCenteredPattern(defaultGapSize, doubleStairsUpPosition, ref newPosition,
                    bottomObstaclesTab);

                previousPopPositionY = doubleStairsUpPosition;
                break;

            // Drops the center four player heights and builds the pair by hand. The upper piece
            // goes 1.1 gaps above the center and the bottom piece half a gap below. With gap 5 and
            // ref y 2: center -2, top 3.5, bottom -4.5.
            case PatternPosition.DoubleStairsDown:
                float doubleStairsDownPosition = newPosition.y - 4 * _playerSize;

                float upPositionDoubleStairsDown = doubleStairsDownPosition + defaultGapSize * 1.1f;
                float downPositionDoubleStairsDown = doubleStairsDownPosition - defaultGapSize / 2f;

                newPosition.y = upPositionDoubleStairsDown;

                Vector3 bottomElementPositionDoubleStairsDown = newPosition;
                bottomElementPositionDoubleStairsDown.y = downPositionDoubleStairsDown;

                if (bottomObstaclesTab == null)
                {
                    bottomObstaclesTab = WorldPop.Instance.BottomDoubleObstacles;
                }

                SetBottomElement(bottomObstaclesTab, bottomElementPositionDoubleStairsDown);

                previousPopPositionY = doubleStairsDownPosition;
                break;

            case PatternPosition.StableTop:
                float stableTopPosition = _levelBottom + DefaultParameters.TopMinRangeFromBottom * _playerSize;
                newPosition.y = stableTopPosition;

                previousPopPositionY = newPosition.y;
                break;

            // One player height further from the ceiling than the Bottom range requires. With the
            // default 4 and player 1, top 5 gives 0.
            case PatternPosition.StableBottom:
                float stableBottomPosition = _levelTop -
                                             (DefaultParameters.BottomMinRangeFromTop * _playerSize + 1 * _playerSize);
                newPosition.y = stableBottomPosition;

                previousPopPositionY = newPosition.y;
                break;

            case PatternPosition.StableCenter:
                float stableCenterPosition = _levelCenter;

                SetDefaultCenteredPattern(defaultGapSize, stableCenterPosition, ref newPosition, bottomObstaclesTab);

                previousPopPositionY = stableCenterPosition;
                break;

            // Uses only maxHeightDifference, in both directions. The upper clamp keeps three extra
            // player heights free, matching the three-height rise SecondJumpDashJump adds to its
            // reference.
            case PatternPosition.FirstJumpDashJump:
                float positionCenterJumpDashJump = Mathf.Clamp(UnityEngine.Random.Range(
                        refPosition.y - maxHeightDifference,
                        refPosition.y + maxHeightDifference),
                    (_levelBottom + DefaultParameters.CenteredMinRangeFromBottom * _playerSize),
                    (_levelTop - (DefaultParameters.CenteredMinRangeFromTop * _playerSize +
                                  3 * _playerSize)));

                SetDefaultCenteredPattern(defaultGapSize, positionCenterJumpDashJump, ref newPosition,
                    bottomObstaclesTab);

                previousPopPositionY = positionCenterJumpDashJump;
                break;

            case PatternPosition.SecondJumpDashJump:
                float positionCenterSecondJumpDashJump = newPosition.y + 3 * _playerSize;

                SetDefaultCenteredPattern(defaultGapSize, positionCenterSecondJumpDashJump, ref newPosition,
                    bottomObstaclesTab);

                previousPopPositionY = positionCenterSecondJumpDashJump;
                break;

            case PatternPosition.HighBottom:
                newPosition.y = _levelTop - (DefaultParameters.BottomMinRangeFromTop + 1) * _playerSize;
                previousPopPositionY = newPosition.y;
                break;

            // The upper piece sits two heights above the lowest allowed center and the bottom
            // piece a full gap below it, instead of the even split SetDefaultCenteredPattern
            // makes.
            case PatternPosition.LowTopCentered:
                float positionLowTopCenter =
                    _levelBottom + (DefaultParameters.CenteredMinRangeFromBottom + 2) * _playerSize;
                newPosition.y = positionLowTopCenter;

                float positionLowCenter = positionLowTopCenter - defaultGapSize;

                Vector3 bottomElementPositionLowCenter = newPosition;
                bottomElementPositionLowCenter.y = positionLowCenter;

                if (bottomObstaclesTab == null)
                {
                    bottomObstaclesTab = WorldPop.Instance.BottomDoubleObstacles;
                }

                SetBottomElement(bottomObstaclesTab, bottomElementPositionLowCenter);

                previousPopPositionY = positionLowTopCenter;
                break;

            // Starts as high as the centered range allows; FallingDash then lowers the center 3.5
            // player heights from the reference, with no clamp.
            case PatternPosition.FirstFallingDash:
                float firstFallingDashPosition =
                    _levelTop - DefaultParameters.CenteredMinRangeFromTop * _playerSize;

                SetDefaultCenteredPattern(defaultGapSize, firstFallingDashPosition, ref newPosition,
                    bottomObstaclesTab);

                previousPopPositionY = firstFallingDashPosition;
                break;

            case PatternPosition.FallingDash:
                float fallingDashPosition = newPosition.y - 3.5f * _playerSize;

                SetDefaultCenteredPattern(defaultGapSize, fallingDashPosition, ref newPosition,
                    bottomObstaclesTab);

                previousPopPositionY = fallingDashPosition;
                break;
        }

        _transform.position = newPosition;

        // The check is parented beside this obstacle and given its final position. A missing
        // pooled object or component leaves the pattern without a scoring gate.
        if (placeCheck)
        {
            // activate center pop check
            var popCheck = ObjectPool.Instance.GetObjectForType("Pattern Check", false);
            if (!popCheck)
            {
                return;
            }

            popCheck.transform.parent = _transform.parent;

            var patternCheck = popCheck.GetComponent<PatternCheck>();
            if (!patternCheck)
            {
                return;
            }

            patternCheck.SetPositionAndCollider(_transform.position);
        }
    }

    /// <summary>
    /// Returns a random y that lies minHeightDifference to maxHeightDifference away from refY, on a
    /// side that fits. A step up is ruled out when even the minimum step passes clampMax, and a
    /// step down when it passes clampMin; otherwise a coin flip (value above 0.5 goes up) decides.
    /// Example: bounds 1..2, refY 0, differences 1..2: stepping down breaks clampMin, so it draws
    /// 1..2 upward. Every branch clamps, so a tight band leaves it resting on a bound.
    /// </summary>
    public float RandomInterval(float refY, float minHeightDifference, float maxHeightDifference,
        float minRangeFromTop, float minRangeFromBottom, float addToClampMin = 0f, float addToClampMax = 0f)
    {
        // clamp bounds
        float clampMin = _levelBottom + minRangeFromBottom * _playerSize + addToClampMin;
        float clampMax = _levelTop - (minRangeFromTop * _playerSize + addToClampMax);

        float newPosition = 0f;
        // if too close to others obstacles, get random position with fixed forward clamp direction
        if (refY + minHeightDifference > clampMax)
        {
            newPosition = Mathf.Clamp(UnityEngine.Random.Range(
                refY - minHeightDifference, refY - maxHeightDifference), clampMin, clampMax);
        }
        else if (refY - minHeightDifference < clampMin)
        {
            newPosition = Mathf.Clamp(UnityEngine.Random.Range(
                refY + minHeightDifference, refY + maxHeightDifference), clampMin, clampMax);
        }
        else
        {
            // get random position with random clamp direction
            newPosition = UnityEngine.Random.value > 0.5f
                ? Mathf.Clamp(
                    UnityEngine.Random.Range(refY + minHeightDifference, refY + maxHeightDifference),
                    clampMin,
                    clampMax)
                : Mathf.Clamp(
                    UnityEngine.Random.Range(refY - minHeightDifference, refY - maxHeightDifference),
                    clampMin,
                    clampMax);
        }

        return newPosition;
    }

    /// <summary>
    /// Draws one pool key at random from obstaclesTab, which must not be empty, and places that
    /// obstacle under PatternsParent at the given position. Pool misses are skipped without error.
    /// </summary>
    private void SetBottomElement(string[] obstaclesTab, Vector3 bottomElementPosition)
    {
        int rand = UnityEngine.Random.Range(0, obstaclesTab.Length);

        var bottomObstacle = ObjectPool.Instance.GetObjectForType(obstaclesTab[rand], false);
        if (!bottomObstacle)
        {
            return;
        }

        bottomObstacle.transform.parent = LevelManager.Instance.PatternsParent.transform;
        bottomObstacle.transform.position = bottomElementPosition;
    }

    /// <summary>
    /// Splits gapSize evenly around refY: this obstacle becomes the upper piece and a pooled bottom
    /// piece takes the lower one, e.g. gap 5 and refY 0 give 2.5 and -2.5. newPosition is changed
    /// in place because the caller writes it to the transform afterwards.
    /// </summary>
    private void SetDefaultCenteredPattern(float gapSize, float refY, ref Vector3 newPosition,
        string[] bottomObstaclesTab = null)
    {
        float upPosition = refY + gapSize / 2f;
        float downPosition = refY - gapSize / 2f;
        newPosition.y = upPosition;

        Vector3 bottomElementPosition = newPosition;
        bottomElementPosition.y = downPosition;

        if (bottomObstaclesTab == null)
        {
            bottomObstaclesTab = WorldPop.Instance.BottomDoubleObstacles;
        }

        SetBottomElement(bottomObstaclesTab, bottomElementPosition);
    }
}

/// <summary>
/// Distances in player heights. Each MinRangeFromTop/FromBottom pair is the free space a pattern
/// kind keeps from ceiling and floor; MinCenterGap and MaxCenterGap bound the opening between
/// paired pieces.
/// </summary>
[Serializable]
public class PatternObstacleParameters
{
    public int TopMinRangeFromTop = 3;
    public int TopMinRangeFromBottom = 6;
    public int BottomMinRangeFromTop = 4;
    public int BottomMinRangeFromBottom = 4;
    public int CenteredMinRangeFromTop = 4;
    public int CenteredMinRangeFromBottom = 4;
    public int MinCenterGap = 4;
    public int MaxCenterGap = 6;
}
