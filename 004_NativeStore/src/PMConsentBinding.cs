/*
 * Opens a consent web page through a static Java class on Android, appending device details to the
 * given URL as query parameters, and tracks in a static flag whether that page is showing.
 * ShowConsent builds the URL and calls the private show step, which skips the native call while
 * the flag is already true. OnConsentClosed and Initialize clear the flag so the next ShowConsent
 * can open the page again.
 */
using UnityEngine;
using PM.Utils;
using PM;

public class PMConsentBinding : MonoBehaviour {

	static public bool isConsentVisible = false;

	//------------------------------------------------------------------------------

	static private void _PMConsentShow(string consentUrl, float timeout)
	{
		// Only one page at a time: the flag is set before the Java call, so any later request is
		// dropped until something resets it.
		if (isConsentVisible == false)
		{
			isConsentVisible = true;
			AndroidJavaClass javaClassConsent = new AndroidJavaClass("com.valvitix.webview.WebViewConsent");
			javaClassConsent.CallStatic("Show", consentUrl, timeout);
			javaClassConsent.Dispose();
		}

	}

	public static void SetInitialPopup (bool isInitial)
	{
		AndroidJavaClass javaClassConsent = new AndroidJavaClass("com.valvitix.webview.WebViewConsent");
		javaClassConsent.CallStatic("SetInitialPopup", isInitial);
		javaClassConsent.Dispose();
	}

	//------------------------------------------------------------------------------

	public static void ShowConsent(string consentUrl, float timeout) {

		//android
		string os = "Android";

		// The added parameters begin with '&', so consentUrl must already carry a query string.
		// For example, "...?id=1" becomes
		// "...?id=1&lang=English&device=phone&width=1080&height=1920&os=Android" on an
		// English-language phone with a 1080x1920 screen.
		consentUrl += "&lang=" + Application.systemLanguage + "&device=" + (PMNativeUtils.IsTablet() ? "tablet" : "phone") + "&width=" + Screen.width + "&height=" + Screen.height + "&os=" + os;



		if (PMLogger.DEBUG)
		{
			PMLogger.Log ("PMConsentBinding _PMConsentShow: " + consentUrl + " timeout=" + timeout);
		}

		_PMConsentShow(consentUrl, timeout);

		isConsentVisible = true;
	}

	//------------------------------------------------------------------------------

	public static void OnConsentClosed() {

		isConsentVisible = false;
	}

	public static void Initialize() {
		isConsentVisible = false;
	}


	//------------------------------------------------------------------------------





}
