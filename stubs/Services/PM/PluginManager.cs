// Stand-in for the PM ad SDK's PluginManager: a plain ad network that always fills. Rewarded
// videos load a few frames after they are first asked for and play on a later frame; parameters
// come from the environment. Nothing is shown and no network is reached.
using System;
using System.Globalization;
using PM.Managers;

public static class PluginManager
{
	private const int FramesToLoad = 3;
	private const int VideoReward = 1;

	public static event Action PluginManagerIsReadyEvent;
	public static event Action<int> VideoWatchedWithSuccessEvent;

	public static void StartPluginManager()
	{
		PMManager.Instance.Later(1, () => PluginManagerIsReadyEvent?.Invoke());
	}

	/// <summary>
	/// Whether a video is loaded for the placement; the first ask starts loading one.
	/// </summary>
	public static bool IsAnyVideoAdAvaileable(string placement)
	{
		PMManager manager = PMManager.Instance;
		if (manager.loadedVideos.Contains(placement))
		{
			return true;
		}

		if (manager.loadingVideos.Add(placement))
		{
			manager.Later(FramesToLoad, () =>
			{
				manager.loadingVideos.Remove(placement);
				manager.loadedVideos.Add(placement);
			});
		}

		return false;
	}

	/// <summary>
	/// Plays a loaded video: the reward comes on a later frame, then the placement loads again.
	/// </summary>
	public static void ShowVideoForCoin(string placement)
	{
		PMManager manager = PMManager.Instance;
		if (!manager.loadedVideos.Remove(placement))
		{
			return;
		}

		manager.Later(1, () =>
		{
			VideoWatchedWithSuccessEvent?.Invoke(VideoReward);
			IsAnyVideoAdAvaileable(placement);
		});
	}

	/// <summary>
	/// The SDK's parameter of that name: the environment variable, else empty.
	/// </summary>
	public static string GetParameter(string name)
	{
		return Environment.GetEnvironmentVariable(name) ?? string.Empty;
	}

	public static string GetDeviceLocalization()
	{
		return RegionInfo.CurrentRegion.TwoLetterISORegionName;
	}
}
