// Stand-in for Tapjoy's Unity bridge: the native binding is counted as installed, and the
// dependency hooks keep the delegates they are given and the scene events they are told.
using System;

namespace TapjoyUnity.Internal.UnityCompat
{
	public static class ApiBindingAndroid
	{
		public static int InstallCount { get; private set; }

		public static void Install()
		{
			InstallCount++;
		}
	}

	public sealed class SceneCompat
	{
		public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
		{
			Scene = scene;
			IsValid = isValid;
			BuildIndex = buildIndex;
			Name = name;
			Path = path;
		}

		public object Scene { get; private set; }
		public bool IsValid { get; private set; }
		public int BuildIndex { get; private set; }
		public string Name { get; private set; }
		public string Path { get; private set; }
	}

	public static class UnityDependency
	{
		public static Func<int> sceneCount;
		public static Func<SceneCompat> GetActiveScene;
		public static Func<int, SceneCompat> GetSceneAt;
		public static Func<object, string> ToJson;

		public static SceneCompat LoadedScene { get; private set; }
		public static SceneCompat UnloadedScene { get; private set; }
		public static SceneCompat ActiveScene { get; private set; }

		public static void OnSceneLoaded(SceneCompat scene, int mode)
		{
			LoadedScene = scene;
		}

		public static void OnSceneUnloaded(SceneCompat scene)
		{
			UnloadedScene = scene;
		}

		public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene)
		{
			ActiveScene = newScene;
		}
	}
}
