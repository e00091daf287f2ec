// Stand-in for the Android side's com.unity3d.player.UnityPlayer and java.util.ArrayList, reached
// through AndroidJavaClass / AndroidJavaObject: messages to Unity objects arrive on the next
// frame, as Unity delivers them.
using System.Collections.Generic;
using UnityEngine;

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		public static readonly object currentActivity = new object();

		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			Host.Post(() =>
			{
				GameObject target = GameObject.Find(objectName);
				if (target != null)
				{
					target.SendMessage(methodName, message);
				}
			});
		}
	}
}

namespace java.util
{
	public sealed class ArrayList
	{
		private readonly List<object> items;

		public ArrayList(IEnumerable<object> items)
		{
			this.items = new List<object>(items);
		}

		public int size()
		{
			return items.Count;
		}

		public object get(int index)
		{
			return items[index];
		}
	}
}

namespace com.valvitix.webview
{
	/// <summary>
	/// The device's consent web view is not rebuilt: it keeps what it was asked to show.
	/// </summary>
	public static class WebViewConsent
	{
		public static string ShownUrl { get; private set; }
		public static float ShownTimeout { get; private set; }
		public static int ShowCount { get; private set; }
		public static bool InitialPopup { get; private set; }

		public static void Show(string url, float timeout)
		{
			ShownUrl = url;
			ShownTimeout = timeout;
			ShowCount++;
		}

		public static void SetInitialPopup(bool isInitial)
		{
			InitialPopup = isInitial;
		}
	}
}
