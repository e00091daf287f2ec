/*
 * Shows or hides a group of objects together, either by setting all of them to a given state or by
 * flipping each one's own active state.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour 
{
	[SerializeField]
	private GameObject[] _buttons;

	public void ChangeButtonsState(bool state)
	{
		for(var i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].SetActive(state);
		}
	}

	public void ChangeButtonsState()
	{
		for(var i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].SetActive(!_buttons[i].activeSelf);
		}
	}
}
