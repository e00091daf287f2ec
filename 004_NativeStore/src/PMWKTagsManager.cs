/*
 * Mirrors PMTagsManager for web-based tags. Three handlers each receive a string, log it when
 * PMLogger.DEBUG is on, and raise the matching load-success, load-failure or display-success event
 * with that same string.
 */
using UnityEngine;
using System;
using PM;

public class PMWKTagsManager : MonoBehaviour 
{

	public event Action<string> PMWKTagsLoadSuccesEvent;
	public event Action<string> PMWKTagsLoadFailEvent;
	public event Action<string> PMWKTagsDisplayDidSucceedEvent;

	//------------------------------------------------------------------------------
	#region External World Connection

	public void TagLoadDidSucceed(string type)
	{
		if (PM.Utils.PMLogger.DEBUG)
		{
			PM.Utils.PMLogger.Log ("PMWKTagsManager : TagLoadDidSucceed : " + type);
		}

		// The null check is needed because an event with no subscribers is null and invoking it
		// would throw.
		if (this.PMWKTagsLoadSuccesEvent != null)
		{
			this.PMWKTagsLoadSuccesEvent (type);
		}
	}

	//------------------------------------------------------------------------------

	public void LoadTagDidFail(string placement)
	{
		if (PM.Utils.PMLogger.DEBUG)
		{
			PM.Utils.PMLogger.Log ("PMWKTagsManager : LoadTagDidFail : " + placement);
		}

		if (this.PMWKTagsLoadFailEvent != null)
		{
			this.PMWKTagsLoadFailEvent (placement);
		}
	}

	//------------------------------------------------------------------------------

	public void TagDisplayDidSucceed(string type)
	{
		if (PM.Utils.PMLogger.DEBUG)
		{
			PM.Utils.PMLogger.Log ("PMWKTagsManager : TagDisplayDidSucceed : " + type);
		}


		if (this.PMWKTagsDisplayDidSucceedEvent != null)
		{
			this.PMWKTagsDisplayDidSucceedEvent (type);
		}
	}

	//------------------------------------------------------------------------------

	

	#endregion
	//------------------------------------------------------------------------------

}
