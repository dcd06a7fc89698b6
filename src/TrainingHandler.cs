/*
 * Runs the training-mode results panel. Awake forces GameManager into TRAINING mode, and Start
 * builds the labels "Level 1" through "Level N" from WorldPop's DifficultyCount. Open shows the
 * score and enables Retry. PrevLevel and NextLevel move a zero-based index and dim the arrow at
 * either end. Retry writes that index to WorldPop.StartDifficulty and restarts the level. Home
 * shows the overlay; its completion event loads the Title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TrainingHandler : MonoBehaviour
{
	public static TrainingHandler Instance { get; private set; }

	public Text scoreText;
	public Text levelText;
	public Image prevImage;
	public Image nextImage;
	public Animator overlayAnimator;
	public Animator panelAnimator;

	private CanvasGroup _canvasGroup;
	private Animator _trainingAnimator;
	private bool _buttonsLocked;
	private List<string> _levelNames;
	private int _currentLevelIndex;
	/// <summary>
	/// Starts locked, so Retry does nothing until Open runs; Close locks it again.
	/// </summary>
	private bool _retryLocked = true;

	void Awake()
	{
		Instance = this;
		_trainingAnimator = GetComponent<Animator>();
		_canvasGroup = GetComponent<CanvasGroup>();
		GameManager.Instance.GameMode = GameManager.GameType.TRAINING;
	}

	void Start()
	{
		GUIAnimationEvents.OverlayShowCompleted += GoToTitle;
		_levelNames = new List<string>();
		for (int i = 0; i < WorldPop.Instance.DifficultyCount; i++)
		{
			int level = i + 1;
			string levelName = "Level " + level;
			_levelNames.Add(levelName);
		}
		// The index starts at 0, so the previous arrow begins half-transparent.
		prevImage.color = new Color(1, 1, 1, 0.5f);
	}

	public void OnDestroy()
	{
		GUIAnimationEvents.OverlayShowCompleted -= GoToTitle;
	}

	public void PlayBipSound()
	{
		SoundManager.Instance.PlayEffectRandomPitch("Bip Sound");
	}

	public void Open()
	{
		scoreText.text = string.Empty + GameManager.Instance.Points + "\npoint";
		// Pluralizes: 1 gives "1\npoint", while 3 gives "3\npoints" (0 stays "point").
		if (GameManager.Instance.Points > 1)
		{
			scoreText.text += "s";
		}
		_trainingAnimator.SetTrigger("Show Half");
		panelAnimator.SetTrigger("Show With Margin");
		_retryLocked = false;
		_canvasGroup.interactable = true;
		_canvasGroup.blocksRaycasts = true;

	}

	public void Close()
	{		
		_canvasGroup.interactable = false;
		_canvasGroup.blocksRaycasts = false;
		_trainingAnimator.SetTrigger("Hide");
		panelAnimator.SetTrigger("Hide With Margin");
		_retryLocked = true;
	}

	public void Home()
	{
		overlayAnimator.SetTrigger("Show");
	}

	public void NextLevel()
	{
		// Ignores presses at the last level. Reaching it dims the next arrow and always
		// re-brightens the previous one.
		if (_currentLevelIndex < _levelNames.Count - 1)
		{
			_currentLevelIndex++;
			levelText.text = _levelNames[_currentLevelIndex];
			if (_currentLevelIndex == _levelNames.Count - 1)
			{
				nextImage.color = new Color(1, 1, 1, 0.5f);
			}
			prevImage.color = Color.white;
		}
	}

	public void PrevLevel()
	{
		if (_currentLevelIndex > 0)
		{
			_currentLevelIndex--;
			levelText.text = _levelNames[_currentLevelIndex];
			if (_currentLevelIndex == 0)
			{
				prevImage.color = new Color(1, 1, 1, 0.5f);
			}
			nextImage.color = Color.white;
		}
	}

	public void Retry()
	{
		if (!_retryLocked)
		{
			// The zero-based index matches the labels: "Level 3" sets StartDifficulty to 2.
			WorldPop.Instance.StartDifficulty = _currentLevelIndex; 
			GameManager.Instance.InitBestScore();
			InGameGUIHandler.Instance.UpdateBestHUD();
			LevelManager.Instance.StartLevel();
			Close();
		}
	}

	void GoToTitle()
	{
		Application.LoadLevel("Title");
	}

	void UnlockButtons()
	{
		_buttonsLocked = false;
	}
}
