using UnityEngine;

/// <summary> Asynchronous scene loader </summary>
public class SceneLoader : MonoBehaviour 
{
	public string LevelName;
	public float WaitTimer = 6f;
	
	private AsyncOperation _async;
	private bool _loaded;
	private bool _waitDone;

	/// <summary> Start the load process </summary>
	private void Start()
	{
		_loaded = false;

		// "Game" is a placeholder that gets swapped for the scene matching the current mode; any
		// other name loads as given.
		if(LevelName.Equals("Game"))
		{
			if(GameManager.Instance.GameMode == GameManager.GameType.GAME)
			{
				LevelName = "Game";
			}
			else if(GameManager.Instance.GameMode == GameManager.GameType.TRAINING)
			{
				LevelName = "Training";
			}
		}

		if(WaitTimer > 0f)
		{
			_waitDone = false;
			Invoke("TimerDone", WaitTimer);
		}
		else
		{
			_waitDone = true;
		}
		
		Load();
	}
	
	/// <summary> Check if it can goes ahead </summary>
	private void Update()
	{	
		// With scene activation turned off, async progress stops at 0.9, so that value means
		// loading is done.
		if(_async != null && _async.progress >= 0.9f && !_loaded)
		{
			_loaded = true;
			if(_waitDone)
			{
				_async.allowSceneActivation = true;
			}
		}
	}

	/// <summary>
	/// The scene switches on whichever comes last, the load or this timer; either path turns on
	/// activation.
	/// </summary>
	private void TimerDone()
	{
		if(_loaded)
		{
			_async.allowSceneActivation = true;
		}
		else
		{
			_waitDone = true;
		}
	}

	/// <summary> Loading logic </summary>
	private void Load()
	{
		_async = Application.LoadLevelAsync(LevelName);
		_async.allowSceneActivation = false;
	}
}
