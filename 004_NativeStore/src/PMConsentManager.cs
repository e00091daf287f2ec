/*
 * Exposes one-string public methods, the form a message sent by name to a GameObject takes, and
 * turns them into C# events for consent closing, consent load failure and the user's choice. Each
 * handler logs when PMLogger.DEBUG is set and raises its event only if something has subscribed.
 */
using UnityEngine;
using System;
using PM;
using PM.Utils;

public class PMConsentManager : MonoBehaviour
{

	public event Action ConsentCloseEvent;
	public event Action ConsentLoadFailEvent;
	public event Action<string> UserChooseConsentEvent;

	//------------------------------------------------------------------------------
	#region External World Connection

	public void ConsentClose(string empty)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log ("PMWKTagsManager : ConsentClose");
		}

		// An event with no handlers is null, and invoking it would throw, so each handler checks
		// before raising.
		if (this.ConsentCloseEvent != null)
		{
			this.ConsentCloseEvent ();
		}
	}

	//------------------------------------------------------------------------------

	public void LoadConsentFail(string placement)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log ("PMWKTagsManager : LoadConsentFail");
		}

		// The placement argument is not forwarded; subscribers only learn that loading failed.
		if (this.ConsentLoadFailEvent != null)
		{
			this.ConsentLoadFailEvent ();
		}
	}

	//------------------------------------------------------------------------------

	public void UserChooseConsent(string consentString)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log ("PMWKTagsManager : UserChooseConsent : " + consentString);
		}

		if (this.UserChooseConsentEvent != null)
		{
			// consentString reaches subscribers unchanged.
			this.UserChooseConsentEvent (consentString);
		}
	}

	//------------------------------------------------------------------------------

	#endregion
	//------------------------------------------------------------------------------

}
