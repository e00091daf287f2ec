// Stand-in for the PM ad SDK's manager object: the object kept across scenes through which the
// stand-in PluginManager reaches later frames, holding the state of the videos.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PM.Managers
{
	public class PMManager : MonoBehaviour
	{
		private static PMManager instance;

		internal readonly HashSet<string> loadingVideos = new HashSet<string>();
		internal readonly HashSet<string> loadedVideos = new HashSet<string>();

		internal static PMManager Instance
		{
			get
			{
				if (instance == null)
				{
					var managerObject = new GameObject("PMManager");
					DontDestroyOnLoad(managerObject);
					instance = managerObject.AddComponent<PMManager>();
				}
				return instance;
			}
		}

		internal void Later(int frames, Action action)
		{
			StartCoroutine(After(frames, action));
		}

		private IEnumerator After(int frames, Action action)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}
			action();
		}
	}
}
