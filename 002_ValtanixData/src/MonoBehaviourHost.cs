using System;
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;

/// <summary>
/// Hands Unity's frame, pause and quit messages on as events to classes that are not
/// MonoBehaviours, and runs on the main thread the callbacks that other threads post.
/// </summary>
public class MonoBehaviourHost : MonoBehaviour
{
	public event Action LateUpdate;
	public event Action<bool> ApplicationPause;
	public event Action ApplicationQuit;

	private readonly ConcurrentQueue<Action> mainThreadCalls = new ConcurrentQueue<Action>();

	public void RunOnMainThread(Action action)
	{
		mainThreadCalls.Enqueue(action);
	}

	private void Awake()
	{
		StartCoroutine(RaiseLateUpdate());
	}

	private void Update()
	{
		Action call;
		while (mainThreadCalls.TryDequeue(out call))
		{
			call();
		}
	}

	/// <summary>
	/// The event takes the name of Unity's LateUpdate message, so it is raised each frame after
	/// Update from a coroutine.
	/// </summary>
	private IEnumerator RaiseLateUpdate()
	{
		while (true)
		{
			yield return null;
			LateUpdate?.Invoke();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		ApplicationPause?.Invoke(pause);
	}

	private void OnApplicationQuit()
	{
		ApplicationQuit?.Invoke();
	}
}
