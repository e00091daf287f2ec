/*
 * The public PMIsReady and RegisterPush and their private counterparts all have empty bodies, so
 * every call returns without any effect.
 */
using UnityEngine;
using PM.Managers;

public class PMInjection 
{

	static private void _PMIsReady () {}

	static private void _RegisterPush () {}

	//------------------------------------------------------------------------------
	
	public static void PMIsReady () {
	}

	public static void RegisterPush () {
	}

	//------------------------------------------------------------------------------


}
