/*
 * Pauses by saving Time.timeScale, setting it to zero and showing the Pause window, and unpausing
 * restores the saved scale. Returning to the menu runs the level manager's clear and load steps,
 * swaps the HUD for the MainMenu, resets the camera and re-arms the start slider.
 */
using UnityEngine;
using Valtanix.UI;

public class Pause : MonoBehaviour 
{
	[SerializeField]
	private StartGameSwipe _startSwipe;

	private float _lastTimeScale;

	public void StartPause()
	{
		_lastTimeScale = Time.timeScale;
		Time.timeScale = 0;
		UICommands.ShowWindow("Pause");
	}

	public void EndPause()
	{
		Time.timeScale = _lastTimeScale;
		UICommands.HideWindow("Pause");
	}

	public void LoadMenu()
	{
		if(LevelManager.Instance != null)
		{
			LevelManager.Instance.ClearLevel();
			LevelManager.Instance.OnNextLevelStartedLoading();
			LevelManager.Instance.OnNextLevelLoaded();
		}

		UICommands.HideWindow("HUD");
		UICommands.ShowWindow("MainMenu");

		if(CameraAdjustManager.Instance != null)
		{
			CameraAdjustManager.Instance.ResetCamera();
		}

		// Reloads every currency from PlayerPrefs, so any change made since the last Save is
		// replaced by the stored or default value.
		PremiumCurrency.CurrencyManager.CurrencyConfig.Initialize();
		_startSwipe.ReloadMenu();
	}

	public void RestartLevel()
	{
		if(LevelManager.Instance != null)
		{
			LevelManager.Instance.ReloadLevel();
		}

		// Unpausing after the reload restores the time scale saved by StartPause.
		EndPause();
	}
}
