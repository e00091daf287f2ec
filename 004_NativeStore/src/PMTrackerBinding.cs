/*
 * PMTryOpenUrl hands the URL to a private method whose body is empty, so this class opens no URL.
 */
using UnityEngine;


public class PMTrackerBinding 
{

	static private void _PMTryOpenUrl (string urlString) {}



	//------------------------------------------------------------------------------

	public static void PMTryOpenUrl(string urlString)
	{
		_PMTryOpenUrl(urlString);
	}
	//------------------------------------------------------------------------------


}
