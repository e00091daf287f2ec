/*
 * Sends the library's messages to Unity's Debug log at the matching level, formatting them with
 * string.Format, and offers a helper that logs an exception before throwing it.
 */
using System;
using UnityEngine;

namespace Valtanix
{
	/// <summary>
	/// The library's log, written through UnityEngine.Debug.
	/// </summary>
	public static class Log
	{
		public static void Info(string message)
		{
			Debug.Log(message);
		}

		public static void InfoFormat(string format, params object[] args)
		{
			Debug.Log(string.Format(format, args));
		}

		public static void Warning(string message)
		{
			Debug.LogWarning(message);
		}

		public static void WarningFormat(string format, params object[] args)
		{
			Debug.LogWarning(string.Format(format, args));
		}

		public static void Error(string message)
		{
			Debug.LogError(message);
		}

		public static void Error(Exception exception)
		{
			// LogException keeps the exception's own stack trace in the console.
			Debug.LogException(exception);
		}

		public static void ErrorFormat(string format, params object[] args)
		{
			// A format with more placeholders than args throws a FormatException from
			// string.Format before anything is logged.
			Debug.LogError(string.Format(format, args));
		}
	}

	public static class Exceptions
	{
		/// <summary>
		/// Logs the exception as an error, then throws it.
		/// </summary>
		public static void Throw(Exception exception)
		{
			Log.Error(exception);
			throw exception;
		}
	}
}
