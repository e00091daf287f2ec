/*
 * Static facade for a web view and for web-based tags. LoadWebView chooses between an in-app path
 * and the system browser by OS version, while LoadTag, ShowTag and IsTagReady log and delegate to
 * private methods. Those private methods have empty bodies and _PMWKTagsIsReady returns false, so
 * only the Application.OpenURL branch has a visible effect.
 */
using UnityEngine;
using PM;

public class PMWKTagsBinding : MonoBehaviour 
{

	//------------------------------------------------------------------------------

	static private void _PMLoadWebView (string url) {}

	//------------------------------------------------------------------------------

	static private void _PMWKTagsLoad (string placement, string tag) {}

	//------------------------------------------------------------------------------

	static private void _PMWKTagsShow (string placement) {}

	//------------------------------------------------------------------------------

	static private bool _PMWKTagsIsReady (string placement) {
		return false;
	}

	//------------------------------------------------------------------------------


	public static void LoadWebView(string url) {

		// For example, a GetOSVersion of 8.1 is below 9, so the URL goes to Application.OpenURL;
		// 9.0 or higher takes the private path instead.
		if (PM.Utils.PMNativeUtils.GetOSVersion() >= 9f)
		{
			_PMLoadWebView(url);
		}
		else
		{
			Application.OpenURL(url);
		}

	}

	//------------------------------------------------------------------------------

	public static void LoadTag(string url, string type) {
		if (PM.Utils.PMLogger.DEBUG)
		{
			PM.Utils.PMLogger.Log ("PMWKTagsBinding LoadInterstitial: " + url + " : " + type);
		}

		// The url and type arguments land in the private method's placement and tag parameters.
		_PMWKTagsLoad(url, type);
	}

	//------------------------------------------------------------------------------

	public static void ShowTag(string type) {
		if (PM.Utils.PMLogger.DEBUG)
		{
			PM.Utils.PMLogger.Log ("PMWKTagsBinding ShowTag: " + type);
		}

		_PMWKTagsShow(type);
	}

	//------------------------------------------------------------------------------

	public static bool IsTagReady(string placement) {
		return _PMWKTagsIsReady(placement);
	}

	//------------------------------------------------------------------------------




}
