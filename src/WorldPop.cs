/*
 * Keeps a spawner a fixed offset ahead of the camera. Once it has moved DistanceBettweenPatterns
 * past the end of the last pattern, it places the next pattern of pooled obstacles. Difficulty
 * levels are parsed from JSON once. InitNewLevelDifficulty copies the current level into a working
 * set of pattern entries whose counts PopPattern uses up. An emptied level moves play to the next
 * level or repeats the last, and training reloads its level. Each obstacle is positioned by
 * PatternObstacle.SetRandomPosition, which writes the shared last height back by ref, so the
 * heights within and across patterns chain from one another.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random; 

public class WorldPop : MonoBehaviour
{
    public static WorldPop Instance { get; private set; }
    public int DifficultyCount { get; private set; }
    /// <summary>
    /// Fraction of the player's dash distance between the two halves of a chain; with DashDistance
    /// 8 the second obstacle sits 6 units further on.
    /// </summary>
    public const float SpaceBetweenChainObstacle = 0.75f;
    public const float SpaceBetweenChainBreakableObstacle = 0.75f;
    /// <summary>
    /// Gap, in player widths, added after each obstacle placed by PopCollapsedObstacle; with SizeX
    /// 0.5 each step advances 2.5.
    /// </summary>
    public const float PlayerSizeBetweenCollapsedObstacles = 5.0f;
    public const float EnsureHardObstaclePlacement = 5.0f;
    /// <summary>
    /// Reference speed for the extra spacing in PopPattern. Each unit of PlayerMaxSpeed above it
    /// adds one player width to some gaps, and a lower speed takes width away.
    /// </summary>
    private const float _playerSpeedRef = 9.5f;

	public int StartDifficulty;

	public string[] TopObstacles;
	public string[] BottomObstacles;
	public string[] BreakableRockObstacles;
	public string[] BreakableTrunkObstacles;
	public string[] TopDoubleObstacles;
	public string[] BottomDoubleObstacles;
	public string[] TopRockDoubleObstacles;
	public string[] BottomRockDoubleObstacles;
	public string[] TopTrunkDoubleObstacles;
	public string[] BottomTrunkDoubleObstacles;

	/// <summary>
	/// An entry of the matching Unregular type is replaced by a uniform pick from these arrays.
	/// Each array needs at least one element when its type is drawn, or the lookup goes out of
	/// range.
	/// </summary>
	public LevelDifficultyParameters.PatternType[] EasyUnregular;
	public LevelDifficultyParameters.PatternType[] MediumUnregular;
	public LevelDifficultyParameters.PatternType[] HardUnregular;

	private Transform _transform;

	/// <summary>
	/// X where the last pattern ended; Update pops the next pattern once the spawner is
	/// DistanceBettweenPatterns beyond it.
	/// </summary>
	private float _previousPopPositionX;
	/// <summary>
	/// Height of the last placed obstacle, written through ref by SetRandomPosition so each new
	/// obstacle is placed relative to the previous one.
	/// </summary>
	private float _previousPopPositionY;

	public TextAsset LevelJson;
	/// <summary>
	/// Parsed levels, kept as unchanged templates; _levelDifficultyParameters is the working copy
	/// whose counts are consumed.
	/// </summary>
	private LevelDifficultyParameters[] _levelDifficulty;
	private int _currentLevelDifficulty;
	public LevelDifficultyParameters CurrentLevelDifficultyParameters { get { return _levelDifficultyParameters; } }
	public int CurrentLevelDifficulty { get { return _currentLevelDifficulty; } }

	private LevelDifficultyParameters _levelDifficultyParameters;
	public float CameraOffset;
	public Camera MainCamera;

	public void Awake()
	{
		Instance = this;
		_transform = transform;
		// The training flag goes to the parser, so the level set read from the same JSON can
		// depend on game mode.
		_levelDifficulty = JsonUtils.ParseLevelDifficulty(LevelJson.text, GameManager.Instance.GameMode == GameManager.GameType.TRAINING);
        DifficultyCount = _levelDifficulty.Length;
	}

	public void Start()
	{
		SetPositionToCamera();
		_previousPopPositionX = _transform.position.x;
		_previousPopPositionY = LevelManager.Instance.LevelCenter;

		_currentLevelDifficulty = StartDifficulty;
		InitNewLevelDifficulty();
	}

	public void Reset()
	{
		SetPositionToCamera();
		_previousPopPositionX = _transform.position.x;
		_previousPopPositionY = LevelManager.Instance.LevelCenter;

		_currentLevelDifficulty = StartDifficulty;
		InitNewLevelDifficulty();
		// Returns every spawned obstacle to the pool. The loop relies on PoolObject taking the
		// child out of PatternsParent, since it always reads child 0.
		while(LevelManager.Instance.PatternsParent.transform.childCount > 0)
		{
			Transform child = LevelManager.Instance.PatternsParent.transform.GetChild(0);
			if(child)
			{
				ObjectPool.Instance.PoolObject(child.gameObject);
			}
		}
	}

	public void Update()
	{
		// With a previous X of 100 and a distance of 12, a pattern pops once the spawner reaches
		// 112. The check uses the position set last frame, because repositioning comes after it.
		if(_transform.position.x - _previousPopPositionX >= CurrentLevelDifficultyParameters.DistanceBettweenPatterns)
		{
			PopPattern();
		}
		SetPositionToCamera();
	}

	public void SetPositionToCamera()
	{
		_transform.position = new Vector3(MainCamera.transform.position.x + CameraOffset, _transform.position.y, _transform.position.z);
	}

	private void PopPattern()
	{
        if (!LevelManager.Instance.PatternsParent)
        {
            return;
        }

		int chosenObstacle = 0;
		// Non-random levels always take the first remaining entry, so entries play in order as
		// they run out; random levels pick any remaining entry.
		if(_levelDifficultyParameters.RandomLevel)
		{
			chosenObstacle = Random.Range(0, _levelDifficultyParameters.LevelDifficultyObstacles.Length);
		}
		// A pattern starts at the spawner's X but at the height left by the last obstacle.
		Vector3 refPosition = _transform.position;
		refPosition.y = _previousPopPositionY;
		LevelDifficultyParameters.PatternType patternChosen = _levelDifficultyParameters.LevelDifficultyObstacles[chosenObstacle].PatternType;
		float currentPlayerWidth = LevelManager.Instance.Player.SizeX();
		// Example: max speed 11.5 and width 0.5 give (11.5 − 9.5) × 0.5 = 1.0 extra units.
		float currentMaxSpeedExtraSpacing = (_levelDifficultyParameters.PlayerMaxSpeed - _playerSpeedRef) * currentPlayerWidth;

		// Unregular types resolve to a concrete pattern from the matching array; every other type
		// passes through unchanged.
		switch(patternChosen)
		{
		case LevelDifficultyParameters.PatternType.EasyUnregular:
			int i = Random.Range(0, EasyUnregular.Length);
			patternChosen = EasyUnregular[i];
			break;
		case LevelDifficultyParameters.PatternType.MediumUnregular:
			int j = Random.Range(0, MediumUnregular.Length);
			patternChosen = MediumUnregular[j];
			break;
		case LevelDifficultyParameters.PatternType.HardUnregular:
			int k = Random.Range(0, HardUnregular.Length);
			patternChosen = HardUnregular[k];
			break;
		default:
			break;
		}

		string[] top = null;
		string[] bottom = null;
		string[] breakable = null;
		// About 70% of patterns use the rock set and the rest the trunk set; breakable, top and
		// bottom are picked together so one pattern never mixes them.
		if (Random.value > 0.3)
		{
			breakable = BreakableRockObstacles;
			top = TopRockDoubleObstacles;
			bottom = BottomRockDoubleObstacles;
		}
		else
		{
			breakable = BreakableTrunkObstacles;
			top = TopTrunkDoubleObstacles;
			bottom = BottomTrunkDoubleObstacles;
		}

		switch(patternChosen)
		{
		case LevelDifficultyParameters.PatternType.Top:
			PopObstacle(PatternObstacle.PatternPosition.Top, TopObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.Bottom:
			PopObstacle(PatternObstacle.PatternPosition.Bottom, BottomObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.TopRandom:
			PopObstacle(PatternObstacle.PatternPosition.TopRandom, TopObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.BottomRandom:
			PopObstacle(PatternObstacle.PatternPosition.BottomRandom, BottomObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.Double:
			PopObstacle(PatternObstacle.PatternPosition.CenteredDouble, TopDoubleObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.DoubleBreakable:
			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition);
			// The breakable piece pops first, then a double at the same reference point, built
			// from the top array with the bottom array passed as its second set.
			PopObstacle(PatternObstacle.PatternPosition.CenteredDouble, top, refPosition, false, bottom);
			break;
		case LevelDifficultyParameters.PatternType.BottomTop:
			if(CurrentLevelDifficultyParameters.FirstTop)
			{
				PopObstacle(PatternObstacle.PatternPosition.Top, TopObstacles, refPosition);
			}
			else
			{
				PopObstacle(PatternObstacle.PatternPosition.Bottom, BottomObstacles, refPosition);
			}

			// The second half goes one pattern distance further, at the height the first half
			// left.
			refPosition.x = refPosition.x + CurrentLevelDifficultyParameters.DistanceBettweenPatterns;
			refPosition.y = _previousPopPositionY;

			if(CurrentLevelDifficultyParameters.FirstTop)
			{
				PopObstacle(PatternObstacle.PatternPosition.Bottom, BottomObstacles, refPosition);
			}
			else
			{
				PopObstacle(PatternObstacle.PatternPosition.Top, TopObstacles, refPosition);
			}
			break;
		case LevelDifficultyParameters.PatternType.ChainDouble:
			PopObstacle(PatternObstacle.PatternPosition.CenteredDouble, TopDoubleObstacles, refPosition);

			refPosition.x = refPosition.x + LevelManager.Instance.Player.DashDistance() * SpaceBetweenChainObstacle;
			refPosition.y = _previousPopPositionY;

			PopObstacle(PatternObstacle.PatternPosition.SecondChainDouble, TopDoubleObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.ChainDoubleBreakable:
			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition);
			PopObstacle(PatternObstacle.PatternPosition.CenteredDouble, top, refPosition, false, bottom);

			refPosition.x = refPosition.x + LevelManager.Instance.Player.DashDistance() * SpaceBetweenChainBreakableObstacle;
			refPosition.y = _previousPopPositionY;

			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition);
			PopObstacle(PatternObstacle.PatternPosition.SecondChainDouble, top, refPosition, false, bottom);
			break;
		case LevelDifficultyParameters.PatternType.Stairs:
			// Lead-in of 5 widths plus the speed bonus; with width 0.5 and bonus 1.0 the stairs
			// begin 3.5 units ahead.
			refPosition.x += PlayerSizeBetweenCollapsedObstacles * currentPlayerWidth + currentMaxSpeedExtraSpacing;

			// Each collapsed pop advances refPosition by 5 player widths and takes the new height,
			// so the seven steps form one climbing and then descending chain.
			PopCollapsedObstacle(PatternObstacle.PatternPosition.FirstStairs, TopDoubleObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsDown, TopDoubleObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsDown, TopDoubleObstacles, ref refPosition, false);

			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition, false);
			PopObstacle(PatternObstacle.PatternPosition.DoubleStairsDown, top, refPosition, true, bottom);

			refPosition.x += 15f * currentPlayerWidth;
			// The closing double is placed from the level center rather than from the last stair
			// height.
			refPosition.y = LevelManager.Instance.LevelCenter;
			PopObstacle(PatternObstacle.PatternPosition.SecondChainDouble, TopDoubleObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.StairsFallDashJump:
			PopCollapsedObstacle(PatternObstacle.PatternPosition.FirstStairs, TopDoubleObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.DoubleStairsUp, TopDoubleObstacles, ref refPosition, false);
			// Doubled gap after the climb; with width 0.5 and no speed bonus that is 5 units.
			refPosition.x += PlayerSizeBetweenCollapsedObstacles * 2f * currentPlayerWidth + currentMaxSpeedExtraSpacing;
			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition);
			PopObstacle(PatternObstacle.PatternPosition.LowTopCentered, top, refPosition, false, bottom);
			refPosition.x += 20f * currentPlayerWidth;
			PopObstacle(PatternObstacle.PatternPosition.HighBottom, BottomObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.StableTop:
			// Four collapsed steps plus a final plain pop give five obstacles 5 widths apart. The
			// last one does not advance refPosition, so the next pattern's distance is measured
			// from it.
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableTop, TopObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableTop, TopObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableTop, TopObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableTop, TopObstacles, ref refPosition, false);
			PopObstacle(PatternObstacle.PatternPosition.StableTop, TopObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.StableBottom:
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableBottom, BottomObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableBottom, BottomObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableBottom, BottomObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableBottom, BottomObstacles, ref refPosition, false);
			PopObstacle(PatternObstacle.PatternPosition.StableBottom, BottomObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.StableCenter:
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableCenter, TopDoubleObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableCenter, TopDoubleObstacles, ref refPosition, false);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableCenter, TopDoubleObstacles, ref refPosition);
			PopCollapsedObstacle(PatternObstacle.PatternPosition.StableCenter, TopDoubleObstacles, ref refPosition, false);
			PopObstacle(PatternObstacle.PatternPosition.StableCenter, TopDoubleObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.DashJumpDashBreakable:
			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition);
			PopObstacle(PatternObstacle.PatternPosition.FirstJumpDashJump, top, refPosition, false, bottom);
			refPosition.x += 16f * currentPlayerWidth;
			refPosition.y = _previousPopPositionY;
			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition);
			PopObstacle(PatternObstacle.PatternPosition.SecondJumpDashJump, top, refPosition, false, bottom);
			refPosition.x += 15f * currentPlayerWidth + currentMaxSpeedExtraSpacing;
			refPosition.y = LevelManager.Instance.LevelCenter;
			PopObstacle(PatternObstacle.PatternPosition.SecondChainDouble, TopDoubleObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.FallDashJump:
			refPosition.x += PlayerSizeBetweenCollapsedObstacles * currentPlayerWidth + currentMaxSpeedExtraSpacing;
			PopObstacle(PatternObstacle.PatternPosition.HighBottom, BottomObstacles, refPosition);
			refPosition.x += 16f * currentPlayerWidth + currentMaxSpeedExtraSpacing;
			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition);
			PopObstacle(PatternObstacle.PatternPosition.LowTopCentered, top, refPosition, false, bottom);
			refPosition.x += 20f * currentPlayerWidth;
			PopObstacle(PatternObstacle.PatternPosition.HighBottom, BottomObstacles, refPosition);
			break;
		case LevelDifficultyParameters.PatternType.FallingDashes:
			// Three dash segments, each a dash-length hop from the last height followed by a
			// 12-width run. The middle segment uses the breakable top/bottom set.
			PopObstacle(PatternObstacle.PatternPosition.FirstFallingDash, TopDoubleObstacles, refPosition, false);

			refPosition.x += LevelManager.Instance.Player.DashDistance() * SpaceBetweenChainObstacle;
			refPosition.y = _previousPopPositionY;
			PopObstacle(PatternObstacle.PatternPosition.SecondChainDouble, TopDoubleObstacles, refPosition);
			refPosition.x += 12f * currentPlayerWidth;
			PopObstacle(PatternObstacle.PatternPosition.FallingDash, TopDoubleObstacles, refPosition);

			refPosition.x += LevelManager.Instance.Player.DashDistance() * SpaceBetweenChainBreakableObstacle;
			refPosition.y = _previousPopPositionY;
			PopObstacle(PatternObstacle.PatternPosition.CenteredBreakable, breakable, refPosition, false);
			PopObstacle(PatternObstacle.PatternPosition.SecondChainDouble, top, refPosition, true, bottom);
			refPosition.x += 12f * currentPlayerWidth;
			PopObstacle(PatternObstacle.PatternPosition.FallingDash, TopDoubleObstacles, refPosition, false);

			refPosition.x += LevelManager.Instance.Player.DashDistance() * SpaceBetweenChainObstacle;
			refPosition.y = _previousPopPositionY;
			PopObstacle(PatternObstacle.PatternPosition.SecondChainDouble, TopDoubleObstacles, refPosition);
			break;
		}

		// Multi-obstacle patterns push this past the spawner, which delays the next pop by the
		// pattern's length.
		_previousPopPositionX = refPosition.x;
		// An entry with NumberOfObstacles 3 is used three times: its count goes to 2, then 1, and
		// on the third use the entry is removed.
		int newValue = _levelDifficultyParameters.LevelDifficultyObstacles[chosenObstacle].NumberOfObstacles - 1;

		if(newValue <= 0)
		{
			_levelDifficultyParameters.LevelDifficultyObstacles = Utils.RemoveAt(_levelDifficultyParameters.LevelDifficultyObstacles, chosenObstacle);
			int patternLength = _levelDifficultyParameters.LevelDifficultyObstacles.Length;

			if(GameManager.Instance.GameMode != GameManager.GameType.TRAINING)
			{
				// Outside training, an emptied level advances to the next one. The last level is
				// reloaded at full counts, so it repeats with no end.
				if(patternLength <= 0 && _currentLevelDifficulty < _levelDifficulty.Length - 1)
				{
					_currentLevelDifficulty++;
					InitNewLevelDifficulty();
				}
				else if(patternLength <= 0 && _currentLevelDifficulty == _levelDifficulty.Length - 1)
				{
					InitNewLevelDifficulty();
				}
			}
			else
			{
				// Training reloads the same level as soon as any single entry runs out, restoring
				// every entry's count.
				InitNewLevelDifficulty();
			}
		}
		else
		{
			_levelDifficultyParameters.LevelDifficultyObstacles[chosenObstacle].NumberOfObstacles = newValue;
		}
	}

	/// <summary>
	/// Picks a random prefab name, takes it from the pool, parents it under PatternsParent and lets
	/// SetRandomPosition place it within the level's height-difference limits. It returns silently
	/// if the pool gives nothing or the component is absent.
	/// </summary>
	private void PopObstacle(PatternObstacle.PatternPosition patternPosition, string[] obstaclesTab, Vector3 refPosition, 
		bool placeCheck = true, string[] bottomObstaclesTab = null)
	{
        int randomIndex = Random.Range(0, obstaclesTab.Length);
        GameObject go = ObjectPool.Instance.GetObjectForType(obstaclesTab[randomIndex], false, false);
        if (!go)
        {
            return;
        }
        go.transform.parent = LevelManager.Instance.PatternsParent.transform;
        PatternObstacle obstacle = go.GetComponent<PatternObstacle>();
        if (!obstacle)
        {
            return;
        }
        obstacle.SetRandomPosition(patternPosition, refPosition, CurrentLevelDifficultyParameters.MinHeightDifferenceBetweenTwoObstacles,
            CurrentLevelDifficultyParameters.MaxHeightDifferenceBetweenTwoObstacles, ref _previousPopPositionY, placeCheck, bottomObstaclesTab);
	}

	/// <summary>
	/// Lowering the recorded pattern end by value makes the next pop come value units sooner
	/// relative to the spawner.
	/// </summary>
	public void SubPreviousPopPosition(float value)
	{
		_previousPopPositionX -= value;
	}

	public void InitNewLevelDifficulty()
	{
		// Builds new PatternEntry objects instead of sharing the template's, so PopPattern's count
		// changes never touch _levelDifficulty and a level can be reloaded at full counts.
		_levelDifficultyParameters = new LevelDifficultyParameters 
		{
			PlayerMaxSpeed = _levelDifficulty[_currentLevelDifficulty].PlayerMaxSpeed, 
			DistanceBettweenPatterns = _levelDifficulty[_currentLevelDifficulty].DistanceBettweenPatterns,
			MaxHeightDifferenceBetweenTwoObstacles = _levelDifficulty[_currentLevelDifficulty].MaxHeightDifferenceBetweenTwoObstacles,
			MinHeightDifferenceBetweenTwoObstacles = _levelDifficulty[_currentLevelDifficulty].MinHeightDifferenceBetweenTwoObstacles,
			LevelDifficultyObstacles = new LevelDifficultyParameters.PatternEntry[_levelDifficulty[_currentLevelDifficulty].LevelDifficultyObstacles.Length],
			FirstTop = _levelDifficulty[_currentLevelDifficulty].FirstTop,
			RandomLevel = _levelDifficulty[_currentLevelDifficulty].RandomLevel
		};
        for (int i = 0; i < _levelDifficultyParameters.LevelDifficultyObstacles.Length; i++)
        {
            _levelDifficultyParameters.LevelDifficultyObstacles[i] = new LevelDifficultyParameters.PatternEntry();
            _levelDifficultyParameters.LevelDifficultyObstacles[i].NumberOfObstacles = _levelDifficulty[_currentLevelDifficulty].LevelDifficultyObstacles[i].NumberOfObstacles;
            _levelDifficultyParameters.LevelDifficultyObstacles[i].PatternType = _levelDifficulty[_currentLevelDifficulty].LevelDifficultyObstacles[i].PatternType;
        }
		// The copied FirstTop is overwritten by a coin flip: Random.Range(0, 2) returns 0 or 1.
		_levelDifficultyParameters.FirstTop = Convert.ToBoolean(Random.Range(0, 2));

		// The player changes speed only when the level's max speed differs from its next speed,
		// with the change tied to the last pattern's end X.
		if(_levelDifficultyParameters.PlayerMaxSpeed != LevelManager.Instance.Player.GetNextSpeed())
		{
			LevelManager.Instance.Player.UpdateSpeed(_previousPopPositionX, _levelDifficultyParameters.PlayerMaxSpeed);
		}
	}

	/// <summary>
	/// Pops one obstacle, then moves refPosition 5 player widths forward to the height that
	/// obstacle left, ready for the next step.
	/// </summary>
	private void PopCollapsedObstacle(PatternObstacle.PatternPosition patternPosition, string[] obstaclesTab, 
		ref Vector3 refPosition, bool placeCheck = true)
	{
		PopObstacle(patternPosition, obstaclesTab, refPosition, placeCheck);
		refPosition.x = refPosition.x + PlayerSizeBetweenCollapsedObstacles * LevelManager.Instance.Player.SizeX();
		refPosition.y = _previousPopPositionY;
	}
}
