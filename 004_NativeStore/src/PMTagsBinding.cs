/*
 * Static facade for loading, showing and querying tags by placement. Each public method logs when
 * PMLogger.DEBUG is set and then delegates to a private counterpart. The private methods have
 * empty bodies, and _PMTagsIsReady returns false, so IsTagReady reports false for every placement.
 */
using UnityEngine;
using PM;

public class PMTagsBinding : MonoBehaviour {

	//------------------------------------------------------------------------------

	static private void _PMTagsLoad (string placement, string tag) {}

	//------------------------------------------------------------------------------

	static private void _PMTagsShow (string placement) {}
	
	//------------------------------------------------------------------------------

	static private bool _PMTagsIsReady (string placement) { return false; }

	//------------------------------------------------------------------------------

	public static void LoadTag(string placement, string tag) {
		if (PM.Utils.PMLogger.DEBUG)
		{
			PM.Utils.PMLogger.Log ("PMTagsBinding LoadInterstitial");
		}


		// Both arguments are passed through in the same order.
		_PMTagsLoad(placement, tag);
	}

	//------------------------------------------------------------------------------

	public static void ShowTag(string placement) {
		if (PM.Utils.PMLogger.DEBUG)
		{
			PM.Utils.PMLogger.Log ("PMTagsBinding ShowInterstitial");
		}

		_PMTagsShow(placement);
	}

	//------------------------------------------------------------------------------

	public static bool IsTagReady(string placement) {
		return _PMTagsIsReady(placement);
	}

	//------------------------------------------------------------------------------




}
