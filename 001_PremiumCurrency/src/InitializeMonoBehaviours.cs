/*
 * Prepares the scene. In Awake it initializes Core if needed and then each listed
 * AutoInitMonoBehaviour, in list order. In Start it starts the plugin manager and, once that
 * reports ready, asks whether a video ad is available.
 */
using System.Collections.Generic;
using UnityEngine;

public class InitializeMonoBehaviours : MonoBehaviour
{
    [SerializeField]
    private List<AutoInitMonoBehaviour> _behaviours;

    void Awake()
    {
        if (!Core.IsInitialized)
        {
            Core.Initialize();
        }

        foreach (var item in _behaviours)
        {
            item.Initialize();
        }
    }

    void Start()
    {
        PluginManager.StartPluginManager();
        PluginManager.PluginManagerIsReadyEvent += CacheVideo;
    }

    private void CacheVideo()
    {
        PluginManager.IsAnyVideoAdAvaileable("VIDEO");
    }
}
