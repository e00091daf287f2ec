using UnityEngine;
using Valtanix;
using Valtanix.Data;
using Valtanix.Data.Config;

/// <summary>
/// Starts the data library: a host object kept across scenes for Unity's messages and coroutines,
/// and the DataManager made from the DataConfig asset.
/// </summary>
public static class Core
{
	private const string DataConfigPath = "Configuration/DataConfig";

	/// <summary>
	/// True while the host object lives; a destroyed host compares equal to null, as after a new
	/// start of the engine.
	/// </summary>
	public static bool IsInitialized
	{
		get { return MonoBehaviourHost != null; }
	}

	public static MonoBehaviourHost MonoBehaviourHost { get; private set; }

	public static DataManager Data { get; private set; }

	public static void Initialize()
	{
		var hostObject = new GameObject("Core");
		UnityEngine.Object.DontDestroyOnLoad(hostObject);
		MonoBehaviourHost = hostObject.AddComponent<MonoBehaviourHost>();

		var dataConfig = Resources.Load(DataConfigPath) as DataConfig;
		if (dataConfig == null)
		{
			Log.ErrorFormat("Data config '{0}' is missing from Resources. No data containers are available.", DataConfigPath);
		}

		Data = new DataManager();
		Data.Initialize(dataConfig);
	}
}
