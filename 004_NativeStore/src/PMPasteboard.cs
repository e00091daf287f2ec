/*
 * SendInfoThatAppExist does nothing and CheckThatAppExist returns false for any appid, so callers
 * always see the app as absent.
 */
using UnityEngine;
using PM.Managers;



public class PMPasteboard 
{

	//------------------------------------------------------------------------------

	public static void SendInfoThatAppExist (string appid) {
	}

	//------------------------------------------------------------------------------


	public static bool CheckThatAppExist(string appid) {
		return false;
	}

	//------------------------------------------------------------------------------



}
