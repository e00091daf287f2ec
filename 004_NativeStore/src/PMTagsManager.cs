/*
 * Turns per-placement tag notifications into three C# events: load success, load failure and
 * display success. Each public handler takes the placement string, logs it when PMLogger.DEBUG is
 * on, and forwards the same string to subscribers. With no subscribers, a call only logs.
 */
using System;
using UnityEngine;
using PM.Utils;

public class PMTagsManager : MonoBehaviour {

	public event Action<string> PMTagsLoadSuccesEvent;
	public event Action<string> PMTagsLoadFailEvent;
	public event Action<string> PMTagsDisplayDidSucceddEvent;

	//------------------------------------------------------------------------------
	#region External World Connection

	public void TagLoadDidSucceed(string placement)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log ("PMTagsManager : TagLoadDidSucceed : " + placement);
		}

		// Raised only when at least one handler is attached, because invoking a null event would
		// throw a NullReferenceException.
		if (this.PMTagsLoadSuccesEvent != null)
		{
			this.PMTagsLoadSuccesEvent (placement);
		}
	}

	//------------------------------------------------------------------------------

	public void LoadTagDidFail(string placement)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log ("PMTagsManager : LoadTagDidFail : " + placement);
		}

		if (this.PMTagsLoadFailEvent != null)
		{
			this.PMTagsLoadFailEvent (placement);
		}
	}

	//------------------------------------------------------------------------------

	public void TagDisplayDidSuccedd(string placement)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log ("PMTagsManager : TagDisplayDidSuccedd : " + placement);
		}

		if (this.PMTagsDisplayDidSucceddEvent != null)
		{
			this.PMTagsDisplayDidSucceddEvent (placement);
		}
	}

	//------------------------------------------------------------------------------


	#endregion
	//------------------------------------------------------------------------------

}
