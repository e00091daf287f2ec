/*
 * Start slider for the main menu. Dragging it to 1 or more starts the game once, enabling platform
 * drawing, showing the generated level and swapping MainMenu for HUD. ReloadMenu rewinds the
 * slider and arms it again.
 */
using UnityEngine;
using Valtanix.UI;

[RequireComponent(typeof (Slider))]
public class StartGameSwipe : MonoBehaviour 
{
	[SerializeField]
	private SwipePlatform _swipe;
	[SerializeField]
	private CameraShake _shake;

	private Slider _slider;
	private bool _gameStarted;

	void Awake()
	{
		_slider = GetComponent<Slider>();
	}

	private void StartGame()
	{
		_shake.Shake();

		_gameStarted = true;
		_swipe.enabled = true;

		if(LevelManager.Instance != null)
		{
			LevelManager.Instance.DisplayGeneratedLevel();
			LevelManager.Instance.AdjustCameraToLevel();
		}

		UICommands.HideWindow("MainMenu");
		UICommands.ShowWindow("HUD");
	}

	public void ReloadMenu()
	{
		_slider.value = 0;
		_gameStarted = false;
		_swipe.enabled = false;
	}

	public void OnValueChanged(float value)
	{
		if(value >= 1 && !_gameStarted)
		{
			StartGame();
		}
	}
}
