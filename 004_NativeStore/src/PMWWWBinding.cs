/*
 * PMDownloadXml passes its arguments to an empty private method, so nothing is downloaded.
 */
using UnityEngine;

public class PMWWWBinding {

	static private void _PMDownloadXml (string urlString, float timeout, string id) {}


	public static void PMDownloadXml(string urlString, float timeout, string id) {


		_PMDownloadXml(urlString, timeout, id);
	}


}
