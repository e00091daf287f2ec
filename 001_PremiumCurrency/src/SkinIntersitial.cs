/*
 * Offers a skin the player can now afford. SkinChecking is a coroutine that picks the last unowned
 * skin in the list whose price fits the current DIAMONDS and shows the SkinPopup. It waits until
 * Continue is called, then hides the popup and drops that skin from later checks. When enabled,
 * the popup fills its entry from Selected and plays a sound.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valtanix.UI;

public class SkinIntersitial : AutoInitMonoBehaviour
{
	public static SkinObject Selected { get; private set; }
	[SerializeField]
	private List<SkinObject> _skinsToCheck;
	[SerializeField]
	private SkinButton _skinButton;
	
	[SerializeField]
	private AudioPlayer _audioPlayer;

	static private List<SkinObject> _skinsToCheckRuntime;
	static private bool _continueCheck;

	public override void Initialize()
	{
		if(_isInit)
		{
			return;
		}

		// Copied so that removals during play leave the serialized list untouched.
		_skinsToCheckRuntime = new List<SkinObject>(_skinsToCheck);
		base.Initialize();
	}

	void OnEnable()
	{
		if(Selected == null)
		{
			return;
		}

		_skinButton.Initialize(Selected);

		_audioPlayer.PlaySound();
	}

	public static IEnumerator SkinChecking()
	{
		if(_skinsToCheckRuntime == null)
		{
			yield break;
		}

		int diamonds = PremiumCurrency.CurrencyManager.GetCurrencyValue("DIAMONDS");
		// Cleared before the popup opens so that a Continue from an earlier popup does not end
		// this one at once.
		_continueCheck = false;
		Selected = _skinsToCheckRuntime.LastOrDefault(a => a.Price <= diamonds && !a.Purchased);

		if(Selected == null)
		{
			yield break;
		}

		UICommands.ShowWindow("SkinPopup");
		
		while(!_continueCheck)
		{
			yield return null;
		}

		UICommands.HideWindow("SkinPopup");
		_skinsToCheckRuntime.Remove(Selected);
		Selected = null;
	}

	public void Continue()
	{
		_continueCheck = true;
	}
}
